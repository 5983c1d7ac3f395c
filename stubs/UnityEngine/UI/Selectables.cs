// Stand-in for UnityEngine.UI's selectables: Selectable, Navigation, Button, Toggle, Dropdown, Scrollbar (see README).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [Serializable]
    public struct Navigation
    {
        [Flags]
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
        public bool wrapAround { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
        public static Navigation defaultNavigation { get { return new Navigation { mode = Mode.Automatic }; } }
    }

    [DisallowMultipleComponent]
    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        static readonly List<Selectable> s_Selectables = new List<Selectable>();
        static Selectable() { Host.Resetting += () => s_Selectables.Clear(); }

        bool m_Interactable = true;
        public Navigation navigation { get; set; } = Navigation.defaultNavigation;
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        protected bool hasSelection { get; private set; }
        protected bool isPointerInside { get; private set; }
        protected bool isPointerDown { get; private set; }

        // A CanvasGroup above that is not interactable blocks interaction, up to one that ignores its parents.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (var t = transform; t != null; t = t.parent)
            {
                var g = t.GetComponent<CanvasGroup>();
                if (g == null || !g.enabled) continue;
                if (!g.interactable) return false;
                if (g.ignoreParentGroups) break;
            }
            return true;
        }

        protected override void OnEnable() { s_Selectables.Add(this); }

        protected override void OnDisable()
        {
            s_Selectables.Remove(this);
            hasSelection = isPointerInside = isPointerDown = false;
        }

        public virtual void Select()
        {
            var es = EventSystem.current;
            if (es == null || es.alreadySelecting) return;
            es.SetSelectedGameObject(gameObject);
        }

        // Scores every other active, interactable selectable lying ahead in dir by (distance along dir) / distance^2.
        public Selectable FindSelectable(Vector3 dir)
        {
            dir = dir.normalized;
            // Distances run from this object's pivot to each candidate's pivot; Unity instead
            // starts from the point on this rect's edge that faces dir and aims at the centre of
            // each candidate's rect, so scores differ for large or off-centre rects.
            Vector3 pos = transform.position;
            float maxScore = float.NegativeInfinity;
            Selectable best = null;
            foreach (var sel in s_Selectables)
            {
                if (sel == this || sel == null || !sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None) continue;
                Vector3 v = sel.transform.position - pos;
                float dot = Vector3.Dot(dir, v);
                if (dot <= 0) continue;
                float score = dot / v.sqrMagnitude;
                if (score > maxScore) { maxScore = score; best = sel; }
            }
            return best;
        }

        Selectable FindOn(Selectable explicitTarget, Vector3 localDir, Navigation.Mode axis)
        {
            var nav = navigation;
            if (nav.mode == Navigation.Mode.Explicit) return explicitTarget;
            if ((nav.mode & axis) != 0) return FindSelectable(transform.rotation * localDir);
            return null;
        }

        public virtual Selectable FindSelectableOnLeft() { return FindOn(navigation.selectOnLeft, Vector3.left, Navigation.Mode.Horizontal); }
        public virtual Selectable FindSelectableOnRight() { return FindOn(navigation.selectOnRight, Vector3.right, Navigation.Mode.Horizontal); }
        public virtual Selectable FindSelectableOnUp() { return FindOn(navigation.selectOnUp, Vector3.up, Navigation.Mode.Vertical); }
        public virtual Selectable FindSelectableOnDown() { return FindOn(navigation.selectOnDown, Vector3.down, Navigation.Mode.Vertical); }

        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = null;
            switch (eventData.moveDir)
            {
                case MoveDirection.Right: next = FindSelectableOnRight(); break;
                case MoveDirection.Up: next = FindSelectableOnUp(); break;
                case MoveDirection.Left: next = FindSelectableOnLeft(); break;
                case MoveDirection.Down: next = FindSelectableOnDown(); break;
            }
            if (next != null && next.IsActive()) eventData.selectedObject = next.gameObject;
        }

        /// <summary>
        /// Selection and pointer handlers here only set the state flags; Unity's also evaluate the
        /// selection state and apply the colour, sprite or animation transition, which this stub
        /// never does.
        /// </summary>
        public virtual void OnSelect(BaseEventData eventData) { hasSelection = true; }
        public virtual void OnDeselect(BaseEventData eventData) { hasSelection = false; }
        public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; }
        public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
                EventSystem.current.SetSelectedGameObject(gameObject, eventData);
            isPointerDown = true;
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) isPointerDown = false;
        }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) Press();
        }

        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn { get { return m_IsOn; } set { Set(value, true); } }
        public void SetIsOnWithoutNotify(bool value) { Set(value, false); }

        void Set(bool value, bool sendCallback)
        {
            // This stub has no ToggleGroup support, so turning one toggle on never turns its
            // siblings off, and turning one off is never refused, as Unity's group handling can
            // do.
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }

        void InternalToggle()
        {
            if (!IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left) InternalToggle();
        }

        public virtual void OnSubmit(BaseEventData eventData) { InternalToggle(); }
    }

    public class Scrollbar : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
        [Serializable] public class ScrollEvent : UnityEvent<float> { }

        float m_Value;
        public Direction direction { get; set; }
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float value
        {
            get { return m_Value; }
            set { float v = Mathf.Clamp01(value); if (v == m_Value) return; m_Value = v; onValueChanged.Invoke(v); }
        }
    }

    // Show builds a "Dropdown List" child holding a "Scrollbar" and a "Content" of "Item i: text"
    // toggles (explicit up/down navigation, the current one selected); picking an item sets value and hides.
    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        int m_Value;
        GameObject m_List;
        public Text captionText { get; set; }
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value { get { return m_Value; } set { Set(value, true); } }
        public void SetValueWithoutNotify(int input) { Set(input, false); }

        void Set(int v, bool sendCallback)
        {
            if (v == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(v, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) onValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            var data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : null;
            if (captionText != null) captionText.text = data != null ? data.text ?? "" : "";
        }

        public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }
        public void AddOptions(List<string> options) { foreach (var s in options) this.options.Add(new OptionData(s)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }

        public void Show()
        {
            if (!IsActive() || !IsInteractable() || m_List != null) return;
            // Unity clones the dropdown's template object and adds a full-screen blocker under the
            // root canvas; this stub needs no template, builds no blocker and lays items out at
            // fixed 20-unit steps instead of via the template's item.
            m_List = new GameObject("Dropdown List");
            m_List.transform.SetParent(transform, false);
            var bar = new GameObject("Scrollbar");
            bar.transform.SetParent(m_List.transform, false);
            bar.AddComponent<Scrollbar>().direction = Scrollbar.Direction.BottomToTop;
            var content = new GameObject("Content");
            content.transform.SetParent(m_List.transform, false);
            Toggle prev = null, current = null;
            for (int i = 0; i < options.Count; i++)
            {
                var item = new GameObject("Item " + i + ": " + options[i].text);
                item.transform.SetParent(content.transform, false);
                item.transform.localPosition = new Vector3(0f, -20f * i, 0f);
                var label = new GameObject("Item Label");
                label.transform.SetParent(item.transform, false);
                label.AddComponent<Text>().text = options[i].text ?? "";
                var toggle = item.AddComponent<Toggle>();
                toggle.SetIsOnWithoutNotify(i == m_Value);
                int index = i;
                toggle.onValueChanged.AddListener(on => OnSelectItem(index));
                if (prev != null)
                {
                    var pn = prev.navigation; pn.mode = Navigation.Mode.Explicit; pn.selectOnDown = toggle; prev.navigation = pn;
                    toggle.navigation = new Navigation { mode = Navigation.Mode.Explicit, selectOnUp = prev };
                }
                else toggle.navigation = new Navigation { mode = Navigation.Mode.Explicit };
                if (i == m_Value) current = toggle;
                prev = toggle;
            }
            if (current != null) current.Select();
        }

        void OnSelectItem(int index)
        {
            value = index;
            Hide();
        }

        // As Unity's, Hide selects the dropdown itself even when no list is shown.
        public void Hide()
        {
            // The list is passed to Destroy at once, whereas Unity fades it out and destroys it
            // only after a short delay, and also removes its blocker here.
            if (m_List != null) { Destroy(m_List); m_List = null; }
            Select();
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
        public virtual void OnSubmit(BaseEventData eventData) { Show(); }
        public virtual void OnCancel(BaseEventData eventData) { Hide(); }
    }
}
