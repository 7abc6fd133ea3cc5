// Stand-in for Unity's UnityEngine.Transform: position, rotation, scale and the parent/child hierarchy.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();

		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Vector3 position
		{
			get { return parentT == null ? localPosition : parentT.TransformPoint(localPosition); }
			set { localPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentT == null ? localRotation : parentT.rotation * localRotation; }
			set { localRotation = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value; }
		}
		internal Vector3 lossyScale
		{
			get { return parentT == null ? localScale : Scale(parentT.lossyScale, localScale, false); }
		}
		public Vector3 localEulerAngles { get { return localRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Scale(lossyScale, p, false); }
		public Vector3 InverseTransformPoint(Vector3 p) { return Scale(lossyScale, Quaternion.Inverse(rotation) * (p - position), true); }
		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentT) return;
			Vector3 pos = position; Quaternion rot = rotation;
			bool was = gameObject.activeInHierarchy;
			parentT?.children.Remove(this);
			parentT = p;
			p?.children.Add(this);
			// Only the world position and rotation are restored here and localScale is left as it
			// was, whereas Unity with worldPositionStays also adjusts localScale so the world
			// scale stays the same.
			if (worldPositionStays) { position = pos; rotation = rot; }
			Engine.ActiveChanged(gameObject, was);
		}
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

		// Finds a child by name or path ("a/b"); one the scene would have held is made as a placeholder.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
				t = t.children.FirstOrDefault(c => c.name == part) ?? Placeholders.Child(t, part);
			return t;
		}

		static Vector3 Scale(Vector3 s, Vector3 v, bool divide)
		{
			return divide ? new Vector3(s.x == 0 ? 0 : v.x / s.x, s.y == 0 ? 0 : v.y / s.y, s.z == 0 ? 0 : v.z / s.z) : Vector3.Scale(s, v);
		}
	}
}
