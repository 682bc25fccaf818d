/*
 * One row of the mod list: a button whose label, and arrow icon if present, slide right by up to 8
 * units while the row is hovered or selected. The owner calls SetSelected when selection changes
 * and Tick every frame with the mouse position. Tick detects hover, repaints only when hover
 * changes and eases the offset toward its target, while Place applies the offset to label and
 * icon. Paint chooses the background skin and tint by priority: selected first, then hovered, then
 * plain.
 */
using System;
using Il2CppTMPro;
using UnityEngine;
using UnityEngine.UI;
using SwarmKit.ModMenu.Models;
using SwarmKit.UI.Services;

namespace SwarmKit.ModMenu.Services
{
    /// <summary>
    /// Un mod dans la liste de gauche : survolée ou sélectionnée, la ligne glisse vers la
    /// droite ; sa flèche n'apparaît que lorsqu'elle est sélectionnée.
    /// </summary>
    internal sealed class ModListItem
    {
        public ModEntry Mod { get; }

        private const float Shift = 8f;
        private const float ShiftSpeed = 90f;
        public ModListItem(Transform parent, ModEntry mod, string text, Action onClick)
        {
            Mod = mod;

            Button button = UiControls.Button(parent, text, onClick, Height, false, TextAlignmentOptions.MidlineLeft);
            // Kept for the per-frame hover test in Tick.
            _rect = button.GetComponent<RectTransform>();

            // fond de ligne (survol/sélection)
            _background = UiSkin.Strip(button);
            _label = button.GetComponentInChildren<TextMeshProUGUI>();
            // The arrow is built only when its sprite loads; otherwise _iconImage stays null and
            // every later step skips it.
            if (UiSkin.Load(UiSkin.Arrow) != null)
            {
                GameObject icon = UiBuilder.CreateChild(button.transform, "Icon");
                _iconImage = UiSkin.Apply(UiBuilder.AddBackground(icon, Color.white), UiSkin.Arrow);
                _iconImage.raycastTarget = false;
                RectTransform rectIcon = icon.GetComponent<RectTransform>();
                rectIcon.anchorMin = new Vector2(0f, 0.5f);
                rectIcon.anchorMax = new Vector2(0f, 0.5f);
                // Anchor and pivot at the left middle so the anchored x in Place is the distance
                // from the row's left edge.
                rectIcon.pivot = new Vector2(0f, 0.5f);
                rectIcon.sizeDelta = new Vector2(IconSize, IconSize);
            }
            // Run once so the label starts clear of the icon gutter at zero offset.
            Place();
        }

        /// <summary>Sélectionne ou désélectionne la ligne.</summary>
        public void SetSelected(bool selected)
        {
            _selected = selected;
            if (_label != null)
            {
                // The label color is the same whether or not the row is selected; only the
                // background and arrow change.
                _label.color = GameStyle.Text;
            }
            if (_iconImage != null)
            {
                // The arrow is shown only on the selected row, whatever the hover state.
                _iconImage.enabled = selected;
            }
            Paint();
        }

        private void Paint()
        {
            if (_selected)
            {
                UiSkin.Apply(_background, UiSkin.ItemSelected);
                // The selected skin gets the accent tint, the hover skin a grey tint, and the
                // plain skin an untinted white.
                _background.color = GameStyle.Accent;
            }
            else if (_hovered)
            {
                UiSkin.Apply(_background, UiSkin.ItemHover);
                _background.color = HoverTint;
            }
            else
            {
                UiSkin.Apply(_background, UiSkin.Item);
                _background.color = Color.white;
            }
        }

        /// <summary>Fait glisser la ligne en douceur et peint le fond au survol — à appeler chaque image.</summary>
        public void Tick(Vector2 mouse, bool inside, float deltaTime)
        {
            // la position de la souris dit si l'on est sur la ligne
            bool hovered = inside && RectTransformUtility.RectangleContainsScreenPoint(_rect, mouse, null);
            // Repainting only when hover changes avoids reapplying the skin every frame.
            if (hovered != _hovered)
            {
                _hovered = hovered;
                Paint();
            }
            float target = (hovered || _selected) ? Shift : 0f;
            // Once the offset reaches its target nothing moves, so idle rows do no layout work.
            if (!Mathf.Approximately(_offset, target))
            {
                // At 90 units per second and 60 frames per second each step is 1.5, so a full
                // 8-unit slide takes six frames.
                _offset = Mathf.MoveTowards(_offset, target, ShiftSpeed * deltaTime);
                Place();
            }
        }
        private static readonly Color HoverTint = new Color(0.55f, 0.55f, 0.62f, 0.9f);
        private void Place()
        {
            if (_label != null)
            {
                RectTransform rect = _label.rectTransform;
                // The label's left edge is the gutter, 8 + 20 + 6 = 34, plus the offset; its right
                // edge stays 8 in from the row's.
                rect.offsetMin = new Vector2(NameGutter + _offset, 0f);
                rect.offsetMax = new Vector2(-Margin, 0f);
            }
            if (_iconImage != null)
            {
                // The arrow moves with the label, starting 8 units from the left edge.
                _iconImage.rectTransform.anchoredPosition = new Vector2(Margin + _offset, 0f);
            }
        }
        private const float Margin = 8f;
        private const float IconSize = 20f;
        private const float NameGutter = Margin + IconSize + 6f;
        private const float Height = 38f;

        private readonly Image _background;
        private readonly TextMeshProUGUI _label;
        private readonly Image _iconImage;
        private readonly RectTransform _rect;

        private float _offset;
        private bool _selected;
        private bool _hovered;
    }
}
