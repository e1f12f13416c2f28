// Stand-in for the Unity engine: the UI components the game reads and sets; nothing is drawn.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Graphic : UIBehaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text = string.Empty;
		public Font font;
		public int fontSize = 14;
		public TextAnchor alignment;
	}

	public class Image : Graphic {
		float fill = 1f;
		public bool fillCenter = true;

		// Kept within 0 to 1.
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
	}

	public class RawImage : Graphic {
		public Texture texture;
	}

	public struct ColorBlock {
		public Color normalColor, highlightedColor, pressedColor, disabledColor;
		public float colorMultiplier;
	}

	public class Selectable : UIBehaviour {
		public ColorBlock colors;
	}

	public class Button : Selectable, IPointerClickHandler {
		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		/// <summary>
		/// Fires for every click, while Unity's Button ignores buttons other than the left one and
		/// does nothing when it is inactive or not interactable.
		/// </summary>
		public void OnPointerClick(PointerEventData eventData) { onClick.Invoke(); }

		public class ButtonClickedEvent {
			Action calls;

			public void AddListener(Action call) { calls += call; }

			public void Invoke() {
				if (calls != null) {
					calls();
				}
			}
		}
	}

	public class Slider : Selectable {
		float current;

		public float value { get { return current; } set { current = Mathf.Clamp01(value); } }
	}

	public class Toggle : Selectable {
		public bool isOn = true;
	}
}
