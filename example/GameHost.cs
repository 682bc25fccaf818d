/*
 * Stand-in for the game and MelonLoader, so that the mod can be started and used from a terminal.
 * The game's side: one I2 source in English and French, the main menu, and the scene loads. The
 * loader's side: mods loaded through their MelonInfo, registered, initialized, updated every frame
 * and deinitialized at the end. The player's side: one frame per input line, whose key names are
 * held and pressed that frame, and whose command clicks a button or moves a slider; after each frame
 * the screen is printed, its active texts in order and each clickable control numbered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Il2CppContent.UI.Menus.Main.Scripts;
using Il2CppI2.Loc;
using Il2CppTMPro;
using MelonLoader;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SwarmKit.Host
{
    /// <summary>Le jeu et MelonLoader, réduits à ce que les mods attendent d'eux.</summary>
    public sealed class GameHost
    {
        private readonly List<MelonMod> _mods = new();
        private readonly GameObject _menu;
        /// <summary>The buttons and sliders of the last printed screen, numbered from 1.</summary>
        private readonly List<Selectable> _controls = new();

        public GameHost(string language)
        {
            var source = new LanguageSourceData();
            source.mLanguages.Add(new LanguageData { Name = "English" });
            source.mLanguages.Add(new LanguageData { Name = "French" });
            LocalizationManager.Sources.Add(source);
            LocalizationManager.CurrentLanguage = language;

            _menu = new GameObject("MainMenu", typeof(RectTransform));
            _menu.AddComponent<MainMenu>();
            var title = new GameObject("Title", typeof(RectTransform));
            title.transform.SetParent(_menu.transform, false);
            TextMeshProUGUI text = title.AddComponent<TextMeshProUGUI>();
            text.text = language == "French" ? "Menu principal" : "Main menu";
            text.font = new TMP_FontAsset { name = "GameFont" };
        }

        /// <summary>Charge le mod d'un fichier par son MelonInfo, puis l'inscrit.</summary>
        public void Load(string path)
        {
            Assembly assembly = Assembly.LoadFrom(Path.GetFullPath(path));
            MelonInfoAttribute info = assembly.GetCustomAttribute<MelonInfoAttribute>()
                ?? throw new InvalidOperationException($"{path} : pas de MelonInfo");
            var mod = (MelonMod)Activator.CreateInstance(info.SystemType);
            mod.Info = info;
            mod.MelonAssembly = new MelonAssembly(assembly);
            Register(mod);
        }

        public void Register(MelonMod mod)
        {
            MelonBase.RegisteredMelons.Add(mod);
            _mods.Add(mod);
            mod.OnInitializeMelon();
        }

        /// <summary>Charge une scène : avec le menu principal affiché, ou sans.</summary>
        public void LoadScene(string name, bool mainMenu)
        {
            _menu.SetActive(mainMenu);
            _menu.GetComponent<MainMenu>().IsVisible = mainMenu;
            SceneManager.LoadScene(name);
        }

        /// <summary>Une image : la ligne du joueur, la mise à jour des mods, puis l'écran.</summary>
        public string Frame(string line)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = 1f / 60f;
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Key names first; the first other word starts the command.
            int keys = words.TakeWhile(w => Enum.TryParse(w, true, out KeyCode k) && Enum.IsDefined(k)).Count();
            Input.SetKeys(words.Take(keys).Select(w => Enum.Parse<KeyCode>(w, true)));
            string notice = keys == words.Length ? null : Command(words[keys].ToLowerInvariant(), words.Skip(keys + 1).ToArray());

            foreach (MelonMod mod in _mods)
            {
                mod.OnUpdate();
            }
            return (notice == null ? "" : "! " + notice + "\n") + $"--- frame {Time.frameCount} ---\n" + Screen();
        }

        public void Shutdown()
        {
            foreach (MelonMod mod in _mods)
            {
                mod.OnDeinitializeMelon();
            }
        }

        private string Command(string command, string[] args)
        {
            switch (command)
            {
                case "click":
                    string target = string.Join(" ", args);
                    // A text matches whatever the spaces between its words.
                    Button button = (int.TryParse(target, out int number) ? Control(number) as Button : null)
                        ?? _controls.OfType<Button>().FirstOrDefault(b => string.Equals(
                            string.Join(" ", Label(b).Split(' ', StringSplitOptions.RemoveEmptyEntries)), target, StringComparison.OrdinalIgnoreCase));
                    if (button == null)
                    {
                        return $"no button {target}";
                    }
                    button.onClick.Invoke();
                    return null;
                case "set":
                    if (args.Length != 2 || !(Control(int.TryParse(args[0], out int index) ? index : 0) is Slider slider)
                        || !float.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                    {
                        return "usage: set N VALUE, N being a slider";
                    }
                    slider.value = value;
                    return null;
                case "play":
                    LoadScene("Game", false);
                    return null;
                case "menu":
                    LoadScene("MainMenu", true);
                    return null;
                default:
                    return $"unknown key or command {command}";
            }
        }

        private Selectable Control(int number) => number >= 1 && number <= _controls.Count ? _controls[number - 1] : null;

        private static string Label(Button button) => button.GetComponentInChildren<TMP_Text>()?.text.Trim();

        private string Screen()
        {
            _controls.Clear();
            var screen = new StringBuilder();
            foreach (GameObject root in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
            {
                Print(root.transform, screen);
            }
            return screen.ToString();
        }

        private void Print(Transform node, StringBuilder screen)
        {
            if (!node.gameObject.activeSelf)
            {
                return;
            }
            if (node.GetComponent<Button>() is Button button)
            {
                _controls.Add(button);
                screen.AppendLine($"[{_controls.Count}] {Label(button)}");
                return;
            }
            if (node.GetComponent<Slider>() is Slider slider)
            {
                _controls.Add(slider);
                screen.AppendLine($"[{_controls.Count}] slider {slider.minValue}..{slider.maxValue} = {slider.value}");
                return;
            }
            if (node.GetComponent<TMP_Text>() is TMP_Text text && text.enabled && !string.IsNullOrWhiteSpace(text.text))
            {
                screen.AppendLine(text.text);
            }
            for (int i = 0; i < node.childCount; i++)
            {
                Print(node.GetChild(i), screen);
            }
        }
    }
}
