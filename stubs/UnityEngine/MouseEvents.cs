// Stand-in for Unity's mouse messages: OnMouseDown, OnMouseUp, OnMouseOver sent, as Unity does, to the nearest object with a 3D
// collider and to the nearest with a 2D collider under the pointer. As on a touch device, the pointer is over something only
// while a finger (the mouse button) is down.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	static class MouseEvents
	{
		static List<GameObject> pressed = new List<GameObject>();

		internal static void Send()
		{
			List<GameObject> over = Under(Input.mousePosition);
			if (Input.GetMouseButton(0)) foreach (GameObject o in over) o.SendMessage("OnMouseOver", SendMessageOptions.DontRequireReceiver);
			if (Input.GetMouseButtonDown(0)) { pressed = over; foreach (GameObject o in over) o.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver); }
			if (Input.GetMouseButtonUp(0))
			{
				foreach (GameObject o in pressed.Where(o => !o.destroyed)) o.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
				pressed = new List<GameObject>();
			}
		}

		// The nearest objects (lowest z) in the tank (Physics2D.InTank) with a 3D and with a 2D collider under the screen point,
		// seen by the main camera.
		static List<GameObject> Under(Vector3 screen)
		{
			List<GameObject> hits = new List<GameObject>();
			Camera cam = Camera.main;
			if (cam == null) return hits;
			Vector3 w = cam.ScreenToWorldPoint(screen);
			Collider hit3D = Engine.LiveObjects().Where(g => g.activeInHierarchy && Physics2D.InTank(g)).SelectMany(g => g.components.OfType<Collider>())
				.Where(c => c.enabled && c.Contains(c.transform.InverseTransformPoint(new Vector3(w.x, w.y, c.transform.position.z))))
				.OrderBy(c => c.transform.position.z).FirstOrDefault();
			if (hit3D != null) hits.Add(hit3D.gameObject);
			GameObject hit2D = Physics2D.At(w).FirstOrDefault(c => Physics2D.InTank(c.gameObject))?.gameObject;
			if (hit2D != null && hit2D != hit3D?.gameObject) hits.Add(hit2D);
			return hits;
		}

		internal static void Reset() { pressed = new List<GameObject>(); }
	}
}
