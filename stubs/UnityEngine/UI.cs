// Part of the stand-in for the Unity engine: the UI components (UnityEngine.UI), state only, nothing drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : UIBehaviour
    {
        static readonly Material defaultMaterial = new Material { name = "Default UI Material" };
        Color m_Color = Color.white;
        Material m_Material;

        public Color color { get => m_Color; set => m_Color = value; }
        public Material material { get => m_Material ?? defaultMaterial; set => m_Material = value; }
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        Sprite m_Sprite;
        float m_FillAmount = 1;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { internal get => m_FillAmount; set => m_FillAmount = Mathf.Clamp(value, 0, 1); }
    }

    public class Text : Graphic
    {
        string m_Text = "";
        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    // Selectables take the pointer press themselves, as in Unity, so a press never falls through to a parent.
    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public void Select() => EventSystem.current?.SetSelectedGameObject(gameObject);
        /// <summary>
        /// Empty here, while Unity's Selectable, when interactable, selects its object on a left
        /// press and changes its visual state.
        /// </summary>
        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) { }
        void IPointerUpHandler.OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;

        void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
        {
            // The pressed button is not checked here, whereas Unity's Button ignores clicks with
            // any button but the left one.
            if (interactable && isActiveAndEnabled) m_OnClick.Invoke();
        }
    }

    public class InputField : Selectable
    {
        public class SubmitEvent : UnityEvent<string> { }
        internal class OnChangeEvent : UnityEvent<string> { }
        string m_Text = "";
        internal Text textComponent; // layout key: the child Text that shows the value
        SubmitEvent m_OnEndEdit = new SubmitEvent();
        OnChangeEvent m_OnValueChanged = new OnChangeEvent();

        public SubmitEvent onEndEdit => m_OnEndEdit;
        internal OnChangeEvent onValueChanged => m_OnValueChanged;

        // Setting a different text raises onValueChanged.
        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                // The value is stored as given. Unity's InputField also strips or validates
                // characters by line type and content type, and cuts the text to the character
                // limit.
                m_Text = value;
                if (textComponent is not null) textComponent.text = value;
                m_OnValueChanged.Invoke(value);
            }
        }
    }

    public class Dropdown : Selectable
    {
        internal class DropdownEvent : UnityEvent<int> { }
        internal List<string> options = new List<string>(); // layout key options=["a","b"]
        internal Text captionText;                          // layout key captionText=@path
        int m_Value;
        DropdownEvent m_OnValueChanged = new DropdownEvent();
        internal DropdownEvent onValueChanged => m_OnValueChanged;

        // Choosing another option updates the caption, then raises onValueChanged.
        public int value
        {
            get => m_Value;
            internal set
            {
                if (value == m_Value || options.Count == 0) return;
                m_Value = Mathf.Clamp(value, 0, options.Count - 1);
                if (captionText is not null) captionText.text = options[m_Value];
                m_OnValueChanged.Invoke(m_Value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        float m_Value;
        /// <summary>
        /// No event is raised here, unlike Unity's Scrollbar, which raises onValueChanged when the
        /// value changes.
        /// </summary>
        public float value { internal get => m_Value; set => m_Value = Mathf.Clamp(value, 0, 1); }
    }

    public class ScrollRect : UIBehaviour
    {
        internal RectTransform content;
        internal Scrollbar verticalScrollbar;
    }

    internal class CanvasScaler : UIBehaviour { }
    internal class GraphicRaycaster : UIBehaviour { }
}
