// Stand-in for the engine's Camera (UnityEngine): a plain perspective projection from the camera's
// transform (position and rotation) onto the Screen.width x Screen.height pixel rectangle
// (origin bottom-left; the z of a screen point is the distance along the camera's forward axis).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		// vertical field of view in degrees
		const float fieldOfView = 60f;
		const float nearClipPlane = 0.3f;

		float Aspect()
		{
			int h = Screen.height;
			return h > 0 ? (float)Screen.width / h : 1f;
		}

		float TanHalfFov()
		{
			return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float tan = TanHalfFov();
			float nx = local.x / (local.z * tan * Aspect());
			float ny = local.y / (local.z * tan);
			return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, local.z);
		}

		// The ray starts on the near plane and goes through the given pixel (z is ignored).
		public Ray ScreenPointToRay(Vector3 position)
		{
			Transform t = transform;
			float w = Screen.width;
			float h = Screen.height;
			float nx = w > 0f ? position.x / w * 2f - 1f : 0f;
			float ny = h > 0f ? position.y / h * 2f - 1f : 0f;
			float tan = TanHalfFov();
			Vector3 local = new Vector3(nx * tan * Aspect(), ny * tan, 1f);
			Quaternion rot = t.rotation;
			Vector3 origin = t.position + rot * (local * nearClipPlane);
			return new Ray(origin, rot * local);
		}
	}
}
