// Stands in for Unity's rendering and asset types: Camera, SpriteRenderer, Sprite, Texture/Texture2D,
// AudioClip, RectTransformUtility. No art: assets are blank placeholders.
using System.Linq;

namespace UnityEngine {
	public class Sprite : Object {
		internal Sprite() { }
		public Rect rect { get; internal set; }
	}
	public class Texture : Object { }
	public class Texture2D : Texture { }
	public class AudioClip : Object { }

	public class SpriteRenderer : Component {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	// The screen is a fixed 1280x720. An orthographic camera maps a screen point s to the world point
	// camera.position + (s.x - 640, s.y - 360) * orthographicSize, z = camera z + s.z; WorldToScreenPoint is the inverse.
	// Camera.main is the first active, enabled camera on an object tagged "MainCamera".
	public class Camera : Behaviour {
		public float orthographicSize { get; set; } = 1;
		public static Camera main => (Camera)World.FindAll(typeof(Camera)).FirstOrDefault(c => ((Camera)c).enabled && c.gameObject.tag == "MainCamera");
		public Vector3 ScreenToWorldPoint(Vector3 s) {
			var p = transform.position;
			return new Vector3(p.x + (s.x - 640) * orthographicSize, p.y + (s.y - 360) * orthographicSize, p.z + s.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 w) {
			var p = transform.position;
			return new Vector3(640 + (w.x - p.x) / orthographicSize, 360 + (w.y - p.y) / orthographicSize, w.z - p.z);
		}
	}

	// The world point under a screen point at the depth of the rectangle: through the camera's map, or, with no
	// camera (an overlay canvas), the screen point itself.
	public static class RectTransformUtility {
		public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint) {
			float z = rect.position.z;
			worldPoint = cam == null ? new Vector3(screenPoint.x, screenPoint.y, z) : cam.ScreenToWorldPoint(screenPoint);
			worldPoint.z = z;
			return true;
		}
	}
}
