/*
 * Builds the basic pieces of the SwarmKit screens: the shared overlay canvas, made on first use and
 * kept across scenes, child objects with a RectTransform, background images and TextMeshPro labels
 * in the game's font.
 */
using Il2CppTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SwarmKit.UI.Services
{
    /// <summary>Canevas commun et briques de base de l'interface.</summary>
    public static class UiBuilder
    {
        /// <summary>Above the game's own canvases.</summary>
        private const int SortingOrder = 30000;

        private static Canvas _canvas;

        /// <summary>Canevas en surimpression, au-dessus de l'interface du jeu, qui reçoit les clics.</summary>
        public static Canvas Canvas
        {
            get
            {
                if (_canvas == null)
                {
                    var root = new GameObject("SwarmKit.Canvas", typeof(RectTransform));
                    Object.DontDestroyOnLoad(root);
                    _canvas = root.AddComponent<Canvas>();
                    _canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                    _canvas.sortingOrder = SortingOrder;
                    CanvasScaler scaler = root.AddComponent<CanvasScaler>();
                    scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                    scaler.referenceResolution = new Vector2(1920f, 1080f);
                    root.AddComponent<GraphicRaycaster>();
                }
                return _canvas;
            }
        }

        public static GameObject CreateChild(Transform parent, string name)
        {
            var child = new GameObject(name, typeof(RectTransform));
            child.transform.SetParent(parent, false);
            return child;
        }

        public static Image AddBackground(GameObject target, Color color)
        {
            Image image = target.AddComponent<Image>();
            image.color = color;
            return image;
        }

        /// <summary>Libellé dans la police du jeu ; il ne capte pas les clics.</summary>
        public static TextMeshProUGUI AddLabel(Transform parent, string name, string text, Color color,
            float size = GameStyle.FontSize, TextAlignmentOptions alignment = TextAlignmentOptions.MidlineLeft)
        {
            TextMeshProUGUI label = CreateChild(parent, name).AddComponent<TextMeshProUGUI>();
            TMP_FontAsset font = GameStyle.Font;
            if (font != null)
            {
                label.font = font;
            }
            label.text = text;
            label.color = color;
            label.fontSize = size;
            label.alignment = alignment;
            label.raycastTarget = false;
            return label;
        }
    }
}
