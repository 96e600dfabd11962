// Stand-in for Unity's Matrix4x4: transform matrices (shader parameters, local-to-world).
namespace UnityEngine
{
	/// <summary>A 4x4 matrix with fields mRowColumn, as in Unity.</summary>
	public struct Matrix4x4
	{
		public float m00, m01, m02, m03;
		public float m10, m11, m12, m13;
		public float m20, m21, m22, m23;
		public float m30, m31, m32, m33;

		/// <summary>Translation, rotation and scale: the point is scaled, then rotated, then moved.</summary>
		public static Matrix4x4 TRS(Vector3 pos_, Quaternion q_, Vector3 s_)
		{
			Vector3 r = q_ * Vector3.right * s_.x;
			Vector3 u = q_ * Vector3.up * s_.y;
			Vector3 f = q_ * Vector3.forward * s_.z;
			Matrix4x4 m = new Matrix4x4();
			m.m00 = r.x; m.m01 = u.x; m.m02 = f.x; m.m03 = pos_.x;
			m.m10 = r.y; m.m11 = u.y; m.m12 = f.y; m.m13 = pos_.y;
			m.m20 = r.z; m.m21 = u.z; m.m22 = f.z; m.m23 = pos_.z;
			m.m33 = 1f;
			return m;
		}
	}
}
