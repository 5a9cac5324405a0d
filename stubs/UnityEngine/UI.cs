// A stand-in for Unity's UI: its parts hold what they would show and draw nothing.
using System;

namespace UnityEngine.UI {

	public class Image : Behaviour {
		public Color color = Color.white;
	}

	public class Text : Behaviour {
		public string text;
	}

	public class Button : Behaviour {
		/// <summary>
		/// Unlike Unity's UnityEvent, this is one Action, which assignment replaces.
		/// </summary>
		public Action onClick;

		// A click reaches onClick only while the button is showing and enabled.
		public void Click () {
			if (enabled && gameObject.activeInHierarchy)
				onClick?.Invoke();
		}
	}
}
