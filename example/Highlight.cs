using UnityEngine;
using UnityEngine.EventSystems;

namespace Example {

    // A menu entry's highlight: on while the menu has it selected, as a player sees it.
    public class Highlight : MonoBehaviour, ISelectHandler, IDeselectHandler {
        public bool selected;

        public void OnSelect(BaseEventData eventData) { selected = true; }
        public void OnDeselect(BaseEventData eventData) { selected = false; }
    }
}
