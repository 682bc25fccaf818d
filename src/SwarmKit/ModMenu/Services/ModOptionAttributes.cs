/*
 * Resolves per-option menu metadata for MelonLoader preference entries by reflecting over the
 * mods' own fields and properties. Find lazily builds a reference-keyed index, through
 * CandidateMembers and BuildIndex, that maps each entry object to the attributes on the member
 * holding it. The public Find methods then pick one attribute by simple type name and read its
 * conventional properties by reflection. The index is shared static state that lasts until
 * Invalidate clears it, so it must be cleared before mods registered later can be seen. Every
 * reader swallows reflection errors and answers null or false, so a malformed declaration only
 * loses its own metadata.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MelonLoader;
using SwarmKit.Services;

namespace SwarmKit.ModMenu.Services
{
    /// <summary>
    /// Reads the per-option metadata that mods declare with attributes on the
    /// members holding their preference entries.
    ///
    /// The attributes are matched by simple name rather than by type, so a mod may
    /// declare its own attribute class as long as it keeps the conventional name and
    /// members. There is no hard dependency on those attribute types.
    /// </summary>
    internal static class ModOptionAttributes
    {
        /// <summary>
        /// Compared with Type.Name, so only the simple name counts and the attribute class's
        /// namespace and assembly are ignored.
        /// </summary>
        private const string ChoicesAttributeName  = "ModOptionChoicesAttribute";
        private const string ExcludedAttributeName = "ModOptionExcludedAttribute";
        private const string StepAttributeName     = "ModOptionStepAttribute";
        /// <summary>
        /// Property names read by reflection from the matching attribute; Min, Max, Percent and
        /// Name are written as literals further down.
        /// </summary>
        private const string ValuesMemberName      = "Values";
        private const string StepMemberName        = "Step";
        private const string RangeAttributeName    = "ModOptionRangeAttribute";
        private const string GroupAttributeName    = "ModOptionGroupAttribute";

        /// <summary>
        /// Built lazily from the declarations attached to the fields and
        /// properties that hold preference entries, because reading attributes
        /// directly on a value requires its declaring member.
        /// </summary>
        private static Dictionary<object, object[]> _index;

        /// <summary>
        /// Forget the cached declarations. Called when the registry is rebuilt,
        /// so a mod loaded afterwards is still read.
        /// </summary>
        public static void Invalidate() => _index = null;

        /// <summary>
        /// Values offered for an option, or null when the option has no restricted
        /// list and accepts any value.
        /// </summary>
        public static string[] FindChoices(MelonPreferences_Entry entry)
        {
            object attribute = Find(entry, ChoicesAttributeName);
            // An attribute without a readable enumerable Values property yields null here, the
            // same as having no attribute.
            string[] values = attribute == null ? null : ValuesOf(attribute);
            // An empty list is reported as null so callers treat the option as unrestricted rather
            // than as one with no allowed value.
            return values == null || values.Length == 0 ? null : values;
        }

        /// <summary>
        /// Increment used when an option is moved from the menu, or null when the
        /// mod did not declare one.
        /// </summary>
        public static double? FindStep(MelonPreferences_Entry entry)
        {
            object attribute = Find(entry, StepAttributeName);
            if (attribute == null) return null;
            try
            {
                object value = attribute.GetType().GetProperty(StepMemberName)?.GetValue(attribute);
                if (value == null) return null;
                // InvariantCulture keeps a text Step such as "0.5" from being parsed with the
                // player's decimal separator; text that does not convert throws and ends in the
                // catch.
                double step = Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
                // Zero or negative steps are refused, so a step of 0 or -1 reads the same as an
                // undeclared one.
                return step > 0 ? step : (double?)null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Admissible bounds of a numeric option, or null when the mod did not
        /// declare any. The flag tells whether the two values are percentages.
        /// </summary>
        public static (double min, double max, bool percent)? FindRange(MelonPreferences_Entry entry)
        {
            object attribute = Find(entry, RangeAttributeName);
            if (attribute == null) return null;
            try
            {
                Type type = attribute.GetType();
                object min = type.GetProperty("Min")?.GetValue(attribute);
                object max = type.GetProperty("Max")?.GetValue(attribute);
                // Both bounds must be present; a range that exposes only Min or only Max is
                // ignored.
                if (min == null || max == null) return null;

                object percent = type.GetProperty("Percent")?.GetValue(attribute);
                // Percent is true only when the property exists and holds boolean true; a missing
                // or non-boolean value means plain numbers.
                bool asPercent = percent is bool p && p;

                double a = Convert.ToDouble(min, System.Globalization.CultureInfo.InvariantCulture);
                double b = Convert.ToDouble(max, System.Globalization.CultureInfo.InvariantCulture);
                // Bounds must be strictly increasing: Min 0 and Max 100 give (0, 100, flag), while
                // Min 5 with Max 5, or reversed bounds, give null.
                return b > a ? (a, b, asPercent) : ((double, double, bool)?)null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Subdivision an option sits in, trimmed, or null when the mod did not
        /// declare one.
        /// </summary>
        public static string FindGroup(MelonPreferences_Entry entry)
        {
            object attribute = Find(entry, GroupAttributeName);
            if (attribute == null) return null;
            try
            {
                string name = attribute.GetType().GetProperty("Name")?.GetValue(attribute) as string;
                // A blank or whitespace-only name means no group; otherwise padding is dropped, so
                // " Audio " and "Audio" land in the same group.
                return string.IsNullOrWhiteSpace(name) ? null : name.Trim();
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Whether one value of an enum type is declared excluded.
        /// </summary>
        public static bool IsEnumValueExcluded(Type enumType, object value)
        {
            try
            {
                // Enum.GetName returns null for a value with no named member, such as an undefined
                // combination of flags, and such a value is never excluded.
                string name = Enum.GetName(enumType, value);
                if (name == null) return false;
                // Enum members are public static fields, which is where their attributes are
                // declared.
                FieldInfo field = enumType.GetField(name, BindingFlags.Static | BindingFlags.Public);
                if (field == null) return false;
                // Only attributes declared directly on the member are read, since inherit is
                // false, and they are matched by simple name like the others.
                return field.GetCustomAttributes(false)
                            .Any(a => a.GetType().Name == ExcludedAttributeName);
            }
            catch (Exception ex)
            {
                SwarmKitLog.Debug($"Lecture des exclusions de {enumType.Name} : {ex.Message}");
                return false;
            }
        }

        private static object Find(MelonPreferences_Entry entry, string attributeName)
        {
            try
            {
                // The index is built on the first lookup after startup or after Invalidate, then
                // reused for every later call.
                _index ??= BuildIndex();
                // Entries never held by a scanned member, or whose member carries no attribute,
                // miss the index and give null; when several attributes share a name, the first in
                // reflection order wins.
                return _index.TryGetValue(entry, out var attributes)
                    ? attributes.FirstOrDefault(a => a.GetType().Name == attributeName)
                    : null;
            }
            catch (Exception ex)
            {
                SwarmKitLog.Debug(
                    $"Attributs de '{entry.Identifier}' : {ex.Message}");
                return null;
            }
        }

        /// <summary>
        /// One pass over the registered mods to attach each declaration to the
        /// entry it describes, instead of scanning every mod for every entry.
        /// </summary>
        private static Dictionary<object, object[]> BuildIndex()
        {
            // Keys compare by reference, so each entry object maps to its own declarations
            // whatever equality the entry type defines.
            var index = new Dictionary<object, object[]>(ReferenceEqualityComparer.Instance);
            foreach ((MemberInfo member, object owner) in CandidateMembers())
            {
                try
                {
                    // Statics are read with a null owner and instance members with the mod object,
                    // as paired in CandidateMembers; a getter that throws only skips this member
                    // through the empty catch.
                    object value = member is FieldInfo field
                        ? field.GetValue(owner)
                        : (member is PropertyInfo property ? property.GetValue(owner) : null);
                    // Members that currently hold null are skipped, so an entry assigned after the
                    // index was built stays unindexed until Invalidate.
                    if (value is not MelonPreferences_Entry entry) continue;

                    object[] attributes = member.GetCustomAttributes(inherit: true);
                    // When two members hold the same entry, the member visited last replaces the
                    // earlier declarations.
                    if (attributes.Length > 0) index[entry] = attributes;
                }
                catch
                {
                }
            }
            return index;
        }

        /// <summary>
        /// Fields and properties that can hold a preference entry: the static
        /// members of every type, plus the instance members of each mod type. The
        /// owner is null for statics and the mod instance otherwise.
        /// </summary>
        private static IEnumerable<(MemberInfo member, object owner)> CandidateMembers()
        {
            // Neither Instance nor Static is set here; each query below adds the one it needs.
            const BindingFlags binding = BindingFlags.Public | BindingFlags.NonPublic;
            foreach (MelonBase melon in SafeMelons())
            {
                Type melonType = melon.GetType();
                Assembly assembly;
                try
                {
                    // The mod's declared assembly is preferred; if it is missing or reading it
                    // throws, the assembly of the mod's runtime type is used.
                    assembly = melon.MelonAssembly?.Assembly ?? melonType.Assembly;
                }
                catch
                {
                    assembly = melonType.Assembly;
                }

                // Every type of the assembly is scanned for statics, which lets a separate
                // settings class hold the entries.
                foreach (Type type in SafeTypes(assembly))
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Static | binding))
                        if (HoldsEntry(field)) yield return (field, null);
                    // Only readable, non-indexed properties qualify because BuildIndex calls
                    // GetValue without index arguments.
                    foreach (PropertyInfo property in type.GetProperties(BindingFlags.Static | binding))
                        if (HoldsEntry(property) && property.CanRead
                            && property.GetIndexParameters().Length == 0)
                            yield return (property, null);

                    // Instance members are read only on the mod's own type, since the mod object
                    // is the only instance available to read them from.
                    if (type == melonType)
                    {
                        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | binding))
                            if (HoldsEntry(field)) yield return (field, melon);
                        foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | binding))
                            if (HoldsEntry(property) && property.CanRead
                                && property.GetIndexParameters().Length == 0)
                                yield return (property, melon);
                    }
                }
            }
        }

        /// <summary>
        /// A member whose type cannot be loaded, such as one from a missing optional assembly,
        /// holds no entry, so it is skipped without stopping the scan.
        /// </summary>
        private static bool HoldsEntry(MemberInfo member)
        {
            try
            {
                return typeof(MelonPreferences_Entry).IsAssignableFrom(
                    member is FieldInfo field ? field.FieldType : ((PropertyInfo)member).PropertyType);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Allowed values as text.
        /// </summary>
        private static string[] ValuesOf(object attribute)
        {
            if (attribute.GetType().GetProperty(ValuesMemberName)?.GetValue(attribute) is not IEnumerable values)
                return null;
            // Each value becomes text with ToString and a null item becomes an empty string, so
            // the array keeps one slot per declared value.
            return values.Cast<object>().Select(v => v?.ToString() ?? "").ToArray();
        }

        private static IEnumerable<Type> SafeTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // When some types fail to load, the ones that did load are still scanned; the null
                // slots left by the failures are dropped.
                return ex.Types.OfType<Type>();
            }
            catch (Exception ex)
            {
                SwarmKitLog.Debug($"Types de {assembly.GetName().Name} : {ex.Message}");
                return Array.Empty<Type>();
            }
        }

        private static IEnumerable<MelonBase> SafeMelons()
        {
            try
            {
                // ToList runs the enumeration inside this try, so its errors are caught here
                // rather than in the caller's loop.
                return MelonBase.RegisteredMelons.Where(m => m != null).ToList();
            }
            catch (Exception ex)
            {
                SwarmKitLog.Error("Énumération des mods", ex);
                return Array.Empty<MelonBase>();
            }
        }
    }
}
