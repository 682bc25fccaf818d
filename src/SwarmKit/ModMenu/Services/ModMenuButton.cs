/*
 * Creates one "Mods" button on the shared canvas, pinned to the bottom-right corner, and sets its
 * visibility each time Refresh is called. The button is hidden whenever the window is open;
 * otherwise it shows when AlwaysVisible is set or the game's main menu reports itself visible. The
 * main menu is looked up lazily and cached, and a failed lookup clears the cache and counts as not
 * visible.
 */
using System;
using Il2CppContent.UI.Menus.Main.Scripts;
using UnityEngine;
using UnityEngine.UI;
using SwarmKit.Services;
using SwarmKit.UI.Services;

namespace SwarmKit.ModMenu.Services
{
    /// <summary>
    /// Bouton « Mods » ancré en bas à droite du canevas : affiché avec le menu principal
    /// (ou en permanence), masqué tant que l'écran Mods est ouvert.
    /// </summary>
    public sealed class ModMenuButton : IDisposable
    {
        /// <summary>Bouton affiché en permanence (par défaut : réservé au menu principal).</summary>
        public bool AlwaysVisible { get; set; }

        public void Build(Action onClick)
        {
            // A second Build call keeps the existing button.
            if (_root != null)
            {
                return;
            }

            Button button = UiControls.Button(UiBuilder.Canvas.transform, "Mods", onClick, height: Height);
            _root = button.gameObject;
            _root.name = "SwarmKit.ModsButton";

            // hors de toute mise en page automatique : l'ancrage ci-dessous fait foi
            LayoutElement layout = _root.GetComponent<LayoutElement>();
            if (layout != null)
            {
                // Ignoring layout stops a parent layout group from overriding the anchors set
                // below.
                layout.ignoreLayout = true;
            }
            RectTransform rect = _root.GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(1f, 0f);
            rect.anchorMax = new Vector2(1f, 0f);
            rect.pivot = new Vector2(1f, 0f);
            rect.sizeDelta = new Vector2(Width, Height);
            // With anchor and pivot at the bottom-right, the 150 by 40 button sits 16 units in
            // from the right edge and 44 up from the bottom.
            rect.anchoredPosition = new Vector2(-Margin, BottomMargin);
            SwarmKitLog.Info("Bouton « Mods » placé en bas à droite.");
        }

        public void Refresh(bool windowOpen = false)
        {
            if (_root == null)
            {
                return;
            }
            bool visible = !windowOpen && (AlwaysVisible || IsMainMenuVisible());
            // SetActive is called only when the state actually changes.
            if (_root.activeSelf != visible)
            {
                _root.SetActive(visible);
            }
        }

        private bool IsMainMenuVisible()
        {
            try
            {
                if (_menu == null)
                {
                    // While the lookup returns null it is repeated on every call.
                    _menu = UiInspector.Menu<MainMenu>();
                }
                return _menu != null && _menu.IsVisible;
            }
            catch
            {
                // Clearing the cache makes the next Refresh look the menu up again.
                _menu = null;
                return false;
            }
        }

        public void Dispose()
        {
            _root.SafeDestroy();
            _root = null;
            _menu = null;
        }
        private const float Width = 150f;
        private const float Height = 40f;
        private const float Margin = 16f;
        private const float BottomMargin = 44f;
        /// <summary>Menu principal (<c>BaseMenu.IsVisible</c>) — résolu au premier appel.</summary>
        private MainMenu _menu;
        private GameObject _root;
    }
}
