/*
 * Builds the controls of the SwarmKit screens on Unity UI: buttons, the close button, scroll views,
 * separators, section headers, labelled rows and the value editors (slider, toggle, selector, key
 * binder). Each editor returns a refresh action that redraws it from its getter; it runs once at
 * creation, and the owner runs it again after every edit.
 */
using System;
using Il2CppTMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SwarmKit.UI.Services
{
    /// <summary>Contrôles de l'interface : boutons, listes défilantes, lignes de réglage et éditeurs.</summary>
    public static class UiControls
    {
        private const float ButtonHeight = 36f;
        /// <summary>Share of a row's width taken by its label; the value area starts a little after.</summary>
        private const float LabelShare = 0.55f;

        /// <summary>Bouton à libellé ; un clic appelle onClick.</summary>
        public static Button Button(Transform parent, string text, Action onClick, float height = ButtonHeight,
            bool skinned = true, TextAlignmentOptions alignment = TextAlignmentOptions.Center)
        {
            GameObject root = UiBuilder.CreateChild(parent, "Button");
            // An unskinned button keeps a clear image, which still takes the clicks.
            Image image = UiBuilder.AddBackground(root, skinned ? Color.white : Color.clear);
            if (skinned)
            {
                UiSkin.Apply(image, UiSkin.Button);
            }
            Button button = root.AddComponent<Button>();
            button.targetGraphic = image;
            button.onClick.AddListener(() => onClick());
            SetHeight(root, height);
            Fill(UiBuilder.AddLabel(root.transform, "Label", text, GameStyle.Text, GameStyle.FontSize, alignment), 0f, 1f);
            return button;
        }

        /// <summary>Bouton « × » de l'en-tête, et l'action par image qui éclaire le glyphe sous le curseur.</summary>
        public static (Button Button, Action Tick) CloseButton(Transform parent, Action onClick)
        {
            Button button = Button(parent, "×", onClick, 32f, false);
            TextMeshProUGUI glyph = button.GetComponentInChildren<TextMeshProUGUI>(true);
            glyph.fontSize = GameStyle.FontSize + 8f;
            RectTransform rect = button.GetComponent<RectTransform>();
            return (button, () => glyph.color = RectTransformUtility.RectangleContainsScreenPoint(rect, Input.mousePosition, null)
                ? GameStyle.Accent : GameStyle.Text);
        }

        /// <summary>
        /// Liste défilante qui remplit parent ; renvoie le contenu, empilé verticalement, dont le
        /// grand-parent est la racine de la liste.
        /// </summary>
        public static Transform ScrollView(Transform parent, string name)
        {
            GameObject root = UiBuilder.CreateChild(parent, name);
            Fill(root.transform, 0f, 1f);
            ScrollRect scroll = root.AddComponent<ScrollRect>();

            GameObject viewport = UiBuilder.CreateChild(root.transform, "Viewport");
            Fill(viewport.transform, 0f, 1f);
            viewport.AddComponent<RectMask2D>();

            GameObject content = UiBuilder.CreateChild(viewport.transform, "Content");
            RectTransform rect = content.GetComponent<RectTransform>();
            // Pinned to the top and as wide as the viewport; the fitter gives it its height.
            rect.anchorMin = new Vector2(0f, 1f);
            rect.anchorMax = Vector2.one;
            rect.pivot = new Vector2(0.5f, 1f);
            rect.sizeDelta = Vector2.zero;
            VerticalLayoutGroup layout = content.AddComponent<VerticalLayoutGroup>();
            layout.spacing = 4f;
            layout.childControlWidth = true;
            layout.childControlHeight = true;
            layout.childForceExpandHeight = false;
            content.AddComponent<ContentSizeFitter>().verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            scroll.content = rect;
            scroll.viewport = viewport.GetComponent<RectTransform>();
            scroll.horizontal = false;
            return content.transform;
        }

        /// <summary>Détruit tous les enfants.</summary>
        public static void Clear(Transform parent)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        /// <summary>Ligne de séparation fine.</summary>
        public static void Separator(Transform parent)
        {
            GameObject line = UiBuilder.CreateChild(parent, "Separator");
            UiBuilder.AddBackground(line, new Color(1f, 1f, 1f, 0.12f));
            SetHeight(line, 2f);
        }

        /// <summary>Titre de section souligné.</summary>
        public static void SectionHeader(Transform parent, string text, Color textColor, Color lineColor, float size, FontStyles style)
        {
            GameObject row = UiBuilder.CreateChild(parent, "Section");
            SetHeight(row, GameStyle.RowHeight);
            TextMeshProUGUI title = UiBuilder.AddLabel(row.transform, "Title", text, textColor, size);
            title.fontStyle = style;
            Fill(title, 0f, 1f);

            GameObject line = UiBuilder.CreateChild(row.transform, "Line");
            UiBuilder.AddBackground(line, lineColor);
            RectTransform rect = line.GetComponent<RectTransform>();
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = new Vector2(1f, 0f);
            rect.pivot = new Vector2(0.5f, 0f);
            rect.sizeDelta = new Vector2(0f, 1f);
        }

        /// <summary>
        /// Ligne de réglage : libellé à gauche, description éventuelle dessous en plus petit, et la
        /// zone de droite (Value) où se place l'éditeur.
        /// </summary>
        public static (GameObject Row, Transform Value) LabeledRow(Transform parent, string label, string? description)
        {
            GameObject row = UiBuilder.CreateChild(parent, "Row");
            SetHeight(row, description == null ? GameStyle.RowHeight : GameStyle.RowHeight + 22f);
            TextMeshProUGUI name = UiBuilder.AddLabel(row.transform, "Label", label, GameStyle.Text);
            if (description == null)
            {
                Fill(name, 0f, LabelShare);
            }
            else
            {
                Fill(name, 0f, LabelShare, 0.45f, 1f);
                Fill(UiBuilder.AddLabel(row.transform, "Description", description, GameStyle.TextMuted, GameStyle.FontSize - 4f),
                    0f, LabelShare, 0f, 0.45f);
            }
            GameObject value = UiBuilder.CreateChild(row.transform, "Value");
            Fill(value.transform, LabelShare + 0.02f, 1f);
            return (row, value.transform);
        }

        /// <summary>Barre coulissante et sa valeur écrite ; la déplacer appelle set.</summary>
        public static Action Slider(Transform parent, float min, float max, bool whole,
            Func<float> get, Action<float> set, Func<string> display)
        {
            GameObject root = UiBuilder.CreateChild(parent, "Slider");
            Fill(root.transform, 0f, 0.7f, 0.35f, 0.65f);
            UiSkin.Apply(UiBuilder.AddBackground(root, new Color(1f, 1f, 1f, 0.2f)), UiSkin.Bar);
            GameObject fill = UiBuilder.CreateChild(root.transform, "Fill");
            UiBuilder.AddBackground(fill, GameStyle.Accent);
            GameObject handle = UiBuilder.CreateChild(root.transform, "Handle");
            Image knob = UiBuilder.AddBackground(handle, GameStyle.Text);
            handle.GetComponent<RectTransform>().sizeDelta = new Vector2(14f, 0f);

            Slider slider = root.AddComponent<Slider>();
            slider.fillRect = fill.GetComponent<RectTransform>();
            slider.handleRect = handle.GetComponent<RectTransform>();
            slider.targetGraphic = knob;
            slider.minValue = min;
            slider.maxValue = max;
            slider.wholeNumbers = whole;

            TextMeshProUGUI text = UiBuilder.AddLabel(parent, "Text", "", GameStyle.Text, alignment: TextAlignmentOptions.MidlineRight);
            Fill(text, 0.72f, 1f);
            slider.onValueChanged.AddListener(value => set(value));
            Action refresh = () =>
            {
                slider.SetValueWithoutNotify(get());
                text.text = display();
            };
            refresh();
            return refresh;
        }

        /// <summary>Bouton qui montre on ou off ; un clic inverse la valeur.</summary>
        public static Action Toggle(Transform parent, Func<bool> get, Action<bool> set, string on, string off)
        {
            Button button = Button(parent, "", () => set(!get()));
            Fill(button, 0.4f, 1f);
            TextMeshProUGUI label = button.GetComponentInChildren<TextMeshProUGUI>(true);
            Action refresh = () =>
            {
                bool value = get();
                label.text = value ? on : off;
                label.color = value ? GameStyle.Accent : GameStyle.TextMuted;
            };
            refresh();
            return refresh;
        }

        /// <summary>Bouton précédent, valeur écrite, bouton suivant.</summary>
        public static Action Selector(Transform parent, Func<string> display, Action previous, Action next,
            string previousText, string nextText)
        {
            Fill(Button(parent, previousText, previous), 0f, 0.15f);
            TextMeshProUGUI text = UiBuilder.AddLabel(parent, "Value", "", GameStyle.Text, alignment: TextAlignmentOptions.Center);
            Fill(text, 0.15f, 0.85f);
            Fill(Button(parent, nextText, next), 0.85f, 1f);
            Action refresh = () => text.text = display();
            refresh();
            return refresh;
        }

        /// <summary>Bouton d'affectation de touche : la touche, ou l'invite pendant la capture ; un clic la lance.</summary>
        public static (Action Refresh, Button Button) KeyBinder(Transform parent, Func<string> display, Action begin,
            Func<bool> capturing, string prompt)
        {
            Button button = Button(parent, "", begin);
            Fill(button, 0f, 1f);
            TextMeshProUGUI label = button.GetComponentInChildren<TextMeshProUGUI>(true);
            Action refresh = () => label.text = capturing() ? prompt : display();
            refresh();
            return (refresh, button);
        }

        /// <summary>Étire le rectangle de target sur une part de son parent : [xMin, xMax] × [yMin, yMax].</summary>
        private static void Fill(Component target, float xMin, float xMax, float yMin = 0f, float yMax = 1f)
        {
            RectTransform rect = target.GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(xMin, yMin);
            rect.anchorMax = new Vector2(xMax, yMax);
            rect.offsetMin = Vector2.zero;
            rect.offsetMax = Vector2.zero;
        }

        private static void SetHeight(GameObject target, float height)
        {
            LayoutElement layout = target.AddComponent<LayoutElement>();
            layout.minHeight = height;
            layout.preferredHeight = height;
        }
    }
}
