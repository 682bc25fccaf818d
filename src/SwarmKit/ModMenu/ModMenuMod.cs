/*
 * Wires the Mods screen into the mod's lifecycle: settings are created at initialization, then
 * translations, window and button are built once the game is ready, and every update handles F9,
 * ticks the window and refreshes the button. The window is built lazily, and Toggle builds it
 * again if an earlier attempt failed; the button calls Toggle on click. Both builders log a
 * failure and leave their field null, which every later use tolerates. Dispose releases the button
 * before the window.
 */
using MelonLoader;
using UnityEngine;
using SwarmKit;
using SwarmKit.UI.Services;
using SwarmKit.ModMenu.Services;

namespace SwarmKit.ModMenu
{
    /// <summary>
    /// Écran « Mods » : ouvert par le bouton en bas à droite ou par la touche F9.
    /// </summary>
    public sealed class ModMenuMod : SwarmKitMod, System.IDisposable
    {
        private ModMenuWindow _window;
        private ModMenuButton _button;

        private MelonPreferences_Entry<bool> _openWithKey;
        private MelonPreferences_Entry<bool> _alwaysVisible;
        private MelonPreferences_Category _category;

        protected override void OnModInitialize()
        {
            _category = MelonPreferences.CreateCategory("SwarmKit_ModMenu", "Écran Mods");
            _openWithKey = _category.CreateEntry("OpenWithF9", true, description: "Ouvrir l'écran Mods avec la touche F9, en plus du bouton.");
            _alwaysVisible = _category.CreateEntry("ButtonAlwaysVisible", false, description: "Afficher le bouton « Mods » en permanence. Par défaut il n'apparaît qu'avec le menu principal.");
            LoggerInstance.Msg("Écran Mods chargé — bouton en bas à droite, ou F9.");
        }

        protected override void OnGameReady()
        {
            if (_category != null)
            {
                ModMenuTexts.Register(_category);
            }
            EnsureWindow();
            EnsureButton();
        }

        protected override void OnModUpdate()
        {
            // F9 toggles only when the setting is on and the window is not capturing input; a null
            // window lets the key through so Toggle can try to build it. The window ticks after this
            // test, so an F9 that ends a capture is bound without also toggling.
            if ((_openWithKey?.Value ?? false) && UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.F9) && _window?.IsCapturing != true)
            {
                Toggle();
            }
            _window?.Tick();
            if (_button != null)
            {
                // Copied every frame so a change to the setting takes effect without a restart.
                _button.AlwaysVisible = _alwaysVisible?.Value ?? false;
                // Passing the window state hides the button while the screen is open.
                _button.Refresh(_window?.IsVisible ?? false);
            }
        }

        protected override void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene)
        {
            GameStyle.Invalidate();
        }

        protected override void OnModShutdown() => Dispose();

        public void Dispose()
        {
            _button?.Dispose();
            _button = null;
            _window?.Dispose();
            _window = null;
        }

        private void EnsureWindow()
        {
            if (_window != null)
            {
                return;
            }
            try
            {
                _window = new ModMenuWindow();
                _window.Build();
                _window.Reload();
                LoggerInstance.Msg("Écran Mods construit.");
            }
            catch (System.Exception ex)
            {
                LoggerInstance.Error($"Construction de l'écran Mods : {ex}");
                // A partly built window is dropped so the next Toggle starts from a fresh
                // instance.
                _window = null;
            }
        }

        private void EnsureButton()
        {
            if (_button != null)
            {
                return;
            }
            try
            {
                // AlwaysVisible is set before the first Refresh so the initial visibility already
                // honors the setting.
                _button = new ModMenuButton { AlwaysVisible = _alwaysVisible?.Value ?? false };
                _button.Build(Toggle);
                // With no argument, Refresh treats the window as closed.
                _button.Refresh();
            }
            catch (System.Exception ex)
            {
                LoggerInstance.Error($"Création du bouton « Mods » : {ex}");
                // Same as for the window: a failed button is discarded instead of kept half built.
                _button = null;
            }
        }

        private void Toggle()
        {
            // Going through EnsureWindow lets the screen still open if the build at game ready
            // failed.
            EnsureWindow();
            if (_window != null)
            {
                _window.IsVisible = !_window.IsVisible;
            }
        }
    }
}
