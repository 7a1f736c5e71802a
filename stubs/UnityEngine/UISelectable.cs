// Stands in for the Unity engine's UnityEngine.UI controls: Selectable, Button, Toggle with ToggleGroup,
// InputField and Slider. A click (Host.Click) reaches them through IPointerClickHandler.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct SpriteState
    {
        public Sprite disabledSprite;
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private SpriteState m_SpriteState;
        [SerializeField] private Image m_Image;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public SpriteState spriteState { get { return m_SpriteState; } set { m_SpriteState = value; } }

        /// <summary>The target graphic; unless set, the Image on the same object (Unity's default set-up).</summary>
        public Image image
        {
            get { return m_Image != null ? m_Image : GetComponent<Image>(); }
            set { m_Image = value; }
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // The pointer button is not checked here, whereas Unity's Button answers only the left
            // button.
            if (!IsActive() || !interactable) return;
            m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleGroup group;
        [SerializeField] private bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>Setting a new value fires onValueChanged; turning on switches the others of the group off,
        /// and the last one on in a group without allowSwitchOff stays on.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (group != null && group.IsActive() && IsActive())
                {
                    if (m_IsOn || (!group.AnyTogglesOn() && !group.allowSwitchOff))
                    {
                        m_IsOn = true;
                        group.NotifyToggleOn(this);
                    }
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (group != null) group.RegisterToggle(this);
        }

        protected override void OnDisable()
        {
            if (group != null) group.UnregisterToggle(this);
            base.OnDisable();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button toggles here, whereas Unity's Toggle reacts only to the left one.
            if (!IsActive() || !interactable) return;
            isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] private readonly List<Toggle> m_Toggles = new List<Toggle>();

        internal void RegisterToggle(Toggle toggle) { if (!m_Toggles.Contains(toggle)) m_Toggles.Add(toggle); }
        internal void UnregisterToggle(Toggle toggle) { m_Toggles.Remove(toggle); }
        public bool AnyTogglesOn() { return m_Toggles.Exists(t => t.isOn); }

        public void NotifyToggleOn(Toggle toggle)
        {
            // A toggle outside the group is not rejected here, whereas Unity throws an
            // ArgumentException.
            foreach (var t in m_Toggles.ToArray())
                if (t != toggle) t.isOn = false;
        }

        /// <summary>Without allowSwitchOff one toggle must be on: the first if none is, only the first of
        /// several.</summary>
        protected override void Start()
        {
            base.Start();
            if (!allowSwitchOff && !AnyTogglesOn() && m_Toggles.Count != 0) m_Toggles[0].isOn = true;
            var on = m_Toggles.FindAll(t => t.isOn);
            for (int i = 1; i < on.Count; i++) on[i].isOn = false;
        }
    }

    /// <summary>A click focuses the field (isFocused) until DeactivateInputField, another field's focus or
    /// disabling ends the edit with onEndEdit.</summary>
    public class InputField : Selectable, IPointerClickHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }

        static InputField s_Focused;

        [SerializeField] private string m_Text = "";
        [SerializeField] private SubmitEvent m_OnEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent m_OnValueChanged = new OnChangeEvent();
        [NonSerialized] private bool m_AllowInput;

        public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
        public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
        public bool isFocused { get { return m_AllowInput; } }

        /// <summary>A different value fires onValueChanged (setting the same value again does nothing).</summary>
        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? "";
                if (m_Text == value) return;
                m_Text = value;
                m_OnValueChanged.Invoke(m_Text);
            }
        }

        public void ActivateInputField()
        {
            // Focus takes effect at once here, whereas Unity's InputField activates on its next
            // update, so isFocused turns true a frame later.
            if (m_AllowInput || !IsActive() || !interactable) return;
            if (s_Focused != null && s_Focused != this) s_Focused.DeactivateInputField();
            s_Focused = this;
            m_AllowInput = true;
        }

        public void DeactivateInputField()
        {
            if (!m_AllowInput) return;
            m_AllowInput = false;
            if (s_Focused == this) s_Focused = null;
            m_OnEndEdit.Invoke(m_Text);
        }

        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }

        protected override void OnDisable()
        {
            DeactivateInputField();
            base.OnDisable();
        }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// A plain property with no clamping and no onValueChanged, whereas Unity's Slider clamps
        /// to minValue..maxValue and fires onValueChanged on a change.
        /// </summary>
        public float value { get; set; }
    }
}
