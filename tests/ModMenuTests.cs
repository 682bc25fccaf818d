// One test for each job of the Mods screen, through the host program as it joins the mod, then the
// rules the jobs rest on. The stand-ins keep static state, so each test resets it and none runs in
// parallel.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Il2CppI2.Loc;
using Il2CppTMPro;
using MelonLoader;
using SwarmKit.Host;
using SwarmKit.ModMenu.Models;
using SwarmKit.ModMenu.Services;
using SwarmKit.UI.Services;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SwarmKit.ModMenu.Tests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so the constructor's reset runs before every
    /// test, and Dispose shuts down the host that the test's Start created.
    /// </summary>
    public sealed class ModMenuTests : IDisposable
    {
        /// <summary>
        /// Identifier of the preferences category that the menu mod creates. The tests also find it
        /// inside its localisation terms, such as Mods/SwarmKit_ModMenu/Name.
        /// </summary>
        private const string Page = "SwarmKit_ModMenu";
        private GameHost _host;
        /// <summary>
        /// Text of the last frame the host printed. Lines, ControlAfter and AssertInOrder all read
        /// this value.
        /// </summary>
        private string _screen;

        public ModMenuTests()
        {
            MelonBase.RegisteredMelons.Clear();
            MelonPreferences.Categories.Clear();
            LocalizationManager.Sources.Clear();
            foreach (GameObject root in Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
            {
                Object.Destroy(root);
            }
            Input.SetKeys(Array.Empty<KeyCode>());
            Directory.SetCurrentDirectory(Directory.CreateTempSubdirectory().FullName);
            // Invariant culture makes numbers print and parse with a dot, such as "0.9" in a set
            // command or "37.5 %" from Display, whatever the machine's locale.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        }

        /// <summary>
        /// Tests that never call Start leave _host null, so nothing is shut down for them.
        /// </summary>
        public void Dispose() => _host?.Shutdown();

        /// <summary>
        /// Gives the mod the info the loader would take from its assembly attribute. The name is
        /// the one printed in the list and on the detail pane, and the version is shown there as
        /// "v1.2".
        /// </summary>
        private static T Mod<T>(string name) where T : MelonMod, new()
            => new T { Info = new MelonInfoAttribute(typeof(T), name, "1.2", "Ann") };

        /// <summary>
        /// Loads the menu mod's assembly first, then registers the test's mods, then loads the
        /// MainMenu scene. The closing empty frame fills _screen, so a test can read the first
        /// screen without stepping.
        /// </summary>
        private void Start(string language, params MelonMod[] mods)
        {
            _host = new GameHost(language);
            _host.Load(typeof(ModMenuMod).Assembly.Location);
            foreach (MelonMod mod in mods)
            {
                _host.Register(mod);
            }
            _host.LoadScene("MainMenu", true);
            Frame("");
        }

        /// <summary>
        /// Feeds one frame's input line to the host, such as key names, "click …" or "set … value",
        /// then stores the printed screen and returns it.
        /// </summary>
        private string Frame(string line) => _screen = _host.Frame(line);

        /// <summary>
        /// A trailing \r is trimmed, so lines compare equal whether the host ends them with \n or
        /// \r\n.
        /// </summary>
        private string[] Lines => _screen.Split('\n').Select(l => l.TrimEnd('\r')).ToArray();

        /// <summary>
        /// First throws when no category or entry matches, and the cast throws when T is not the
        /// entry's own value type.
        /// </summary>
        private static MelonPreferences_Entry<T> Setting<T>(string category, string id)
            => (MelonPreferences_Entry<T>)MelonPreferences.Categories.First(c => c.Identifier == category).Entries.First(e => e.Identifier == id);

        /// <summary>The number of the nth control printed after the line that says label.</summary>
        private int ControlAfter(string label, int nth = 1)
            => Lines.SkipWhile(l => l != label).Where(l => l.StartsWith("[")).Select(l => int.Parse(l[1..l.IndexOf(']')])).ElementAt(nth - 1);

        /// <summary>
        /// Each expected line must appear as a whole line after the previous match; other lines may
        /// sit in between. For example, if the screen is B, A, B and the expected lines are A then
        /// B, A matches at index 1 and the search for B starts at 2 and finds it there.
        /// </summary>
        private void AssertInOrder(params string[] expected)
        {
            int at = -1;
            foreach (string line in expected)
            {
                // The search starts one past the last match, so two equal expected lines need two
                // such lines on screen.
                at = Array.IndexOf(Lines, line, at + 1);
                Assert.True(at >= 0, $"« {line} » missing or out of order in:\n{_screen}");
            }
        }

        /// <summary>
        /// Walks depth first, giving each child before its own descendants and the children in
        /// order. The node itself is left out.
        /// </summary>
        private static IEnumerable<Transform> Descendants(Transform node)
            => Enumerable.Range(0, node.childCount).Select(node.GetChild).SelectMany(c => Descendants(c).Prepend(c));

        /// <summary>
        /// The page category's display name is expected in French even though the game runs in
        /// English. The canvas is expected to hold exactly the window and then the button, in that
        /// order.
        /// </summary>
        [Fact]
        public void Start_CreatesThePageRegistersItsTermsAndBuildsWindowAndButton()
        {
            Start("English");

            Assert.Equal("Écran Mods", MelonPreferences.Categories.Single(c => c.Identifier == Page).DisplayName);
            Assert.True(Setting<bool>(Page, "OpenWithF9").Value);
            Assert.False(Setting<bool>(Page, "ButtonAlwaysVisible").Value);
            Assert.True(LocalizationManager.Sources[0].ContainsTerm($"Mods/{Page}/Name"));
            Transform canvas = UiBuilder.Canvas.transform;
            Assert.Equal(new[] { "SwarmKit.ModMenu", "SwarmKit.ModsButton" },
                Enumerable.Range(0, canvas.childCount).Select(i => canvas.GetChild(i).gameObject.name));
        }

        /// <summary>
        /// The Mods button is expected as control 1 on the main menu and gone after the "play"
        /// input. It should return once ButtonAlwaysVisible is on, and vanish while the screen is
        /// open, since then no line ends in "] Mods".
        /// </summary>
        [Fact]
        public void ModsButton_ShowsWithMainMenuOrAlwaysHidesWhileOpenAndOpensTheScreen()
        {
            Start("English");
            Assert.Contains("[1] Mods", Lines);

            Frame("play");
            Assert.DoesNotContain("[1] Mods", Lines);
            // The new value is expected to take effect on the next frame, without any save.
            Setting<bool>(Page, "ButtonAlwaysVisible").Value = true;
            Frame("");
            Assert.Contains("[1] Mods", Lines);

            Frame("click Mods");
            Assert.Contains("Installed mods", Lines);
            Assert.DoesNotContain(Lines, l => l.EndsWith("] Mods"));
        }

        [Fact]
        public void F9_TogglesTheScreenWhenOnAndNotWhileABindingWaits()
        {
            var sound = Mod<SoundMod>("Sound");
            Start("English", sound);

            Frame("F9");
            Assert.Contains("Installed mods", Lines);
            Frame("F9");
            Assert.DoesNotContain("Installed mods", Lines);

            // Clicking the control after MuteKey starts a binding. The next F9 is then taken as
            // the key to bind, so the screen stays open and MuteKey ends at F9.
            Frame("F9");
            Frame($"click {ControlAfter("MuteKey")}");
            Frame("F9");
            Assert.Contains("Installed mods", Lines);
            Assert.Equal(KeyCode.F9, sound.MuteKey.Value);

            // With OpenWithF9 off, F9 is expected to leave the open screen as it is.
            Setting<bool>(Page, "OpenWithF9").Value = false;
            Frame("F9");
            Assert.Contains("Installed mods", Lines);
        }

        /// <summary>
        /// Rows are expected sorted by name ignoring case: an ordinal sort would put "Empty" before
        /// "beta". Each row shows its visible setting count, and a mod without settings shows none.
        /// Zeta, which no mod claims, falls under Other settings. The hidden Ghost category adds
        /// nothing, so the 5 settings are 1 + 1 + 2 + 1.
        /// </summary>
        [Fact]
        public void List_SortsModsWithCountsClaimsCategoriesAndGathersTheOthersLast()
        {
            Start("English", Mod<BetaMod>("beta"), Mod<AlphaMod>("Alpha"), Mod<EmptyMod>("Empty"));
            MelonPreferences.CreateCategory("Zeta").CreateEntry("Z", 1);
            MelonPreferences.CreateCategory("Ghost", is_hidden: true).CreateEntry("G", 1);

            Frame("click Mods");

            AssertInOrder("5 mods · 5 settings", "[2] Alpha  (1)", "[3] beta  (1)", "[4] Empty", "[5] SwarmKit.ModMenu  (2)",
                "[6] Other settings  (1)");
        }

        /// <summary>
        /// The detail pane is expected to show the name with its version, the author line, then the
        /// category title "Son". Ungrouped settings from Muted to Note follow, then the Advanced
        /// group with Quality and Output, and Close as control 15. The lines Secret, Debug and
        /// "advanced" must not appear at all.
        /// </summary>
        [Fact]
        public void Selecting_ShowsIdentityVisibleCategoriesUngroupedThenGroupsOrNoSettings()
        {
            Start("English", Mod<SoundMod>("Sound"), Mod<EmptyMod>("Empty"));

            Frame("click Mods");
            AssertInOrder("[2] Empty", "[3] Sound  (9)", "Sound  v1.2", "by Ann   ·   —", "Son", "Muted", "Volume", "Master volume",
                "Voices", "MuteKey", "BindPush", "Note", "hello  (String)", "Advanced", "Quality", "Output", "[15] Close");
            Assert.DoesNotContain("Secret", Lines);
            Assert.DoesNotContain("Debug", Lines);
            Assert.DoesNotContain("advanced", Lines);

            // A mod without settings is expected to show its header followed by the no-settings
            // text instead of any editors.
            Frame("click Empty");
            AssertInOrder("Empty  v1.2", "This mod has no settings.");
        }

        [Fact]
        public void Editing_EachControlChangesItsSettingAndMarksUnsaved()
        {
            var sound = Mod<SoundMod>("Sound");
            Start("English", sound);
            Frame("click Mods");

            Frame($"click {ControlAfter("Muted")}");
            Assert.True(sound.Muted.Value);
            Assert.Contains("Unsaved changes.", Lines);
            // Setting the Volume slider to 0.9 is expected to store 1 and show "100 %". The
            // following clicks use the second control after each label.
            Frame($"set {ControlAfter("Volume")} 0.9");
            Assert.Equal(1f, sound.Volume.Value);
            Assert.Contains("100 %", Lines);
            Frame($"click {ControlAfter("Voices", 2)}");
            Assert.Equal(9, sound.Voices.Value);
            Frame($"click {ControlAfter("Quality", 2)}");
            Assert.Equal(Quality.High, sound.Quality.Value);
            Frame($"click {ControlAfter("Output", 2)}");
            Assert.Equal("Surround", sound.Output.Value);
        }

        [Fact]
        public void KeyBinding_BindsTheNextKeyAndEscapeOrClosingCancels()
        {
            var sound = Mod<SoundMod>("Sound");
            Start("English", sound);
            Frame("click Mods");

            // F6, held on the same frame as the click, is expected not to bind. The key pressed on
            // a later frame, F5 here, is the one that binds.
            Frame($"F6 click {ControlAfter("MuteKey")}");
            Assert.Contains("Press a key…  (Esc: cancel)", _screen);
            Assert.Equal(KeyCode.M, sound.MuteKey.Value);
            Frame("F5");
            Assert.Equal(KeyCode.F5, sound.MuteKey.Value);
            Assert.Contains("Key bound: F5.", Lines);

            // BindPush holds a string, yet it binds the same way and stores the key's name, "G".
            Frame($"click {ControlAfter("BindPush")}");
            Frame("G");
            Assert.Equal("G", sound.BindPush.Value);
            Frame($"click {ControlAfter("BindPush")}");
            Frame("Escape");
            Assert.Equal("G", sound.BindPush.Value);
            Assert.Contains("Binding cancelled.", Lines);

            // Closing the screen while a binding waits is expected to cancel it. H and F9 on the
            // frames after that leave BindPush at G.
            Frame($"click {ControlAfter("BindPush")}");
            Frame("click Close");
            Frame("H");
            Frame("F9");
            Assert.Equal("G", sound.BindPush.Value);
            Assert.Contains("Binding cancelled.", Lines);
        }

        [Fact]
        public void SaveWritesTheFileAndResetRestoresTheSelectedModsVisibleSettings()
        {
            var sound = Mod<SoundMod>("Sound");
            Start("English", sound);
            Frame("click Mods");
            Frame($"click {ControlAfter("Muted")}");

            Frame("click Save");
            Assert.Contains("Settings saved.", Lines);
            string saved = File.ReadAllText("UserData/MelonPreferences.cfg");
            Assert.Contains("[Sound]", saved);
            Assert.Contains("Muted = True", saved);

            // Secret is hidden, so Reset, which covers the selected mod's visible settings, is
            // expected to leave its 5 untouched. The message counts 9, the same count as the mod's
            // list row.
            sound.Secret.Value = 5;
            Frame("click Reset");
            Assert.False(sound.Muted.Value);
            Assert.Equal(5, sound.Secret.Value);
            Assert.Contains("9 settings reset to default — remember to save.", Lines);
        }

        [Fact]
        public void Closing_ByTheCrossAndByTheFootersButton()
        {
            Start("English");
            Frame("click Mods");
            Frame("click ×");
            Assert.DoesNotContain("Installed mods", Lines);
            Frame("click Mods");
            Frame("click Close");
            Assert.DoesNotContain("Installed mods", Lines);
        }

        [Fact]
        public void Translations_PageFollowsTheGameLanguageAndFallsBackToTheModsText()
        {
            // In French, a text the mod supplies in French shows in French, such as "Son".
            // Settings that have no French text fall back to the mod's own text, such as "Muted"
            // and "Master volume".
            Start("French", Mod<SoundMod>("Sound"));
            Frame("click Mods");
            AssertInOrder("Mods installés", "Son", "Muted", "Master volume");
            Frame("click SwarmKit.ModMenu (2)");
            AssertInOrder("Écran Mods", "Ouvrir avec F9", "Ouvrir l'écran Mods avec la touche F9, en plus du bouton.",
                "[4] Activé", "Bouton toujours visible", "[6] Fermer", "[7] Enregistrer", "[8] Réinitialiser");

            // The screen is closed and reopened with two F9 frames before the English texts are
            // checked.
            LocalizationManager.CurrentLanguage = "English";
            Frame("F9");
            Frame("F9");
            AssertInOrder("Installed mods", "Mods screen", "Open with F9", "Button always visible", "[6] Close");
        }

        [Fact]
        public void PreferenceTexts_WritesEachTermOnceFrenchToFrenchOnlyAndThePageNameLast()
        {
            Start("English");
            LanguageSourceData source = LocalizationManager.Sources[0];
            // A German language is added, so the checks below show what a language other than
            // French receives.
            source.mLanguages.Add(new LanguageData { Name = "German" });
            MelonPreferences_Category page = MelonPreferences.Categories.Single(c => c.Identifier == Page);
            var texts = new Dictionary<string, (string, string, string)> { ["OpenWithF9"] = ("X", "Y", "Z") };

            // Registering the page again with new texts for OpenWithF9 is expected to keep the
            // English text already held, because each term is written once.
            PreferenceTexts.Register(page, "Other", texts);
            Assert.True(LocalizationManager.TryGetTranslation($"Mods/{Page}/OpenWithF9/Name", out string kept));
            Assert.Equal("Open with F9", kept);

            MelonPreferences_Category late = MelonPreferences.CreateCategory("Late", "Tard");
            late.CreateEntry("A", 1, description: "Un");
            PreferenceTexts.Register(late, "Late", new Dictionary<string, (string, string, string)> { ["A"] = ("Ah", "Ay", "One") },
                new Dictionary<string, string> { ["Groupe"] = "Group" });
            // French takes the first tuple item as the name and the entry's own description "Un",
            // plus the group key "Groupe" and the display name "Tard". German takes the second
            // item as the name and the third as the description, plus the group value "Group" and
            // the given title "Late".
            var expected = new[] { ("German", "Ay", "One", "Group", "Late"), ("French", "Ah", "Un", "Groupe", "Tard") };
            foreach ((string language, string name, string description, string group, string title) in expected)
            {
                LocalizationManager.CurrentLanguage = language;
                Assert.Equal(name, ModText.Resolve("Mods/Late/A/Name", "?"));
                Assert.Equal(description, ModText.Resolve("Mods/Late/A/Description", "?"));
                Assert.Equal(group, ModText.Resolve("Mods/Late/Group/Groupe", "?"));
                Assert.Equal(title, ModText.Resolve("Mods/Late/Name", "?"));
            }

            MelonPreferences_Category marked = MelonPreferences.CreateCategory("Marked");
            marked.CreateEntry("B", 1);
            // The category's Name term is added before Register runs. Register is then expected to
            // write none of the category's entry terms, so the page name acts as the last term
            // written and marks a category already done.
            source.AddTerm("Mods/Marked/Name");
            PreferenceTexts.Register(marked, "Marked", new Dictionary<string, (string, string, string)> { ["B"] = ("B", "B", "B") });
            Assert.False(source.ContainsTerm("Mods/Marked/B/Name"));
        }

        [Fact]
        public void DevEntry_IsHiddenAndItsSavedValueDoesNotSurviveRegistration()
        {
            Directory.CreateDirectory("UserData");
            // The saved file holds Speed = 9 and Other = 4. The dev entry is expected at 1 and
            // hidden, ignoring the saved 9, while an ordinary entry in the same category still
            // reads its saved 4.
            File.WriteAllText("UserData/MelonPreferences.cfg", "[Dev]\nSpeed = 9\nOther = 4\n");
            MelonPreferences_Category dev = MelonPreferences.CreateCategory("Dev");

            MelonPreferences_Entry<int> speed = dev.CreateDevEntry("Speed", 3, 1);
            Assert.Equal(1, speed.Value);
            Assert.True(speed.IsHidden);
            Assert.Equal(4, dev.CreateEntry("Other", 0).Value);

            // Save is expected to leave Speed out of the file, so its value cannot come back on
            // the next load.
            MelonPreferences.Save();
            Assert.DoesNotContain("Speed", File.ReadAllText("UserData/MelonPreferences.cfg"));
        }

        [Fact]
        public void ListRow_SelectedShowsItsArrowAndItsLabelSlidesToItsOffset()
        {
            Start("English", Mod<EmptyMod>("Empty"));
            Frame("click Mods");
            Transform list = Descendants(UiBuilder.Canvas.transform).First(t => t.gameObject.name == "ModList");
            // Rows are the descendants of ModList that carry a Button, in Descendants' depth-first
            // order.
            Transform[] rows = Descendants(list).Where(t => t.GetComponent<Button>() != null).ToArray();
            float Offset(int row) => rows[row].GetComponentInChildren<TextMeshProUGUI>().rectTransform.offsetMin.x;
            bool Arrow(int row) => Descendants(rows[row]).Single(t => t.gameObject.name == "Icon").GetComponent<Image>().enabled;

            // Right after opening, row 1 is expected selected, with its arrow on. Its label is
            // expected to be still sliding between the unselected offset of 34 and the selected
            // offset of 42. After six more frames it is expected to rest at exactly 42, and the
            // unselected row at 34.
            Assert.False(Arrow(0));
            Assert.True(Arrow(1));
            Assert.InRange(Offset(1), 34.1f, 41.9f);
            for (int i = 0; i < 6; i++)
            {
                Frame("");
            }
            Assert.Equal(42f, Offset(1));
            Assert.Equal(34f, Offset(0));
        }

        [Fact]
        public void Classify_PicksTheEditorKind()
        {
            var sound = Mod<SoundMod>("Sound");
            var rules = Mod<RulesMod>("Rules");
            Start("English", sound, rules);
            EditorKind Kind(MelonPreferences_Entry entry) => new PreferenceEditor(entry, null).Kind;

            // BindPush holds a string yet is expected as a Key editor, and Note is expected
            // ReadOnly. So the kind is not chosen from the value type alone.
            Assert.Equal(EditorKind.Toggle, Kind(sound.Muted));
            Assert.Equal(EditorKind.Toggle, Kind(rules.Flag));
            Assert.Equal(EditorKind.Choice, Kind(sound.Output));
            Assert.Equal(EditorKind.Key, Kind(sound.MuteKey));
            Assert.Equal(EditorKind.Key, Kind(sound.BindPush));
            Assert.Equal(EditorKind.ReadOnly, Kind(rules.KeyName));
            Assert.Equal(EditorKind.ReadOnly, Kind(sound.Note));
            Assert.Equal(EditorKind.Enumeration, Kind(sound.Quality));
            Assert.Equal(EditorKind.Slider, Kind(rules.Whole));
            Assert.Equal(EditorKind.Number, Kind(sound.Voices));
        }

        [Fact]
        public void Step_ScalesWithShiftAndCtrlAndClampsNarrowIntegers()
        {
            var sound = Mod<SoundMod>("Sound");
            var rules = Mod<RulesMod>("Rules");
            Start("English", sound, rules);
            void Step(MelonPreferences_Entry entry, int direction, params KeyCode[] keys)
            {
                Input.SetKeys(keys);
                new PreferenceEditor(entry, null).Step(direction);
            }

            Step(sound.Voices, 1);
            Step(sound.Voices, 1, KeyCode.LeftShift);
            Step(sound.Voices, 1, KeyCode.RightControl);
            Assert.Equal(20, sound.Voices.Value);
            // Voices went from 20 to −80, so Shift and Ctrl together are expected to move this
            // integer by 100.
            Step(sound.Voices, -1, KeyCode.LeftShift, KeyCode.LeftControl);
            Assert.Equal(-80, sound.Voices.Value);

            // The plain step moves 0.5 to 0.6, a step of 0.1. With Shift the step is 1 (0.6 to
            // 1.6), and with Ctrl it is 0.01 (1.6 to 1.61), so for this entry Shift multiplies the
            // step by 10 and Ctrl divides it by 10.
            rules.Ratio.Value = 0.5f;
            Step(rules.Ratio, 1);
            Assert.Equal(0.6f, rules.Ratio.Value);
            Step(rules.Ratio, 1, KeyCode.RightShift);
            Assert.Equal(1.6f, rules.Ratio.Value);
            Step(rules.Ratio, 1, KeyCode.LeftControl);
            Assert.Equal(1.61f, rules.Ratio.Value);

            // A Shift step past a narrow type's end is expected to stop at that end rather than
            // wrap: 255 for the byte, −128 for the sbyte and 0 for the ulong.
            Step(rules.Small, 1, KeyCode.LeftShift);
            Step(rules.Signed, -1, KeyCode.LeftShift);
            Step(rules.Count, -1, KeyCode.LeftShift);
            Assert.Equal((byte)255, rules.Small.Value);
            Assert.Equal((sbyte)-128, rules.Signed.Value);
            Assert.Equal(0UL, rules.Count.Value);
        }

        [Fact]
        public void SetNumber_SnapsToTheStepThenClampsAgain()
        {
            var sound = Mod<SoundMod>("Sound");
            var rules = Mod<RulesMod>("Rules");
            Start("English", sound, rules);
            void Set(MelonPreferences_Entry entry, double value) => new PreferenceEditor(entry, null).SetNumber(value);

            // 0.9 is expected to stay as it is, while 0.2 is expected to end at 0.0. Whole is
            // expected to end at 9 for 10 and at 0 for −5, and Voices at 8 for 50, so each
            // out-of-range value lands at its range's end.
            Set(rules.Snapped, 0.9);
            Assert.Equal(0.9, rules.Snapped.Value);
            Set(rules.Snapped, 0.2);
            Assert.Equal(0.0, rules.Snapped.Value);
            Set(rules.Whole, 10);
            Assert.Equal(9, rules.Whole.Value);
            Set(rules.Whole, -5);
            Assert.Equal(0, rules.Whole.Value);
            Set(sound.Voices, 50);
            Assert.Equal(8, sound.Voices.Value);
        }

        [Fact]
        public void Display_ShowsPercentAndAtMostThreeDecimals()
        {
            var sound = Mod<SoundMod>("Sound");
            var rules = Mod<RulesMod>("Rules");
            Start("English", sound, rules);
            string Display(MelonPreferences_Entry entry) => new PreferenceEditor(entry, null).Display();

            // Volume is expected to print as a percent with its fraction kept (0.375 gives "37.5
            // %"). Ratio at its starting value prints with three decimals, and a false bool prints
            // as "Off".
            sound.Volume.Value = 0.375f;
            Assert.Equal("37.5 %", Display(sound.Volume));
            Assert.Equal("0.123", Display(rules.Ratio));
            Assert.Equal("Off", Display(sound.Muted));
        }

        [Fact]
        public void Attributes_RefuseAnEmptyRangeANonPositiveStepABlankGroupAndNoChoices()
        {
            var sound = Mod<SoundMod>("Sound");
            var rules = Mod<RulesMod>("Rules");
            // The optional mod's missing assembly costs the others none of their declarations.
            Start("English", sound, rules, Mod<OptionalMod>("Optional"));
            // Refused is expected to fall back to a plain Number editor with no group, while
            // Quality still keeps its "Advanced" group. Refused's Shift step is then expected to
            // leave 17.
            var refused = new PreferenceEditor(rules.Refused, Page);

            Assert.Equal(EditorKind.Number, refused.Kind);
            Assert.Null(refused.Group);
            Assert.Equal("Advanced", new PreferenceEditor(sound.Quality, null).Group);
            Input.SetKeys(new[] { KeyCode.LeftShift });
            refused.Step(1);
            Assert.Equal(17, rules.Refused.Value);
        }
    }
}
