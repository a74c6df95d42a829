// Stand-in for Unity's UI, event system and sprite atlas: controls that raise their events, text measured with a fixed-width metric.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>
        /// Does nothing in this stub, whereas Unity rebuilds the layout of every canvas here.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public struct TextGenerationSettings
    {
        public Vector2 generationExtents;
        public int fontSize;
    }

    /// <summary>Every character is half the font size wide; a line is the font size high; words wrap as whole words.</summary>
    public class TextGenerator
    {
        public float GetPreferredHeight(string text, TextGenerationSettings settings)
        {
            float charWidth = settings.fontSize * 0.5f, width = settings.generationExtents.x;
            int lines = 1;
            float used = 0;
            foreach (var word in text.Split(' '))
            {
                float w = word.Length * charWidth;
                float needed = used == 0 ? w : used + charWidth + w;
                if (needed <= width || used == 0) used = needed;
                else { lines++; used = w; }
                while (used > width && width > 0 && used > charWidth) { lines++; used -= width; }
            }
            return lines * settings.fontSize;
        }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
    }

    public class Text : Graphic
    {
        public string text = "";
        public int fontSize = 14;
        public FontStyle fontStyle;
        /// <summary>
        /// Always 1 in this stub, whereas Unity derives it from the canvas scale factor and the
        /// font.
        /// </summary>
        public float pixelsPerUnit => 1;
        public TextGenerator cachedTextGeneratorForLayout { get; } = new TextGenerator();
        public TextGenerationSettings GetGenerationSettings(Vector2 extents) =>
            new TextGenerationSettings { generationExtents = extents, fontSize = fontSize };
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;
        public bool IsInteractable() => interactable;
        internal virtual void Press() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        internal override void Press() => onClick.Invoke();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        [SerializeField] bool m_IsOn;
        public bool isOn
        {
            get { return m_IsOn; }
            set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
        }
        internal override void Press() => isOn = !isOn;
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue, maxValue = 1;
        [SerializeField] float m_Value;
        public float value
        {
            get { return m_Value; }
            set
            {
                float v = Mathf.Clamp(value, minValue, maxValue);
                if (v == m_Value) return;
                m_Value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        [SerializeField] string m_Text = "";
        public string text
        {
            get { return m_Text; }
            set { value = value ?? ""; if (m_Text == value) return; m_Text = value; onValueChanged.Invoke(value); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        void OnEnable() => current = this;
        void OnDisable() { if (current == this) current = null; }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly List<Sprite> sprites;
        public SpriteAtlas(params Sprite[] sprites) { this.sprites = sprites.ToList(); }
        public int spriteCount => sprites.Count;
        /// <summary>
        /// Gives the stored sprite object itself, whereas Unity returns a clone of the first sprite
        /// with that name.
        /// </summary>
        public Sprite GetSprite(string name) => sprites.FirstOrDefault(s => s.name == name);
    }
}
