/*
 * The look shared by the SwarmKit screens: text and accent colours, font size and row height, and
 * the game's own TextMeshPro font, taken once from a text already on screen and dropped by
 * Invalidate at each scene load so that the next label takes the new scene's font.
 */
using System.Linq;
using Il2CppTMPro;
using UnityEngine;

namespace SwarmKit.UI.Services
{
    /// <summary>Couleurs, tailles et police de l'interface, dans le style du jeu.</summary>
    public static class GameStyle
    {
        public static readonly Color Text = new Color(0.93f, 0.93f, 0.95f);
        public static readonly Color TextMuted = new Color(0.62f, 0.64f, 0.7f);
        public static readonly Color Accent = new Color(0.98f, 0.75f, 0.3f);
        public const float FontSize = 20f;
        public const float RowHeight = 40f;

        private static TMP_FontAsset _font;

        /// <summary>Police du jeu, ou null tant qu'aucun texte n'en montre une.</summary>
        public static TMP_FontAsset Font
        {
            get
            {
                if (_font == null)
                {
                    _font = Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => t.font).FirstOrDefault(f => f != null);
                }
                return _font;
            }
        }

        /// <summary>Oublie la police retenue : le prochain libellé prendra celle de la scène.</summary>
        public static void Invalidate() => _font = null;
    }
}
