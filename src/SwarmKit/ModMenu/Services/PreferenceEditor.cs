/*
 * Wraps one MelonPreferences entry so the menu can read and change it without knowing its stored
 * type. The entry's type, found by SafeType, feeds Classify, which picks an EditorKind. That kind
 * decides which of Step, SetNumber, SetBool or SetKey applies. Every write goes through Assign,
 * and reads and writes catch and log their exceptions, so a failing setting shows "?" or stays as
 * it was instead of breaking the panel. Number steps come from the optional step and are scaled by
 * the Shift and Ctrl keys held at the moment of the call.
 */
using System;
using System.Globalization;
using System.Linq;
using MelonLoader;
using UnityEngine;
using SwarmKit.ModMenu.Models;
using SwarmKit.Services;

namespace SwarmKit.ModMenu.Services
{
    /// <summary>
    /// Un parametre enregistre par un mod, expose au panneau sous une forme simple :
    /// libelle, nature, valeur courante, changement. Sont editables les parametres de
    /// type simple (nombre, texte de touche, bool, enum) ; le reste est affiche seul.
    /// </summary>
    public sealed class PreferenceEditor
    {
        private readonly MelonPreferences_Entry _entry;
        private readonly Type _type;
        /// <summary>
        /// Allowed text values; a non-empty list makes the entry a Choice editor, ahead of the key,
        /// enum and number kinds.
        /// </summary>
        private readonly string[]? _choices;
        /// <summary>
        /// Optional increment: SetNumber snaps values to a grid counted from the range minimum, and
        /// Step uses it as the unscaled step size.
        /// </summary>
        private readonly double? _step;
        /// <summary>
        /// Optional bounds; without them SetNumber does nothing. Normalized marks a 0..1 value that
        /// Display shows as a percentage.
        /// </summary>
        private readonly (double Min, double Max, bool Normalized)? _range;
        /// <summary>
        /// When null, Label and Description show the mod's own text with no translation lookup.
        /// </summary>
        private readonly string? _categoryId;

        /// <summary>
        /// Lit le type du parametre et les indications du mod (choix, pas, plage, groupe), puis
        /// en deduit la nature de l'editeur.
        /// </summary>
        public PreferenceEditor(MelonPreferences_Entry entry, string? categoryId)
        {
            _entry = entry;
            _categoryId = categoryId;
            _type = SafeType(entry);
            _choices = ModOptionAttributes.FindChoices(entry);
            _step = ModOptionAttributes.FindStep(entry);
            _range = ModOptionAttributes.FindRange(entry);
            Group = ModOptionAttributes.FindGroup(entry);
            Kind = Classify(_type, entry, _choices, _range != null);
        }

        /// <summary>L'entree d'origine.</summary>
        public MelonPreferences_Entry Entry => _entry;

        public EditorKind Kind { get; }
        public string Group { get; }
        /// <summary>
        /// Without a range the bounds fall back to 0 and 1.
        /// </summary>
        public double RangeMin => _range?.Min ?? 0;
        public double RangeMax => _range?.Max ?? 1;
        /// <summary>
        /// True for every type other than float, double and decimal, including non-numeric ones;
        /// SetNumber uses it to round to a whole number.
        /// </summary>
        public bool IsWhole => _type != typeof(float) && _type != typeof(double) && _type != typeof(decimal);
        // Le libelle et la description proposes par le mod passent par la traduction
        // cote Swarm ; faute de traduction, le texte du mod s'affiche tel quel.
        public string Label
        {
            get
            {
                // A blank display name falls back to the identifier.
                var raw = string.IsNullOrWhiteSpace(_entry.DisplayName) ? _entry.Identifier : _entry.DisplayName;
                return _categoryId == null ? raw : ModText.Resolve(ModText.EntryNameTerm(_categoryId, _entry.Identifier), raw);
            }
        }
        public string? Description
        {
            get
            {
                var raw = string.IsNullOrWhiteSpace(_entry.Description) ? "" : _entry.Description;
                var shown = _categoryId == null ? raw : ModText.Resolve(ModText.EntryDescriptionTerm(_categoryId, _entry.Identifier), raw);
                // Empty or whitespace-only text comes back as null, so callers only need a null
                // check to hide the description.
                return string.IsNullOrWhiteSpace(shown) ? null : shown;
            }
        }
        /// <summary>
        /// Object is the fallback type when none could be found, so it is shown as "?".
        /// </summary>
        public string TypeName => _type == typeof(object) ? "?" : _type.Name;

