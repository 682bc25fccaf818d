/*
 * Skins of the SwarmKit screens: each is a PNG embedded in the mod's assembly, loaded into a sliced
 * sprite once and kept; a skin that cannot be loaded gives null and leaves images as they are.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using SwarmKit.Services;

namespace SwarmKit.UI.Services
{
    /// <summary>Habillages de l'interface, tirés des images intégrées au mod.</summary>
    public static class UiSkin
    {
        public const string Window = "Window";
        public const string Bar = "Bar";
        public const string Panel = "Panel";
        public const string Item = "Item";
        public const string ItemHover = "ItemHover";
        public const string ItemSelected = "ItemSelected";
        public const string Arrow = "Arrow";
        public const string Button = "Button";

        /// <summary>Border of the nine-slice, in pixels.</summary>
        private const float Border = 6f;

        private static readonly Dictionary<string, Sprite> _sprites = new();

        /// <summary>Le sprite de l'habillage, ou null s'il ne se charge pas.</summary>
        public static Sprite Load(string skin)
        {
            if (_sprites.TryGetValue(skin, out Sprite cached))
            {
                return cached;
            }
            Sprite sprite = null;
            try
            {
                using Stream stream = typeof(UiSkin).Assembly.GetManifestResourceStream($"SwarmKit.UI.Skins.{skin}.png");
                if (stream != null)
                {
                    using var bytes = new MemoryStream();
                    stream.CopyTo(bytes);
                    var texture = new Texture2D(2, 2);
                    if (ImageConversion.LoadImage(texture, bytes.ToArray()))
                    {
                        sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f),
                            100f, 0, SpriteMeshType.FullRect, new Vector4(Border, Border, Border, Border));
                    }
                }
            }
            catch (Exception ex)
            {
                SwarmKitLog.Debug($"Habillage '{skin}' : {ex.Message}");
            }
            // A skin that failed is kept as null too, so it is not read again on every repaint.
            _sprites[skin] = sprite;
            return sprite;
        }

        /// <summary>Habille l'image, découpée en neuf, quand l'habillage se charge.</summary>
        public static Image Apply(Image image, string skin)
        {
            Sprite sprite = Load(skin);
            if (sprite != null)
            {
                image.sprite = sprite;
                image.type = Image.Type.Sliced;
            }
            return image;
        }

        /// <summary>Le fond d'une ligne de liste : l'image du bouton, habillée en ligne.</summary>
        public static Image Strip(UnityEngine.UI.Button button) => Apply(button.GetComponent<Image>(), Item);
    }
}
