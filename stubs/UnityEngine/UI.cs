// Stand-in of the Unity engine: UI components (they keep their values; nothing is drawn).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : Behaviour
    {
        static Material defaultMaterial;
        Material assigned;

        public RectTransform rectTransform => transform as RectTransform;
        public virtual Color color { get; set; } = Color.white;
        public virtual Material material { get => assigned ?? (defaultMaterial ??= new Material()); set => assigned = value; }
        /// <summary>
        /// Returns material unchanged, whereas Unity lets material modifiers such as masks replace
        /// it.
        /// </summary>
        public virtual Material materialForRendering => material;
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }
    }

    public class Selectable : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored, so any button clicks, while Unity reacts only to the left
            // button.
            if (enabled && gameObject.activeInHierarchy && interactable) onClick.Invoke();
        }
    }

    // Toggle and InputField fire onValueChanged when their value changes, as in Unity.
    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool> { }

        bool value;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get => value;
            set { if (this.value != value) onValueChanged.Invoke(this.value = value); }
        }
    }

    public class InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        string value = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public string text
        {
            get => value;
            set { if (this.value != value) onValueChanged.Invoke(this.value = value); }
        }
    }

    public class LayoutElement : Behaviour { }

    public abstract class LayoutGroup : Behaviour
    {
        public RectOffset padding { get; set; } = new RectOffset();
    }

    public class VerticalLayoutGroup : LayoutGroup { }
}
