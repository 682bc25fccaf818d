// The mods, settings and option attributes that the tests declare for themselves.
using System;
using MelonLoader;
using UnityEngine;

namespace SwarmKit.ModMenu.Tests
{
    /// <summary>
    /// Holds a pair of numeric bounds; Percent is set as a named argument, as on Volume.
    /// </summary>
    public sealed class ModOptionRangeAttribute : Attribute
    {
        public ModOptionRangeAttribute(double min, double max) => (Min, Max) = (min, max);
        public double Min { get; }
        public double Max { get; }
        public bool Percent { get; set; }
    }

    public sealed class ModOptionStepAttribute : Attribute
    {
        /// <summary>
        /// Stores the spacing between allowed values; RulesMod passes zero and steps that leave a
        /// remainder.
        /// </summary>
        public ModOptionStepAttribute(double step) => Step = step;
        public double Step { get; }
    }

    public sealed class ModOptionChoicesAttribute : Attribute
    {
        /// <summary>
        /// Because the parameter is params, an empty attribute list, as on Refused, gives a
        /// zero-length Values array.
        /// </summary>
        public ModOptionChoicesAttribute(params string[] values) => Values = values;
        public string[] Values { get; }
    }

    public sealed class ModOptionGroupAttribute : Attribute
    {
        /// <summary>
        /// Stores the name exactly as given, so surrounding spaces and letter case stay in it.
        /// </summary>
        public ModOptionGroupAttribute(string name) => Name = name;
        public string Name { get; }
    }

    /// <summary>
    /// Carries no data; here it marks the Medium value of Quality.
    /// </summary>
    public sealed class ModOptionExcludedAttribute : Attribute
    {
    }

    public enum Quality { Low, [ModOptionExcluded] Medium, High }

    /// <summary>A mod with one setting of each kind, a group, a hidden setting and a hidden category.</summary>
    public sealed class SoundMod : MelonMod
    {
        public MelonPreferences_Category Category;
        public MelonPreferences_Entry<bool> Muted;
        /// <summary>
        /// With a range of 0 to 1 and a step of 0.25, the allowed values are 0, 0.25, 0.5, 0.75 and
        /// 1, and the default 0.5 is one of them.
        /// </summary>
        [ModOptionRange(0, 1, Percent = true), ModOptionStep(0.25)]
        public MelonPreferences_Entry<float> Volume;
        public MelonPreferences_Entry<int> Voices;
        public MelonPreferences_Entry<KeyCode> MuteKey;
        public MelonPreferences_Entry<string> BindPush;
        public MelonPreferences_Entry<string> Note;
        [ModOptionGroup(" Advanced ")]
        public MelonPreferences_Entry<Quality> Quality;
        /// <summary>
        /// The two group names differ only by the spaces around " Advanced " and its capital A.
        /// </summary>
        [ModOptionGroup("advanced"), ModOptionChoices("Stereo", "Surround")]
        public MelonPreferences_Entry<string> Output;
        public MelonPreferences_Entry<int> Secret;
        public MelonPreferences_Category Hidden;

        public override void OnInitializeMelon()
        {
            // The second argument is the display name, which differs from the identifier "Sound".
            Category = MelonPreferences.CreateCategory("Sound", "Son");
            Muted = Category.CreateEntry("Muted", false);
            Volume = Category.CreateEntry("Volume", 0.5f, description: "Master volume");
            Voices = Category.CreateEntry("Voices", 8);
            MuteKey = Category.CreateEntry("MuteKey", KeyCode.M);
            BindPush = Category.CreateEntry("BindPush", "Space");
            Note = Category.CreateEntry("Note", "hello");
            // Inside SoundMod the bare name Quality means the field, so the enum is reached
            // through its namespace.
            Quality = Category.CreateEntry("Quality", Tests.Quality.Low);
            Output = Category.CreateEntry("Output", "Stereo");
            // This is the one entry of this category marked hidden.
            Secret = Category.CreateEntry("Secret", 1, is_hidden: true);
            Hidden = MelonPreferences.CreateCategory("SoundDebug", "Debug", is_hidden: true);
            Hidden.CreateEntry("Trace", true);
        }
    }

    /// <summary>A mod whose category is claimed by a property.</summary>
    public sealed class BetaMod : MelonMod
    {
        /// <summary>
        /// The category is held by a private property, not a field, and its identifier shares
        /// nothing with the mod's name.
        /// </summary>
        private MelonPreferences_Category Settings { get; set; }

        public override void OnInitializeMelon()
        {
            Settings = MelonPreferences.CreateCategory("Unrelated");
            Settings.CreateEntry("Speed", 2);
        }
    }

    /// <summary>A mod that holds no category; "Alpha_Extras" is claimed by its name.</summary>
    public sealed class AlphaMod : MelonMod
    {
        /// <summary>
        /// The category is stored nowhere; the chained call adds its single entry directly.
        /// </summary>
        public override void OnInitializeMelon() => MelonPreferences.CreateCategory("Alpha_Extras").CreateEntry("Size", 1);
    }

    /// <summary>A mod without settings.</summary>
    public sealed class EmptyMod : MelonMod
    {
    }

    /// <summary>A mod holding a type of an optional assembly that is not there when it runs.</summary>
    public sealed class OptionalMod : MelonMod
    {
        public Optional.Extra Extra;
    }

    /// <summary>Settings for the editors' rules, with declarations that are refused.</summary>
    public sealed class RulesMod : MelonMod
    {
        public MelonPreferences_Category Category;
        /// <summary>
        /// Each attribute here is degenerate: equal bounds, a zero step, a group name of spaces
        /// alone, and no choices.
        /// </summary>
        [ModOptionRange(5, 5), ModOptionStep(0), ModOptionGroup("  "), ModOptionChoices()]
        public MelonPreferences_Entry<int> Refused;
        /// <summary>
        /// Steps of 0.6 from 0 give 0 and 0.6, while the next step, 1.2, passes the 0.9 bound.
        /// </summary>
        [ModOptionRange(0, 0.9), ModOptionStep(0.6)]
        public MelonPreferences_Entry<double> Snapped;
        /// <summary>
        /// Counting from 0 by 3 reaches 0, 3, 6 and 9, so the bound 10 is not on a step.
        /// </summary>
        [ModOptionRange(0, 10), ModOptionStep(3)]
        public MelonPreferences_Entry<int> Whole;
        [ModOptionChoices("a", "b")]
        public MelonPreferences_Entry<bool> Flag;
        public MelonPreferences_Entry<float> Ratio;
        public MelonPreferences_Entry<byte> Small;
        public MelonPreferences_Entry<sbyte> Signed;
        public MelonPreferences_Entry<ulong> Count;
        public MelonPreferences_Entry<string> KeyName;

        public override void OnInitializeMelon()
        {
            Category = MelonPreferences.CreateCategory("Rules");
            // The default 7 lies outside the range of 5 to 5.
            Refused = Category.CreateEntry("Refused", 7);
            Snapped = Category.CreateEntry("Snapped", 0.0);
            Whole = Category.CreateEntry("Whole", 0);
            Flag = Category.CreateEntry("Flag", false);
            Ratio = Category.CreateEntry("Ratio", 0.12345f);
            // The defaults 250 and -125 sit within a few units of the byte limit 255 and the sbyte
            // limit -128.
            Small = Category.CreateEntry("Small", (byte)250);
            Signed = Category.CreateEntry("Signed", (sbyte)-125);
            Count = Category.CreateEntry("Count", 3UL);
            KeyName = Category.CreateEntry("KeyName", "hello");
        }
    }
}
