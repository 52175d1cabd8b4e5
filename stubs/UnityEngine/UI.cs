// Stand-in for the Unity engine's UI components (UnityEngine.UI), no rendering.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class LayoutElement : MonoBehaviour
    {
        public float minHeight = -1;
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable = true;

        protected bool Clickable => isActiveAndEnabled && interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public UnityEvent onClick = new UnityEvent();

        /// <summary>
        /// This stub ignores which pointer button clicked, while Unity's Button reacts only to the
        /// left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (Clickable) onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [SerializeField] private bool m_IsOn;
        public ToggleGroup group;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        // In a group, turning one on turns the others off, and the last one on stays on unless the group allows switching off.
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                if (group && (value || !group.AnyTogglesOn() && !group.allowSwitchOff))
                {
                    m_IsOn = true;
                    group.TurnOffAllBut(this);
                }
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (Clickable) isOn = !isOn;
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        public bool allowSwitchOff;

        IEnumerable<Toggle> Toggles => EngineHost.All<Toggle>().Where(t => t.group == this);

        public bool AnyTogglesOn() => Toggles.Any(t => t.isOn);

        internal void TurnOffAllBut(Toggle toggle)
        {
            foreach (var t in Toggles)
                if (t != toggle) t.isOn = false;
        }

        public void SetAllTogglesOff()
        {
            bool was = allowSwitchOff;
            allowSwitchOff = true;
            TurnOffAllBut(null);
            allowSwitchOff = was;
        }
    }

    public class InputField : Selectable
    {
        [SerializeField] private string m_Text = "";
        public Text textComponent;
        public UnityEvent<string> onValueChanged = new UnityEvent<string>(), onEndEdit = new UnityEvent<string>();

        public string text
        {
            get => m_Text;
            set
            {
                value ??= "";
                if (m_Text == value) return;
                m_Text = value;
                if (textComponent) textComponent.text = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Does nothing in this stub, while Unity's InputField starts editing when it is clicked.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
        }
    }
}