        /// <summary>Valeur courante sous forme lisible.</summary>
        public string Display()
        {
            try
            {
                var value = _entry.BoxedValue;
                // A null value shows a dash; a bool shows one of the two wordings chosen by
                // ModText.Pick.
                if (value == null) return "—";
                if (value is bool flag) return flag ? ModText.Pick("Activé", "On") : ModText.Pick("Désactivé", "Off");
                // Normalized ranges show a percentage: 0.375 becomes 37.5 % under the 0.# format,
                // written in the current culture while the conversion uses the invariant culture.
                if (_range?.Normalized == true && value is IConvertible)
                    return (Convert.ToDouble(value, CultureInfo.InvariantCulture) * 100.0).ToString("0.#", CultureInfo.CurrentCulture) + " %";
                // Floating values show at most three decimals, so 0.12345 displays as 0.123; other
                // types use their own ToString.
                return value is float f ? f.ToString("0.###", CultureInfo.CurrentCulture)
                     : value is double d ? d.ToString("0.###", CultureInfo.CurrentCulture)
                     : (value.ToString() ?? "—");
            }
            catch (Exception ex) { SwarmKitLog.Debug($"Lecture de '{_entry.Identifier}' : {ex.Message}"); return "?"; }
        }

        /// <summary>Valeur courante en virgule flottante (pour la barre).</summary>
        public double AsDouble()
        {
            // A null value converts to 0, and any value that cannot convert also gives 0, so the
            // bar never sees an exception.
            try { return Convert.ToDouble(_entry.BoxedValue, CultureInfo.InvariantCulture); }
            catch { return 0; }
        }

        /// <summary>Etat courant d'un parametre de type bool.</summary>
        public bool AsBool()
            => _entry.BoxedValue is bool flag && flag;

        /// <summary>Touche courante d'un parametre du type <see cref="EditorKind.Key"/>.</summary>
        public KeyCode AsKey()
        {
            try
            {
                // Accepts either a stored KeyCode or its name as text, matched without regard to
                // case; anything else reads as KeyCode.None.
                return _entry.BoxedValue switch
                {
                    KeyCode key => key,
                    string text when Enum.TryParse<KeyCode>(text, true, out var parsed) => parsed,
                    _ => KeyCode.None,
                };
            }
            catch { return KeyCode.None; }
        }

        /// <summary>Assigne une touche, que le parametre stocke en texte ou en type KeyCode.</summary>
        public void SetKey(KeyCode key)
        {
            // Text-stored keys get the enum name, such as Keypad0, which AsKey and
            // LooksLikeKeyText parse back.
            if (_type == typeof(string)) Assign(key.ToString()); else Assign(key);
        }

        /// <summary>Valeur numerique choisie directement, bornee et arrondie avec soin.</summary>
        public void SetNumber(double value)
        {
            // Only ranged entries accept a direct value; unranged Number entries change through
            // Step instead.
            if (_range is not { } range) return;
            var next = Math.Clamp(value, range.Min, range.Max);
            // Snaps to the step grid from the minimum; Math.Round sends halves to the even
            // neighbour, e.g. min 0, step 0.6, value 0.9 gives 1.5, which rounds to 2 and lands on
            // 1.2.
            if (_step is { } step) next = range.Min + Math.Round((next - range.Min) / step) * step;
            next = IsWhole ? Math.Round(next) : Math.Round(next, 4);
            // Clamped a second time because snapping can overshoot: in the example above, 1.2
            // drops back to a maximum of 0.9. The double is then converted to the entry's own
            // type.
            try { Assign(Convert.ChangeType(Math.Clamp(next, range.Min, range.Max), _type, CultureInfo.InvariantCulture)); }
            catch (Exception ex) { SwarmKitLog.Error($"Écriture de '{_entry.Identifier}'", ex); }
        }

