// Stand-in for Unity's Transform: the parent/children hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Position, rotation and scale of an object, and its place in the hierarchy.</summary>
	public partial class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal readonly List<Transform> _children = new List<Transform>();

		public Vector3 localPosition = Vector3.zero;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		internal List<Transform> Children() { return new List<Transform>(_children); }
		internal string Path() { return _parent == null ? name : _parent.Path() + "/" + name; }

		public Transform parent
		{
			get { return _parent; }
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				Vector3 scale = lossyScale;
				if (_parent != null) _parent._children.Remove(this);
				_parent = value;
				if (value != null) value._children.Add(this);
				position = pos;
				rotation = rot;
				Vector3 parentScale = value == null ? Vector3.one : value.lossyScale;
				localScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
			}
		}
		private static float Div(float a_, float b_) { return b_ == 0f ? a_ : a_ / b_; }

		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public Transform GetChild(int index_) { return _children[index_]; }
		/// <summary>
		/// Enumeration walks a copy of the children, so reparenting a child inside a foreach still
		/// visits every child that was there at the start. In Unity the enumerator reads the live
		/// child list by index, so children can be skipped.
		/// </summary>
		public IEnumerator GetEnumerator() { return Children().GetEnumerator(); }
		public Transform Find(string name_)
		{
			Transform current = this;
			foreach (string part in name_.Split('/'))
			{
				Transform next = null;
				foreach (Transform child in current._children)
				{
					if (child.name == part) { next = child; break; }
				}
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		public Vector3 up { get { return rotation * Vector3.up; } }
		/// <summary>
		/// The matrix is built from the world position, rotation and lossyScale. Under a rotated
		/// parent with non-uniform scale it can differ from Unity's, which multiplies the parents'
		/// matrices.
		/// </summary>
		public Matrix4x4 localToWorldMatrix { get { return Matrix4x4.TRS(position, rotation, lossyScale); } }

		public Vector3 TransformPoint(Vector3 point_)
		{
			Vector3 p = localPosition + localRotation * Vector3.Scale(localScale, point_);
			return _parent == null ? p : _parent.TransformPoint(p);
		}
		public Vector3 InverseTransformPoint(Vector3 point_)
		{
			Vector3 p = (_parent == null ? point_ : _parent.InverseTransformPoint(point_)) - localPosition;
			p = Quaternion.Inverse(localRotation) * p;
			return new Vector3(Div(p.x, localScale.x), Div(p.y, localScale.y), Div(p.z, localScale.z));
		}
		public Vector3 TransformDirection(Vector3 direction_) { return rotation * direction_; }

		public void Translate(Vector3 translation_, Space relativeTo_)
		{
			position += relativeTo_ == Space.Self ? TransformDirection(translation_) : translation_;
		}

		public void Rotate(Vector3 eulerAngles_, Space relativeTo_) { Rotate(Quaternion.Euler(eulerAngles_), relativeTo_); }
		public void Rotate(Vector3 axis_, float angle_) { Rotate(Quaternion.AngleAxis(angle_, axis_), Space.Self); }
		private void Rotate(Quaternion q_, Space relativeTo_)
		{
			if (relativeTo_ == Space.Self) localRotation = localRotation * q_;
			else rotation = q_ * rotation;
		}

		public void LookAt(Vector3 worldPosition_) { LookAt(worldPosition_, Vector3.up); }
		public void LookAt(Vector3 worldPosition_, Vector3 worldUp_)
		{
			Vector3 dir = worldPosition_ - position;
			if (dir.sqrMagnitude > 0f) rotation = Quaternion.LookRotation(dir, worldUp_);
		}
	}
}
