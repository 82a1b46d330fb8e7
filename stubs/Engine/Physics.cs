// Stand-in for the engine's Physics (UnityEngine): Raycast against the BoxColliders of active scene
// objects. A box is its collider's center/size in the collider's local space, carried into the world by
// its Transform chain (position, rotation, scale). Disabled colliders, layers outside the mask and boxes
// the ray starts inside are not hit; the nearest hit within maxDistance is returned.
using System;

namespace UnityEngine
{
	public class Physics
	{
		/// <summary>
		/// Unlike Unity's Raycast, neither overload here has defaults for maxDistance or layerMask,
		/// so every call must pass both.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude == 0f)
				return false;
			bool found = false;
			float best = maxDistance;
			BoxCollider[] boxes = Object.FindObjectsOfType<BoxCollider>();
			foreach (BoxCollider box in boxes) {
				if (box == null || !box.enabled)
					continue;
				int layer = box.gameObject.layer;
				if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0)
					continue;
				float dist;
				Vector3 normal;
				if (!HitBox(box, origin, dir, out dist, out normal))
					continue;
				if (dist <= best) {
					best = dist;
					found = true;
					hitInfo.point = origin + dir * dist;
					hitInfo.normal = normal;
					hitInfo.distance = dist;
					hitInfo.collider = box;
				}
			}
			return found;
		}

		static bool HitBox(BoxCollider box, Vector3 origin, Vector3 dir, out float dist, out Vector3 normal)
		{
			dist = 0f;
			normal = Vector3.zero;
			Affine world = WorldMatrix(box.transform);
			Affine inv;
			if (!world.Invert(out inv))
				return false;
			// In the box's local space; dir is not renormalized, so t stays a world distance.
			Vector3 lo = inv.Point(origin);
			Vector3 ld = inv.Vector(dir);
			Vector3 c = box.center;
			Vector3 s = box.size;
			float tEnter = float.NegativeInfinity;
			float tExit = float.PositiveInfinity;
			int enterAxis = -1;
			float enterSign = 0f;
			for (int i = 0; i < 3; i++) {
				float half = Math.Abs(s[i]) * 0.5f;
				float min = c[i] - half;
				float max = c[i] + half;
				if (Math.Abs(ld[i]) < 1E-12f) {
					if (lo[i] < min || lo[i] > max)
						return false;
					continue;
				}
				float t1 = (min - lo[i]) / ld[i];
				float t2 = (max - lo[i]) / ld[i];
				float near = Math.Min(t1, t2);
				float far = Math.Max(t1, t2);
				if (near > tEnter) {
					tEnter = near;
					enterAxis = i;
					enterSign = ld[i] > 0f ? -1f : 1f;
				}
				if (far < tExit)
					tExit = far;
				if (tEnter > tExit)
					return false;
			}
			if (enterAxis < 0 || tEnter < 0f || tExit < 0f)
				return false;
			Vector3 ln = Vector3.zero;
			ln[enterAxis] = enterSign;
			// normals go through the inverse transpose of the box's matrix
			normal = inv.TransposedVector(ln).normalized;
			dist = tEnter;
			return true;
		}

		static Affine WorldMatrix(Transform t)
		{
			Affine m = Affine.TRS(t.localPosition, t.localRotation, t.localScale);
			for (Transform p = t.parent; p != null; p = p.parent)
				m = Affine.TRS(p.localPosition, p.localRotation, p.localScale).Mul(m);
			return m;
		}

		// A 3x4 affine matrix (3x3 linear part and a translation).
		struct Affine
		{
			public float m00, m01, m02, m10, m11, m12, m20, m21, m22, tx, ty, tz;

			public static Affine TRS(Vector3 t, Quaternion r, Vector3 s)
			{
				Vector3 cx = r * new Vector3(s.x, 0f, 0f);
				Vector3 cy = r * new Vector3(0f, s.y, 0f);
				Vector3 cz = r * new Vector3(0f, 0f, s.z);
				Affine a = new Affine();
				a.m00 = cx.x; a.m10 = cx.y; a.m20 = cx.z;
				a.m01 = cy.x; a.m11 = cy.y; a.m21 = cy.z;
				a.m02 = cz.x; a.m12 = cz.y; a.m22 = cz.z;
				a.tx = t.x; a.ty = t.y; a.tz = t.z;
				return a;
			}

			public Affine Mul(Affine b)
			{
				Affine r = new Affine();
				r.m00 = m00 * b.m00 + m01 * b.m10 + m02 * b.m20;
				r.m01 = m00 * b.m01 + m01 * b.m11 + m02 * b.m21;
				r.m02 = m00 * b.m02 + m01 * b.m12 + m02 * b.m22;
				r.m10 = m10 * b.m00 + m11 * b.m10 + m12 * b.m20;
				r.m11 = m10 * b.m01 + m11 * b.m11 + m12 * b.m21;
				r.m12 = m10 * b.m02 + m11 * b.m12 + m12 * b.m22;
				r.m20 = m20 * b.m00 + m21 * b.m10 + m22 * b.m20;
				r.m21 = m20 * b.m01 + m21 * b.m11 + m22 * b.m21;
				r.m22 = m20 * b.m02 + m21 * b.m12 + m22 * b.m22;
				Vector3 t = Point(new Vector3(b.tx, b.ty, b.tz));
				r.tx = t.x; r.ty = t.y; r.tz = t.z;
				return r;
			}

			public Vector3 Vector(Vector3 v)
			{
				return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
			}

			public Vector3 TransposedVector(Vector3 v)
			{
				return new Vector3(m00 * v.x + m10 * v.y + m20 * v.z, m01 * v.x + m11 * v.y + m21 * v.z, m02 * v.x + m12 * v.y + m22 * v.z);
			}

			public Vector3 Point(Vector3 p)
			{
				Vector3 v = Vector(p);
				return new Vector3(v.x + tx, v.y + ty, v.z + tz);
			}

			public bool Invert(out Affine inv)
			{
				inv = new Affine();
				float c00 = m11 * m22 - m12 * m21;
				float c01 = m12 * m20 - m10 * m22;
				float c02 = m10 * m21 - m11 * m20;
				float det = m00 * c00 + m01 * c01 + m02 * c02;
				if (Math.Abs(det) < 1E-20f)
					return false;
				float d = 1f / det;
				inv.m00 = c00 * d;
				inv.m01 = (m02 * m21 - m01 * m22) * d;
				inv.m02 = (m01 * m12 - m02 * m11) * d;
				inv.m10 = c01 * d;
				inv.m11 = (m00 * m22 - m02 * m20) * d;
				inv.m12 = (m02 * m10 - m00 * m12) * d;
				inv.m20 = c02 * d;
				inv.m21 = (m01 * m20 - m00 * m21) * d;
				inv.m22 = (m00 * m11 - m01 * m10) * d;
				Vector3 t = inv.Vector(new Vector3(tx, ty, tz));
				inv.tx = -t.x; inv.ty = -t.y; inv.tz = -t.z;
				return true;
			}
		}
	}
}
