// Stand-in for Unity's UI (UnityEngine.UI and the canvas parts of UnityEngine): the components keep
// their state and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    /// <summary>
    /// Press and Type, which Unity lacks, let code tap and type: they check IsActive and
    /// IsInteractable, then change state and raise events.
    /// </summary>
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public int sortingOrder;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
        public bool ignoreParentGroups;
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        /// <summary>
        /// Both cross-fades set the value at once and ignore the duration; Unity fades over time.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { color.a = alpha; }

        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { color = targetColor; }

        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic { }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Text : MaskableGraphic
    {
        public string text = "";
        public int fontSize = 14;
        public Font font;
        public TextAnchor alignment;
        public bool supportRichText = true;

        /// <summary>
        /// Estimated from line count and character count, not measured with the font as Unity does.
        /// </summary>
        public float preferredHeight { get { return (text ?? "").Split('\n').Length * fontSize * 1.2f; } }

        public float preferredWidth { get { return (text ?? "").Split('\n').Max(l => l.Length) * fontSize * 0.6f; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        public Sprite sprite;
        public Sprite overrideSprite;
        public Type type;
        public FillMethod fillMethod;
        public float fillAmount = 1f;
        public bool fillClockwise = true;
        public bool preserveAspect;
        public Material material;
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
        public Material material;
    }

    public class Outline : UIBehaviour
    {
        public Color effectColor = Color.black;
        public Vector2 effectDistance = new Vector2(1, -1);
    }

    public class Shadow : Outline { }

    // The tints of a Selectable's states and the time it fades between them.
    public struct ColorBlock
    {
        public Color normalColor;
        public Color disabledColor;
        public float fadeDuration;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white, disabledColor = Color.gray, fadeDuration = 0.1f };

        // Unity's rule: interactable, and no CanvasGroup above that blocks it.
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (g.enabled && !g.interactable) return false;
                    if (g.enabled && g.ignoreParentGroups) return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Does nothing; Unity makes this the EventSystem's selected object.
        /// </summary>
        public virtual void Select() { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        // A tap on the button.
        public void Press()
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;

        public IEnumerable<Toggle> ActiveToggles()
        {
            return Object.FindObjectsOfType<Toggle>().Where(t => t.group == this && t.isOn);
        }

        public void SetAllTogglesOff()
        {
            foreach (Toggle t in ActiveToggles().ToList()) t.isOn = false;
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        public Graphic graphic;
        [SerializeField] bool m_IsOn;

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (value && group != null)
                    foreach (Toggle other in Object.FindObjectsOfType<Toggle>())
                        if (other != this && other.group == group && other.isOn) other.isOn = false;
                // Shows or hides the checkmark by activating its GameObject; Unity fades the
                // graphic's alpha instead and keeps it active.
                if (graphic != null) graphic.gameObject.SetActive(value);
                onValueChanged.Invoke(value);
            }
        }

        // A tap on the toggle.
        public void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            if (isOn && group != null && !group.allowSwitchOff) return;
            isOn = !isOn;
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;

            public OptionData() { }

            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        public Text captionText;
        [SerializeField] int m_Value;

        public int value
        {
            get { return m_Value; }
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == m_Value) return;
                m_Value = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = options.Count > m_Value ? options[m_Value].text : "";
        }

        public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }

        public void AddOptions(List<string> texts) { options.AddRange(texts.Select(t => new OptionData(t))); RefreshShownValue(); }

        public void AddOptions(List<OptionData> items) { options.AddRange(items); RefreshShownValue(); }
    }

    public class InputField : Selectable
    {
        public enum ContentType { Standard, Password }

        public class OnChangeEvent : UnityEvent<string> { }

        public class SubmitEvent : UnityEvent<string> { }

        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onEndEdit = new SubmitEvent();
        public int characterLimit;
        public ContentType contentType;
        public Text textComponent;
        [SerializeField] string m_Text = "";

        public string text
        {
            get { return m_Text; }
            set
            {
                string v = value ?? "";
                if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
                if (v == m_Text) return;
                m_Text = v;
                if (textComponent != null) textComponent.text = v;
                onValueChanged.Invoke(v);
            }
        }

        // Text typed by the player, then the edit ends.
        public void Type(string value)
        {
            if (!IsActive() || !IsInteractable()) return;
            text = value;
            onEndEdit.Invoke(m_Text);
        }
    }

    public class Scrollbar : Selectable
    {
        public float value;
        public float size = 1f;
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// A plain field: no clamping to minValue and maxValue and no onValueChanged event, both of
        /// which Unity's Slider has.
        /// </summary>
        public float value;
        public float minValue;
        public float maxValue = 1f;
    }

    public class ScrollRect : UIBehaviour
    {
        public RectTransform content;
        public bool horizontal = true;
        public bool vertical = true;
        /// <summary>
        /// Plain fields: setting them moves no content and updates no scrollbar, unlike Unity.
        /// </summary>
        public float verticalNormalizedPosition = 1f;
        public float horizontalNormalizedPosition;
        public Scrollbar verticalScrollbar;
        public Scrollbar horizontalScrollbar;

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set { horizontalNormalizedPosition = value.x; verticalNormalizedPosition = value.y; }
        }
    }

    public class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public int constraintCount;
    }

    public class HorizontalLayoutGroup : LayoutGroup { }

    public class VerticalLayoutGroup : LayoutGroup { }

    public static class LayoutUtility
    {
        public static float GetPreferredHeight(RectTransform rect)
        {
            Text t = rect.GetComponent<Text>();
            // Only a Text is asked, otherwise the rect's sizeDelta is returned, where Unity
            // combines every layout element on the object.
            return t != null ? t.preferredHeight : rect.sizeDelta.y;
        }

        public static float GetPreferredWidth(RectTransform rect)
        {
            Text t = rect.GetComponent<Text>();
            return t != null ? t.preferredWidth : rect.sizeDelta.x;
        }
    }
}
