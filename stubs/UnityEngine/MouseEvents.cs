// Stand-in for Unity's mouse messages: OnMouseDown, OnMouseUp, OnMouseOver sent to the object whose collider is under the
// pointer. As on a touch device, the pointer is over something only while a finger (the mouse button) is down.
using System.Linq;

namespace UnityEngine
{
	static class MouseEvents
	{
		static GameObject pressed;

		internal static void Send()
		{
			GameObject over = Under(Input.mousePosition);
			if (over != null && Input.GetMouseButton(0)) over.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
			if (Input.GetMouseButtonDown(0) && over != null) { pressed = over; over.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver); }
			if (Input.GetMouseButtonUp(0) && pressed != null) { pressed.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver); pressed = null; }
		}

		// The nearest object (lowest z) with a 2D or 3D collider under the screen point, seen by the main camera.
		static GameObject Under(Vector3 screen)
		{
			Camera cam = Camera.main;
			if (cam == null) return null;
			Vector3 w = cam.ScreenToWorldPoint(screen);
			GameObject hit2D = Physics2D.At(w).FirstOrDefault()?.gameObject;
			Collider hit3D = Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<Collider>())
				.Where(c => c.enabled && c.Contains(c.transform.InverseTransformPoint(new Vector3(w.x, w.y, c.transform.position.z))))
				.OrderBy(c => c.transform.position.z).FirstOrDefault();
			if (hit3D == null) return hit2D;
			return hit2D == null || hit3D.transform.position.z < hit2D.transform.position.z ? hit3D.gameObject : hit2D;
		}

		internal static void Reset() { pressed = null; }
	}
}
