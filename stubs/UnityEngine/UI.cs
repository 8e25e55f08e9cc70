// Stand-in for the Unity engine: the UI components, the EventSystem with its input modules, and
// UnityEvent. They hold their values and raise their events; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events {

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEvent<T0> {
        [NonSerialized] readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }

        /// <summary>
        /// Invoke is internal in this stub, so scripts cannot raise the event; in Unity,
        /// UnityEvent&lt;T0&gt;.Invoke is public.
        /// </summary>
        internal void Invoke(T0 arg0) {
            foreach (var call in _listeners.ToArray()) call(arg0);
        }
    }
}

namespace UnityEngine.UI {

    public class Graphic : UIBehaviour {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Text : Graphic {
        string m_Text = "";

        public string text { get { return m_Text; } set { m_Text = value ?? ""; } }
    }

    public class Image : Graphic {
        public Sprite sprite;
    }

    public class Toggle : UIBehaviour {
        public bool isOn;
    }

    // Submitting it opens its list: a copy of its template named "Dropdown List", in which the
    // template's item (the object with the Toggle) is copied once for each option, one item's
    // height apart; submitting an item chooses its option and closes the list, as cancelling does.
    public class Dropdown : UIBehaviour, ISubmitHandler, ICancelHandler {
        [Serializable]
        public class OptionData {
            public string text;
        }

        [Serializable]
        public class DropdownEvent : Events.UnityEvent<int> { }

        internal sealed class DropdownItem : MonoBehaviour, ISubmitHandler {
            internal Dropdown dropdown;
            internal int index;

            public void OnSubmit(BaseEventData eventData) {
                dropdown.value = index;
                dropdown.Hide();
            }
        }

        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();
        int _value;
        [NonSerialized] GameObject _list;

        public RectTransform template { get; set; }
        // Shows the text of the chosen option.
        public Text captionText { get; set; }

        public int value {
            get { return _value; }
            set {
                // This stub stores any value, even one outside the options, unlike Unity's
                // Dropdown, which clamps the value to the range of the options.
                if (_value == value) return;
                _value = value;
                RefreshShownValue();
                onValueChanged.Invoke(value);
            }
        }

        public void RefreshShownValue() {
            if (captionText != null) captionText.text = _value >= 0 && _value < options.Count ? options[_value].text : "";
        }

        public void OnSubmit(BaseEventData eventData) { Show(); }
        public void OnCancel(BaseEventData eventData) { Hide(); }

        public void Show() {
            if (_list != null || template == null) return;
            _list = Instantiate(template.gameObject);
            _list.name = "Dropdown List";
            _list.transform.SetParent(transform, false);
            _list.SetActive(true);
            var item = _list.GetComponentInChildren<Toggle>().gameObject;
            item.SetActive(false);
            var rect = (RectTransform)item.transform;
            for (int i = 0; i < options.Count; i++) {
                var copy = Instantiate(item);
                copy.name = "Item " + i + ": " + options[i].text;
                copy.transform.SetParent(item.transform.parent, false);
                copy.SetActive(true);
                ((RectTransform)copy.transform).anchoredPosition = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y - rect.sizeDelta.y * i);
                copy.GetComponentInChildren<Text>().text = options[i].text;
                var chosen = copy.AddComponent<DropdownItem>();
                chosen.dropdown = this;
                chosen.index = i;
            }
        }

        public void Hide() {
            if (_list == null) return;
            Destroy(_list);
            _list = null;
        }
    }
}

namespace UnityEngine.EventSystems {

    public class UIBehaviour : MonoBehaviour { }

    public interface IEventSystemHandler { }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }

    public class BaseEventData {
        /// <summary>
        /// The event system passed in is ignored here; Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData {
        public Vector2 position;

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public struct RaycastResult {
        public GameObject gameObject;
    }

    public static class ExecuteEvents {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<ISelectHandler> selectHandler { get { return (h, d) => h.OnSelect(d); } }
        public static EventFunction<IDeselectHandler> deselectHandler { get { return (h, d) => h.OnDeselect(d); } }
        public static EventFunction<ISubmitHandler> submitHandler { get { return (h, d) => h.OnSubmit(d); } }
        public static EventFunction<ICancelHandler> cancelHandler { get { return (h, d) => h.OnCancel(d); } }

        // Calls the handler on each active and enabled component of the target that has it.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler {
            if (target == null || !target.activeInHierarchy) return false;
            var handlers = target._components.OfType<T>().Where(h => !(h is Behaviour b) || b.enabled).ToArray();
            foreach (var handler in handlers) functor(handler, eventData);
            return handlers.Length > 0;
        }
    }

    public class EventSystem : UIBehaviour {
        public static EventSystem current { get; set; }

        void OnEnable() { current = this; }

        // The first enabled input module beside it takes the frame's input.
        void Update() {
            gameObject._components.OfType<BaseInputModule>().FirstOrDefault(m => m.enabled)?.Process();
        }

        // The active UI graphics under the pointer, the last drawn first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) {
            raycastResults.Clear();
            foreach (var go in Engine.objects.AsEnumerable().Reverse())
                if (go.activeInHierarchy && go.transform is RectTransform rect && rect.Contains(eventData.position)
                    && go._components.OfType<UI.Graphic>().Any(g => g.enabled))
                    raycastResults.Add(new RaycastResult { gameObject = go });
        }
    }

    public abstract class BaseInputModule : UIBehaviour {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        public abstract void Process();
    }

    // The scripts only set its input names; navigating the scene's selectables with them comes
    // with the job that needs it.
    public class StandaloneInputModule : BaseInputModule {
        public string horizontalAxis = "Horizontal";
        public string verticalAxis = "Vertical";
        public string submitButton = "Submit";
        public string cancelButton = "Cancel";

        /// <summary>
        /// The body is empty, so this module handles no navigation, submit, cancel or pointer
        /// input, unlike Unity's StandaloneInputModule, which processes them each frame.
        /// </summary>
        public override void Process() { }
    }
}
