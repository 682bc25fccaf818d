/*
 * Builds and runs a full-screen mod settings window on the shared UI canvas. Build creates the
 * hidden hierarchy once. Showing the window calls Reload, which rebuilds the mod list from
 * ModRegistry and the settings pane for the selected mod. Each settings control registers a
 * refresh callback in _refreshers, and every edit marks the status unsaved and reruns them all. A
 * key binding takes two steps: clicking a binder sets _capturing, then Tick, which the host must
 * call every frame, polls the keyboard on later frames until a key or Escape ends the capture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MelonLoader;
using Il2CppTMPro;
using SwarmKit.ModMenu.Models;
using SwarmKit.Services;
using SwarmKit.UI.Services;
using UnityEngine;
using UnityEngine.UI;

namespace SwarmKit.ModMenu.Services;

public sealed class ModMenuWindow : IDisposable
{
    /// <summary>
    /// Not readonly because Reload replaces the whole list each time.
    /// </summary>
    private List<ModEntry> _mods = new();
    /// <summary>
    /// Holds one item per mod, in _mods order, rebuilt by Reload; used for the selection highlight
    /// and the hover ticking.
    /// </summary>
    private readonly List<ModListItem> _items = new();
    /// <summary>
    /// Holds the refresh callbacks of the controls now shown in the settings pane; ShowSettings
    /// clears it along with those controls, so RefreshAll only touches live rows.
    /// </summary>
    private readonly List<Action> _refreshers = new();
    /// <summary>
    /// Lists labels created once in Build whose text Reload re-picks in the current language.
    /// </summary>
    private readonly List<(TextMeshProUGUI Text, string French, string English)> _fixedTexts = new();

    /// <summary>
    /// Sets the fraction of the canvas left free on each side: 0.06 gives a window spanning 6% to
    /// 94% of the width and height.
    /// </summary>
    private const float WindowMargin = 0.06f;
    /// <summary>
    /// Sets the pixel width of the mod list column; the settings panel starts at ListWidth + 8 =
    /// 308 px from the body's left edge.
    /// </summary>
    private const float ListWidth = 300f;

    private GameObject? _root;
    private Action? _tickClose;
    private Transform? _modList;
    private Transform? _settings;
    private TextMeshProUGUI? _header;
    private TextMeshProUGUI? _status;
    private ModEntry? _selected;

    /// <summary>
    /// Holds the editor waiting for a key press, or null when no capture is running; only one
    /// capture exists at a time.
    /// </summary>
    private PreferenceEditor? _capturing;
    /// <summary>
    /// Records the frame on which the capture began, so Tick ignores key states from the click that
    /// started it; -1 until the first capture.
    /// </summary>
    private int _captureStartedFrame = -1;

    public bool IsVisible
    {
        // Reads false before Build and after Dispose.
        get => _root != null && _root.activeSelf;
        set
        {
            // Setting the value before Build does nothing; hiding the window cancels a pending key
            // capture, and making it visible reloads it, so the list and texts match the current
            // registry and language.
            if (_root == null) return;
            if (!value && _capturing != null) EndCapture(ModText.Pick("Affectation annulée.", "Binding cancelled."));
            _root.SetActive(value);
            if (value) Reload();
        }
    }

    public void Build()
    {
        // Makes a second call a no-op, so the hierarchy and the _fixedTexts entries are created
        // only once.
        if (_root != null) return;

        _root = UiBuilder.CreateChild(UiBuilder.Canvas.transform, "SwarmKit.ModMenu");
        var area = _root.GetComponent<RectTransform>();
        area.anchorMin = Vector2.zero;
        area.anchorMax = Vector2.one;
        area.offsetMin = Vector2.zero;
        area.offsetMax = Vector2.zero;
        UiBuilder.AddBackground(_root, new Color(0f, 0f, 0f, 0.75f));

        var window = UiBuilder.CreateChild(_root.transform, "Window");
        var frame = window.GetComponent<RectTransform>();
        frame.anchorMin = new Vector2(WindowMargin, WindowMargin);
        frame.anchorMax = new Vector2(1f - WindowMargin, 1f - WindowMargin);
        frame.pivot = new Vector2(0.5f, 0.5f);
        frame.offsetMin = Vector2.zero;
        frame.offsetMax = Vector2.zero;
        UiSkin.Apply(UiBuilder.AddBackground(window, Color.white), UiSkin.Window);

        BuildHeader(window.transform);
        BuildBody(window.transform);
        BuildFooter(window.transform);
        // The window starts hidden; setting IsVisible to true reveals it and fills it through
        // Reload.
        _root.SetActive(false);
    }

    private void BuildHeader(Transform window)
    {
        var header = UiBuilder.CreateChild(window, "Header");
        var rect = header.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(0f, 1f);
        rect.anchorMax = new Vector2(1f, 1f);
        rect.pivot = new Vector2(0.5f, 1f);
        // Pins a 48 px bar to the top; the body's 52 px top offset leaves a 4 px gap below it.
        rect.sizeDelta = new Vector2(0f, 48f);
        UiSkin.Apply(UiBuilder.AddBackground(header, Color.white), UiSkin.Bar);

        var title = UiBuilder.AddLabel(header.transform, "Title", "Mods installés",
            GameStyle.Accent, GameStyle.FontSize + 6f, TextAlignmentOptions.MidlineLeft);
        _fixedTexts.Add((title, "Mods installés", "Installed mods"));
        title.fontStyle = FontStyles.Bold;
        var titleRect = title.rectTransform;
        titleRect.anchorMin = new Vector2(0f, 0f);
        titleRect.anchorMax = new Vector2(0.6f, 1f);
        titleRect.offsetMin = new Vector2(16f, 0f);
        titleRect.offsetMax = Vector2.zero;

        // The subtitle spans 40% to 100% of the bar and ends 64 px from the right, leaving room
        // for the 40 px close button placed 8 px from the edge.
        _header = UiBuilder.AddLabel(header.transform, "Subtitle", "", GameStyle.TextMuted, GameStyle.FontSize - 2f,
            TextAlignmentOptions.MidlineRight);
        var subRect = _header.rectTransform;
        subRect.anchorMin = new Vector2(0.4f, 0f);
        subRect.anchorMax = new Vector2(1f, 1f);
        subRect.offsetMin = Vector2.zero;
        subRect.offsetMax = new Vector2(-64f, 0f);

        // CloseButton also returns a per-frame action, kept so Tick can run it while the window is
        // visible.
        var (close, tickClose) = UiControls.CloseButton(header.transform, () => IsVisible = false);
        _tickClose = tickClose;
        var closeRect = close.GetComponent<RectTransform>();
        closeRect.anchorMin = new Vector2(1f, 0.5f);
        closeRect.anchorMax = new Vector2(1f, 0.5f);
        closeRect.pivot = new Vector2(1f, 0.5f);
        closeRect.sizeDelta = new Vector2(40f, 32f);
        closeRect.anchoredPosition = new Vector2(-8f, 0f);
        var closeLayout = close.GetComponent<LayoutElement>();
        // Excluding the button from layout lets the anchors set above decide where it sits.
        if (closeLayout != null) closeLayout.ignoreLayout = true;
    }

    private void BuildBody(Transform window)
    {
        var body = UiBuilder.CreateChild(window, "Body");
        var rect = body.GetComponent<RectTransform>();
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        // Fills the window minus 8 px on each side and 52 px top and bottom, clearing the 48 px
        // header and the 44 px footer.
        rect.offsetMin = new Vector2(8f, 52f);
        rect.offsetMax = new Vector2(-8f, -52f);

        var listPanel = UiBuilder.CreateChild(body.transform, "ModList");
        var listRect = listPanel.GetComponent<RectTransform>();
        listRect.anchorMin = new Vector2(0f, 0f);
        listRect.anchorMax = new Vector2(0f, 1f);
        listRect.pivot = new Vector2(0f, 0.5f);
        listRect.sizeDelta = new Vector2(ListWidth, 0f);
        UiSkin.Apply(UiBuilder.AddBackground(listPanel, Color.white), UiSkin.Panel);
        // Inset returns the scroll content, and all list items are added under it.
        _modList = Inset(UiControls.ScrollView(listPanel.transform, "Scroll"));
        // Negative spacing makes consecutive list items overlap by 5 px.
        _modList.GetComponent<VerticalLayoutGroup>().spacing = -5;

        var settingsPanel = UiBuilder.CreateChild(body.transform, "Settings");
        var settingsRect = settingsPanel.GetComponent<RectTransform>();
        settingsRect.anchorMin = new Vector2(0f, 0f);
        settingsRect.anchorMax = new Vector2(1f, 1f);
        settingsRect.offsetMin = new Vector2(ListWidth + 8f, 0f);
        settingsRect.offsetMax = Vector2.zero;
        UiSkin.Apply(UiBuilder.AddBackground(settingsPanel, Color.white), UiSkin.Panel);
        _settings = Inset(UiControls.ScrollView(settingsPanel.transform, "Scroll"));
    }

    /// <summary>
    /// Décale la zone de défilement depuis le cadre bordé jusqu'à son intérieur,
    /// pour que le sous-cadre en relief ajouté par <see cref="UiSkin.Apply"/> ne
    /// recouvre pas la première ligne.
    /// </summary>
    private static Transform Inset(Transform content)
    {
        // Takes the content's grandparent as the viewport and insets it 10 px on every side.
        var viewport = content.parent.parent.GetComponent<RectTransform>();
        viewport.offsetMin = new Vector2(10f, 10f);
        viewport.offsetMax = new Vector2(-10f, -10f);
        return content;
    }

    private void BuildFooter(Transform window)
    {
        var footer = UiBuilder.CreateChild(window, "Footer");
        var rect = footer.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(0f, 0f);
        rect.anchorMax = new Vector2(1f, 0f);
        rect.pivot = new Vector2(0.5f, 0f);
        rect.sizeDelta = new Vector2(0f, 44f);
        UiSkin.Apply(UiBuilder.AddBackground(footer, Color.white), UiSkin.Bar);

        _status = UiBuilder.AddLabel(footer.transform, "Status", "", GameStyle.TextMuted, GameStyle.FontSize - 2f,
            TextAlignmentOptions.MidlineLeft);
        var statusRect = _status.rectTransform;
        statusRect.anchorMin = new Vector2(0f, 0f);
        statusRect.anchorMax = new Vector2(0.6f, 1f);
        statusRect.offsetMin = new Vector2(16f, 0f);
        statusRect.offsetMax = Vector2.zero;

        // Right-pivoted buttons measured from the right edge: Close (130 wide at -8) ends at -138,
        // Save starts at -146 (an 8 px gap) and ends at -316, and Reset starts at -324.
        AddFooterButton(footer.transform, "Fermer", "Close", -8f, 130f, () => IsVisible = false);
        AddFooterButton(footer.transform, "Enregistrer", "Save", -146f, 170f, Save);
        AddFooterButton(footer.transform, "Réinitialiser", "Reset", -324f, 170f, ResetSelected);
    }

    private void AddFooterButton(Transform parent, string text, string english, float x, float width, Action action)
    {
        var button = UiControls.Button(parent, text, action, 30f);
        var label = button.GetComponentInChildren<TextMeshProUGUI>();
        // A button without a TextMeshPro label is not re-translated.
        if (label != null) _fixedTexts.Add((label, text, english));
        var rect = button.GetComponent<RectTransform>();
        rect.anchorMin = new Vector2(1f, 0.5f);
        rect.anchorMax = new Vector2(1f, 0.5f);
        rect.pivot = new Vector2(1f, 0.5f);
        rect.sizeDelta = new Vector2(width, 30f);
        rect.anchoredPosition = new Vector2(x, 0f);
        var layout = button.GetComponent<LayoutElement>();
        if (layout != null) layout.ignoreLayout = true;
    }

    /// <summary>
    /// Recharge la liste des mods et affiche les réglages du sélectionné.
    /// </summary>
    public void Reload()
    {
        // Does nothing before Build.
        if (_modList == null) return;

        _mods = ModRegistry.Build();
        // Keeps the previous selection by Name because _mods has just been replaced; otherwise
        // picks the first mod with settings, then the first mod, and null when the registry is
        // empty.
        _selected = _mods.FirstOrDefault(m => m.Name == _selected?.Name)
                    ?? _mods.FirstOrDefault(m => m.SettingCount > 0)
                    ?? _mods.FirstOrDefault();

        foreach (var (text, french, english) in _fixedTexts)
            text.text = ModText.Pick(french, english);
        if (_header != null)
            _header.text = $"{_mods.Count} mods · {_mods.Sum(m => m.SettingCount)} "
                         + ModText.Pick("réglages", "settings");

        UiControls.Clear(_modList);
        _items.Clear();
        foreach (var mod in _mods)
        {
            // A mod with 4 settings is listed as "Name  (4)"; mods with none get no suffix.
            var suffix = mod.SettingCount > 0 ? $"  ({mod.SettingCount})" : "";
            // Clicking an item selects its mod, updates every highlight and rebuilds the settings
            // pane.
            _items.Add(new ModListItem(_modList, mod, mod.Name + suffix, () =>
            {
                _selected = mod;
                RefreshSelection();
                ShowSettings();
            }));
        }
        RefreshSelection();
        ShowSettings();
    }

    private void RefreshSelection()
    {
        // The comparison is by reference, which works because _selected always comes from the
        // current _mods.
        foreach (var item in _items) item.SetSelected(ReferenceEquals(item.Mod, _selected));
    }

    private void TickHover()
    {
        if (!IsVisible || _items.Count == 0) return;
        var area = _modList?.parent;
        if (area == null)
            return;

        var cursor = (Vector2)Input.mousePosition;
        // Passes no camera, treating the canvas as a screen-space overlay; "over" tells every item
        // whether the cursor is inside the list area.
        var over = RectTransformUtility.RectangleContainsScreenPoint(area.GetComponent<RectTransform>(), cursor, null);
        // Unscaled delta time keeps the hover animation running even when the game's time scale is
        // zero.
        foreach (var item in _items) item.Tick(cursor, over, Time.unscaledDeltaTime);
    }

    private void ShowSettings()
    {
        if (_settings == null) return;
        UiControls.Clear(_settings);
        _refreshers.Clear();

        // _selected is null only when no mod is registered.
        if (_selected == null)
        {
            UiBuilder.AddLabel(_settings, "Empty", ModText.Pick("Aucun mod chargé.", "No mod loaded."), GameStyle.TextMuted);
            return;
        }

        var identity = UiBuilder.AddLabel(_settings, "Identity",
            _selected.Name + "  v" + _selected.Version, GameStyle.Accent, GameStyle.FontSize + 2f);
        identity.fontStyle = FontStyles.Bold;
        SetHeight(identity.gameObject, GameStyle.RowHeight);

        var meta = UiBuilder.AddLabel(_settings, "Meta",
            $"{ModText.Pick("par", "by")} {_selected.Author}   ·   {_selected.FileName}",
            GameStyle.TextMuted, GameStyle.FontSize - 3f);
        SetHeight(meta.gameObject, GameStyle.RowHeight - 6f);
        UiControls.Separator(_settings);

        // Shows a category only if it is not hidden and has at least one visible entry; hidden
        // entries are filtered out again per row below.
        var visibleCategories = _selected.Categories
            .Where(c => !c.IsHidden && c.Entries.Any(e => !e.IsHidden))
            .ToList();

        if (visibleCategories.Count == 0)
        {
            SetHeight(UiBuilder.AddLabel(_settings, "Empty",
                ModText.Pick("Ce mod n'expose aucun réglage.", "This mod has no settings."), GameStyle.TextMuted).gameObject,
                GameStyle.RowHeight);
            return;
        }

        foreach (var category in visibleCategories)
        {
            // The title is resolved from the category term, with DisplayName as the fallback, or
            // Identifier when DisplayName is blank.
            UiControls.SectionHeader(_settings,
                ModText.Resolve(ModText.CategoryTerm(category.Identifier),
                    string.IsNullOrWhiteSpace(category.DisplayName) ? category.Identifier : category.DisplayName),
                GameStyle.Text, new Color(1f, 1f, 1f, 0.3f),
                GameStyle.FontSize, FontStyles.Bold);

            var editors = category.Entries
                .Where(e => !e.IsHidden)
                .Select(e => new PreferenceEditor(e, category.Identifier))
                .ToList();

            // Les réglages hors groupe d'abord, puis les groupes dans leur ordre de déclaration.
            foreach (var editor in editors.Where(e => e.Group == null))
                AddEntryRow(editor);

            // Group names are compared case-insensitively, so "Audio" and "audio" merge under the
            // key seen first; GroupBy keeps the order of first appearance, and ?? "" only
            // satisfies nullability because nulls are filtered out before.
            foreach (var group in editors.Where(e => e.Group != null)
                                          .GroupBy(e => e.Group ?? "", StringComparer.OrdinalIgnoreCase))
            {
                var tone = GameStyle.Accent;
                UiControls.SectionHeader(_settings,
                    ModText.Resolve(ModText.GroupTerm(category.Identifier, group.Key), group.Key),
                    tone, new Color(tone.r, tone.g, tone.b, 0.35f),
                    GameStyle.FontSize - 2f, FontStyles.Italic);
                foreach (var editor in group)
                    AddEntryRow(editor);
            }

            UiControls.Separator(_settings);
        }
    }

    private void AddEntryRow(PreferenceEditor editor)
    {
        if (_settings == null) return;

        var row = UiControls.LabeledRow(_settings, editor.Label, editor.Description);
        // Every branch but the default registers its control's refresher. Each edit calls
        // MarkDirty and then RefreshAll, so every control on the pane redraws from its editor.
        switch (editor.Kind)
        {
            case EditorKind.Slider:
                // The editor's double range and value are narrowed to float for the slider;
                // IsWhole is passed along with them.
                _refreshers.Add(UiControls.Slider(row.Value, (float)editor.RangeMin, (float)editor.RangeMax, editor.IsWhole,
                    () => (float)editor.AsDouble(),
                    value => { editor.SetNumber(value); MarkDirty(); RefreshAll(); },
                    editor.Display));
                break;

            case EditorKind.Toggle:
                _refreshers.Add(UiControls.Toggle(row.Value, editor.AsBool,
                    value => { editor.SetBool(value); MarkDirty(); RefreshAll(); },
                    ModText.Pick("Activé", "On"), ModText.Pick("Désactivé", "Off")));
                break;

            case EditorKind.Number:
            case EditorKind.Enumeration:
            case EditorKind.Choice:
                // Number editors get -/+ buttons; enumerations and choices get < and >.
                var steps = editor.Kind == EditorKind.Number;
                _refreshers.Add(UiControls.Selector(row.Value, editor.Display,
                    () => { editor.Step(-1); MarkDirty(); RefreshAll(); },
                    () => { editor.Step(1); MarkDirty(); RefreshAll(); },
                    steps ? "-" : "<", steps ? "+" : ">"));
                break;

            case EditorKind.Key:
                // Shows "—" when unbound. The third callback lets the binder tell whether it is
                // the capturing one, so it can show the prompt. The second tuple item is
                // discarded.
                var (binder, _) = UiControls.KeyBinder(row.Value, () => editor.AsKey() == KeyCode.None ? "—" : editor.AsKey().ToString(),
                    () => BeginCapture(editor), () => ReferenceEquals(_capturing, editor),
                    ModText.Pick("Appuyez sur une touche…  (Échap : annuler)", "Press a key…  (Esc: cancel)"));
                _refreshers.Add(binder);
                break;

            default:
                // Kinds without a dedicated control get read-only text: the current value followed
                // by the type name.
                var info = UiBuilder.AddLabel(row.Value, "Value", editor.Display() + "  (" + editor.TypeName + ")",
                    GameStyle.TextMuted, alignment: TextAlignmentOptions.MidlineRight).rectTransform;
                info.anchorMin = Vector2.zero;
                info.anchorMax = Vector2.one;
                info.offsetMin = Vector2.zero;
                info.offsetMax = Vector2.zero;
                break;
        }
    }

    /// <summary>
    /// True while a key binding waits for input.
    /// </summary>
    public bool IsCapturing => _capturing != null;

    private void BeginCapture(PreferenceEditor editor)
    {
        _capturing = editor;
        // Starting a new capture replaces any pending one; the recorded frame lets Tick skip the
        // frame of the starting click.
        _captureStartedFrame = Time.frameCount;
        if (_status != null)
            _status.text = ModText.Pick("Appuyez sur la touche voulue pour « " + editor.Label + " ».",
                "Press the key for “" + editor.Label + "”.");
        RefreshAll();
    }

    /// <summary>Suit le curseur et la touche Échap. Appelé chaque image par le mod.</summary>
    public void Tick()
    {
        TickHover();

        // The close button's per-frame action runs only while the window is visible.
        if (IsVisible) _tickClose?.Invoke();

        if (_capturing == null) return;
        if (Time.frameCount == _captureStartedFrame) return; // on ignore l'image du clic

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            EndCapture(ModText.Pick("Affectation annulée.", "Binding cancelled."));
            return;
        }

        // Gives a cheap early exit before scanning every key code.
        if (!Input.anyKeyDown) return;
        // If several keys go down on the same frame, the first one in KeyCodes order is bound.
        foreach (var code in KeyCodes)
        {
            if (!Input.GetKeyDown(code)) continue;
            _capturing.SetKey(code);
            MarkDirty();
            EndCapture(ModText.Pick($"Touche affectée : {code}.", $"Key bound: {code}."));
            return;
        }
    }

    private void EndCapture(string message)
    {
        _capturing = null;
        if (_status != null) _status.text = message;
        RefreshAll();
    }

    private void RefreshAll()
    {
        foreach (var refresh in _refreshers)
        {
            // A failing refresher is logged at debug level and skipped, so the remaining ones
            // still run.
            try { refresh(); }
            catch (Exception ex) { SwarmKitLog.Debug($"Rafraîchissement : {ex.Message}"); }
        }
    }

    private void MarkDirty()
    {
        if (_status != null) _status.text = ModText.Pick("Modifications non enregistrées.", "Unsaved changes.");
    }

    private void Save()
    {
        try
        {
            // Writes the preferences of every mod, not just the selected one, and then clears the
            // unsaved notice.
            MelonPreferences.Save();
            if (_status != null) _status.text = ModText.Pick("Préférences enregistrées.", "Settings saved.");
            SwarmKitLog.Info("Préférences enregistrées depuis l'écran Mods.");
        }
        catch (Exception ex)
        {
            SwarmKitLog.Error("Enregistrement des préférences", ex);
            if (_status != null)
                _status.text = ModText.Pick("Échec de l'enregistrement — voir le journal.", "Saving failed — see the log.");
        }
    }

    private void ResetSelected()
    {
        if (_selected == null) return;

        var count = 0;
        // Walks every category, including hidden ones, but skips hidden entries; count is the
        // number of entries reset.
        foreach (var category in _selected.Categories)
            foreach (var entry in category.Entries.Where(e => !e.IsHidden))
            {
                // No category identifier is passed here because this editor is used only for
                // Reset.
                var editor = new PreferenceEditor(entry, null);
                editor.Reset();
                count++;
            }

        // Rebuilds the pane so the controls show the defaults; nothing is written until Save.
        ShowSettings();
        if (_status != null)
            _status.text = ModText.Pick($"{count} réglages remis par défaut — pensez à enregistrer.",
                $"{count} settings reset to default — remember to save.");
    }

    public void Dispose()
    {
        _root.SafeDestroy();
        // With _root null, IsVisible reads false, setting it does nothing, and Build may create
        // the window again.
        _root = null;
        _modList = null;
        _settings = null;
        _items.Clear();
        _refreshers.Clear();
        _fixedTexts.Clear();
        _capturing = null;
    }

    private static void SetHeight(GameObject target, float height)
    {
        // Reuses an existing LayoutElement. Setting both the minimum and the preferred height pins
        // the row to exactly that height.
        var layout = target.GetComponent<LayoutElement>() ?? target.AddComponent<LayoutElement>();
        layout.minHeight = height;
        layout.preferredHeight = height;
    }

    /// <summary>
    /// Built once. None is dropped, Mouse0 is dropped so the left click on a binder never binds
    /// itself, and Escape is dropped because Tick treats it as cancel. Distinct removes repeated
    /// enum values.
    /// </summary>
    private static readonly KeyCode[] KeyCodes = Enum.GetValues<KeyCode>()
        .Where(k => k != KeyCode.None && k != KeyCode.Mouse0 && k != KeyCode.Escape)
        .Distinct()
        .ToArray();
}