        /// <summary>Valeur booleenne choisie directement.</summary>
        public void SetBool(bool value) => Assign(value);

        /// <summary>Avance d'un cran dans le sens demande.</summary>
        public void Step(int direction)
        {
            try
            {
                var value = _entry.BoxedValue;
                // Only Toggle, Enumeration, Choice and Number react here; Slider, Key and ReadOnly
                // entries are left unchanged.
                switch (Kind)
                {
                    case EditorKind.Toggle:
                        // A non-bool value is treated as off and becomes true.
                        Assign(value is bool flag ? !flag : true);
                        break;

                    case EditorKind.Enumeration:
                        // Values that ModOptionAttributes excludes are skipped, so stepping only
                        // walks the remaining members.
                        var all = Enum.GetValues(_type).Cast<object>().Where(v => !ModOptionAttributes.IsEnumValueExcluded(_type, v)).ToArray();
                        if (all.Length == 0) break;
                        // Wraps both ways; adding Length makes a negative remainder positive. A
                        // value not in the list has index -1, so +1 lands on the first member,
                        // while with 3 members -1 gives -2 and lands on index 1.
                        var index = (Array.IndexOf(all, value) + direction) % all.Length;
                        Assign(all[(index + all.Length) % all.Length]);
                        break;

                    case EditorKind.Choice:
                        if (_choices == null || _choices.Length == 0) break;
                        // Text is matched without regard to case; an unknown or non-text value
                        // gives -1 and wraps the same way as the enumeration case.
                        var current = Array.FindIndex(_choices, c => string.Equals(c, value as string, StringComparison.OrdinalIgnoreCase));
                        var next = (current + direction) % _choices.Length;
                        Assign(_choices[(next + _choices.Length) % _choices.Length]);
                        break;

                    case EditorKind.Number:
                        // The modifier keys are read at the moment of the call, so the step size
                        // depends on what is held when the change is requested.
                        Assign(Shift(value, direction, _step, ModifierScale()));
                        break;
                }
            }
            catch (Exception ex) { SwarmKitLog.Error($"Modification de '{_entry.Identifier}'", ex); }
        }

        /// <summary>Remet le parametre a sa valeur d'origine.</summary>
        public void Reset()
        {
            // A failure is logged rather than thrown to the caller.
            try { _entry.ResetToDefault(); }
            catch (Exception ex) { SwarmKitLog.Error($"Réinitialisation de '{_entry.Identifier}'", ex); }
        }

        /// <summary>Assigne la valeur au parametre, sauf si elle est nulle.</summary>
        private void Assign(object? value)
        {
            // Shift returns null for a null value, so an empty entry is left untouched.
            if (value == null) return;
            try { _entry.BoxedValue = value; }
            catch (Exception ex) { SwarmKitLog.Error($"Écriture de '{_entry.Identifier}'", ex); }
        }

        /// <summary>
        /// Modifie la valeur d'un cran dans le sens demande, en respectant son type numerique.
        /// Tenir Maj ou Ctrl multiplie le pas pour aller droit au but.
        /// </summary>
        private static object? Shift(object? value, int direction, double? step, double scale)
        {
            // The whole-number step is never below 1, so Ctrl's 0.1 scale still moves an integer
            // by 1; with no step and Shift held it is 10.
            var unit = (long)Math.Max(1, Math.Round((step ?? 1) * scale));
            // The fractional step for float, double and decimal defaults to 0.1: Shift makes it 1,
            // Ctrl 0.01.
            var rate = (step ?? 0.1) * scale;
            // Narrow integer types are widened to long and clamped to their own range before
            // casting back, e.g. a byte at 250 plus 10 stays at 255. Floats and doubles are
            // rounded to four decimals to drop binary drift, and other types come back unchanged.
            return value switch
            {
                int i => (int)Math.Clamp((long)i + unit * direction, int.MinValue, int.MaxValue),
                long l => l + unit * direction,
                short s => (short)Math.Clamp((long)s + unit * direction, short.MinValue, short.MaxValue),
                byte b => (byte)Math.Clamp((long)b + unit * direction, 0, byte.MaxValue),
                sbyte sb => (sbyte)Math.Clamp((long)sb + unit * direction, sbyte.MinValue, sbyte.MaxValue),
                uint ui => (uint)Math.Clamp((long)ui + unit * direction, 0, uint.MaxValue),
                ulong u64 => direction < 0 && u64 <= (ulong)unit ? (ulong)0 : (ulong)((long)u64 + unit * direction),
                ushort us => (ushort)Math.Clamp((long)us + unit * direction, 0, ushort.MaxValue),
                float f => (float)Math.Round(f + rate * direction, 4),
                double d => Math.Round(d + rate * direction, 4),
                decimal m => m + (decimal)rate * direction,
                _ => value,
            };
        }

