// Stands in for uGUI (UnityEngine.UI): Graphic, Text, Image, Button, Toggle, ToggleGroup, InputField.
using System;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	public class Graphic : MonoBehaviour {
		public Color color { get; set; } = Color.white;
		public RectTransform rectTransform => (RectTransform)transform;
	}

	public class Text : Graphic {
		public string text { get; set; } = "";
	}

	public class Image : Graphic {
		public Sprite sprite { get; set; }
		public float fillAmount { get; set; } = 1;
	}

	public class Selectable : MonoBehaviour { }

	// A click (IPointerClickHandler) on an enabled button invokes onClick.
	public class Button : Selectable, IPointerClickHandler {
		public class ButtonClickedEvent : UnityEvent { }
		[field: NonSerialized] public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled) onClick.Invoke(); }
	}

	// isOn fires onValueChanged when it changes; turning a toggle on turns the other toggles of its group off,
	// and a toggle of a group cannot be turned off by itself. A click flips isOn.
	public class Toggle : Selectable, IPointerClickHandler {
		public class ToggleEvent : UnityEvent<bool> { }
		[field: NonSerialized] public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public ToggleGroup group { get; set; }
		bool on;
		public bool isOn { get => on; set => Set(value, false); }
		void Set(bool value, bool byGroup) {
			if (on == value || !value && !byGroup && group && group.isActiveAndEnabled) return;
			on = value;
			onValueChanged.Invoke(on);
			if (on && group) foreach (var t in group.Toggles()) if (t != this) t.Set(false, true);
		}
		public void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled) isOn = !isOn; }
	}

	public class ToggleGroup : MonoBehaviour {
		internal Toggle[] Toggles() => World.FindAll(typeof(Toggle)).Cast<Toggle>().Where(t => t.group == this).ToArray();
	}

	public class InputField : Selectable {
		public string text { get; set; } = "";
	}
}
