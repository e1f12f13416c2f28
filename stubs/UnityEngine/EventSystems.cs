// Stand-in for the Unity engine: the event system that tells the scripts what the pointer is over,
// selects what it clicks and calls the pointer handlers.
using UnityEngine.UI;

namespace UnityEngine.EventSystems {
	public interface IEventSystemHandler { }

	public interface IPointerEnterHandler : IEventSystemHandler {
		void OnPointerEnter(PointerEventData eventData);
	}

	public interface IPointerExitHandler : IEventSystemHandler {
		void OnPointerExit(PointerEventData eventData);
	}

	public interface IPointerClickHandler : IEventSystemHandler {
		void OnPointerClick(PointerEventData eventData);
	}

	public class PointerEventData {
		public PointerEventData(EventSystem eventSystem) { }
	}

	public class UIBehaviour : MonoBehaviour { }

	public class EventSystem : UIBehaviour {
		GameObject entered;

		public static EventSystem current { get; private set; }

		// Set by the host: the UI object under the pointer, or null where the pointer is over the world.
		public GameObject pointerOver;

		public GameObject currentSelectedGameObject { get; private set; }

		public bool IsPointerOverGameObject() { return Over() != null; }

		GameObject Over() { return pointerOver != null && pointerOver.activeInHierarchy ? pointerOver : null; }

		void OnEnable() { current = this; }

		// A release of the left button selects what it is over (a Selectable) and clicks it.
		void Update() {
			GameObject over = Over();
			PointerEventData data = new PointerEventData(this);
			if (over != entered) {
				if (entered != null) {
					foreach (IPointerExitHandler h in entered.GetComponents<IPointerExitHandler>()) {
						h.OnPointerExit(data);
					}
				}
				entered = over;
				if (over != null) {
					foreach (IPointerEnterHandler h in over.GetComponents<IPointerEnterHandler>()) {
						h.OnPointerEnter(data);
					}
				}
			}
			if (Input.GetMouseButtonUp(0)) {
				currentSelectedGameObject = over != null && over.GetComponent<Selectable>() != null ? over : null;
				if (over != null) {
					foreach (IPointerClickHandler h in over.GetComponents<IPointerClickHandler>()) {
						h.OnPointerClick(data);
					}
				}
			}
		}
	}
}