        /// <summary>Multiplicateur de pas tenu au clavier : Maj plus Ctrl saute deux ordres de grandeur.</summary>
        private static double ModifierScale()
        {
            var shift = Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift);
            var control = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
            // Shift alone gives 10, Ctrl alone 0.1, both 100, neither 1.
            return shift && control ? 100 : shift ? 10 : control ? 0.1 : 1;
        }

        /// <summary>Vrai pour les types numeriques simples.</summary>
        private static bool IsNumeric(Type type)
            => type == typeof(int) || type == typeof(long) || type == typeof(short) || type == typeof(byte)
            || type == typeof(sbyte) || type == typeof(uint) || type == typeof(ulong) || type == typeof(ushort)
            || type == typeof(float) || type == typeof(double) || type == typeof(decimal);

        /// <summary>Nature d'editeur correspondant a un type et a ses indications eventuelles.</summary>
        private static EditorKind Classify(Type type, MelonPreferences_Entry entry, string[]? choices, bool ranged)
        {
            // Order matters: bool comes first, then a non-empty choice list wins over the key,
            // enum and number kinds.
            if (type == typeof(bool)) return EditorKind.Toggle;
            if (choices != null && choices.Length > 0) return EditorKind.Choice;
            // Une touche peut etre stockee directement en KeyCode ou en texte descriptif
            // (Enum.ToString), ex. "Keypad0". Les deux relevent du meme editeur : le choix d'une touche.
            if (type == typeof(KeyCode) || LooksLikeKeyText(type, entry)) return EditorKind.Key;
            if (type.IsEnum) return EditorKind.Enumeration;
            // A range makes a number a Slider and its absence a free Number; anything else, such
            // as plain text, is read-only.
            if (IsNumeric(type)) return ranged ? EditorKind.Slider : EditorKind.Number;
            return EditorKind.ReadOnly;
        }

        /// <summary>Vrai pour un texte dont le nom suggere une touche et dont la valeur en est une (format Enum.ToString).</summary>
        private static bool LooksLikeKeyText(Type type, MelonPreferences_Entry entry)
        {
            if (type != typeof(string)) return false;
            // The identifier must contain Key, Touche or Bind, in any case, before the value is
            // even parsed.
            var hinted = entry.Identifier.Contains("Key", StringComparison.OrdinalIgnoreCase)
                      || entry.Identifier.Contains("Touche", StringComparison.OrdinalIgnoreCase)
                      || entry.Identifier.Contains("Bind", StringComparison.OrdinalIgnoreCase);
            if (!hinted) return false;
            // A null or non-text value fails the parse and gives false.
            try { return Enum.TryParse<KeyCode>(entry.BoxedValue as string, true, out _); }
            catch { return false; }
        }

        /// <summary>Type du parametre, quel que soit le mode de stockage.</summary>
        private static Type SafeType(MelonPreferences_Entry entry)
        {
            // Prefers the type MelonLoader reports, then the runtime type of the current value,
            // with object as the last resort.
            try { return entry.GetReflectedType() ?? entry.BoxedValue?.GetType() ?? typeof(object); }
            catch { return typeof(object); }
        }
    }
}
