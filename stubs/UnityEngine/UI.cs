// Part of the stand-in for the Unity engine: UnityEngine.UI (components that hold the values set and raise their events; no rendering, no layout).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        static Material defaultMaterial;
        Material m_Material;
        public Color color = new Color(1, 1, 1, 1);
        public Material material { get => m_Material ?? (defaultMaterial ??= new Material(null)); set => m_Material = value; }
    }

    public class Text : Graphic
    {
        public string text = "";
        /// <summary>
        /// Fixed at 0, since nothing is laid out; Unity measures the text.
        /// </summary>
        public float preferredHeight => 0;
    }

    public class Image : Graphic
    {
        float m_FillAmount = 1;
        public Sprite sprite { get; set; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Math.Clamp(value, 0f, 1f); }
    }

    public class Selectable : MonoBehaviour
    {
        Graphic m_TargetGraphic;
        public bool interactable = true;
        public Graphic targetGraphic { get => m_TargetGraphic ? m_TargetGraphic : (m_TargetGraphic = GetComponent<Graphic>()); set => m_TargetGraphic = value; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        /// <summary>
        /// Checks only interactable, while Unity also requires the left button and an active,
        /// interactable component.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) { if (interactable) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        ToggleGroup m_Group;
        bool m_IsOn;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public ToggleGroup group
        {
            get => m_Group;
            set
            {
                if (m_Group) m_Group.toggles.Remove(this);
                m_Group = value;
                if (!value) return;
                value.toggles.Add(this);
                if (m_IsOn) value.NotifyToggleOn(this);
            }
        }

        // Turning one on turns the rest of its group off; the last one on stays on unless the group allows switching off.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (value == m_IsOn || !value && m_Group && !m_Group.allowSwitchOff && !m_Group.ActiveToggles().Any(t => t != this)) return;
                m_IsOn = value;
                if (value && m_Group) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public void OnPointerClick(PointerEventData eventData) { if (interactable) isOn = !isOn; }

        // The scene would have set its group: the one it was given, else the group on its parent.
        void Awake() { group = m_Group ? m_Group : transform.parent?.gameObject.GetComponents<ToggleGroup>().FirstOrDefault(); }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
        public bool allowSwitchOff;
        public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t && t.isOn).ToList();
        internal void NotifyToggleOn(Toggle toggle) { foreach (var t in toggles.ToArray()) if (t != toggle && t) t.isOn = false; }
    }

    public class InputField : Selectable
    {
        Graphic m_Placeholder;
        public string text = "";
        public int characterLimit;
        /// <summary>
        /// Unity gives null while this is unset; here the child "Placeholder" is taken (made blank
        /// if missing) and its Text is kept.
        /// </summary>
        public Graphic placeholder { get => m_Placeholder ? m_Placeholder : (m_Placeholder = transform.Find("Placeholder").GetComponent<Text>()); set => m_Placeholder = value; }
    }

    public class ScrollRect : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        RectTransform m_Content, m_Viewport;
        public float verticalNormalizedPosition;
        // Unset, they are the child "Content" (else "Viewport/Content") and "Viewport", as a scroll view is usually laid out.
        public RectTransform content
        {
            // Unity leaves an unset content null instead of looking it up.
            get => m_Content ? m_Content : (m_Content = (RectTransform)(transform.children.Find(c => c.name == "Content") ?? transform.Find("Viewport/Content")));
            set => m_Content = value;
        }
        public RectTransform viewport { get => m_Viewport ? m_Viewport : (m_Viewport = (RectTransform)transform.Find("Viewport")); set => m_Viewport = value; }
        public void OnBeginDrag(PointerEventData eventData) { }
        /// <summary>
        /// Moves the content by the raw delta, with none of the bounds, elasticity or left-button
        /// check that Unity applies.
        /// </summary>
        public void OnDrag(PointerEventData eventData) { if (enabled) content.anchoredPosition += eventData.delta; }
        public void OnEndDrag(PointerEventData eventData) { }
    }
}
