// Stand-in for Unity 3's Camera (not the real engine): draws nothing; its viewport rect on the
// screen and a perspective projection from its transform (looking along +Z, left-handed).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float farClipPlane { get; set; } = 1000;
        internal float nearClipPlane { get; set; } = 0.3f;
        internal float fieldOfView { get; set; } = 60;
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);

        // The first enabled camera tagged MainCamera on an active object, else the first enabled one.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in Engine.objects.ToArray())
                {
                    Camera c = go.active ? go.GetComponent<Camera>() : null;
                    if (!c || !c.enabled) continue;
                    if (go.CompareTag("MainCamera")) return c;
                    if (first == null) first = c;
                }
                return first;
            }
        }

        public Rect pixelRect
        {
            get
            {
                Rect r = rect;
                return new Rect(r.x * Screen.width, r.y * Screen.height, r.width * Screen.width, r.height * Screen.height);
            }
        }

        public float aspect
        {
            get
            {
                Rect r = pixelRect;
                return r.width / r.height;
            }
        }

        float TanHalfFov() { return (float)Math.Tan(0.5f * fieldOfView * Mathf.Deg2Rad); }

        public Ray ViewportPointToRay(Vector3 position)
        {
            float t = TanHalfFov();
            Vector3 local = new Vector3((2 * position.x - 1) * t * aspect, (2 * position.y - 1) * t, 1);
            Quaternion q = transform.rotation;
            return new Ray(transform.position + q * (nearClipPlane * local), (q * local).normalized);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Rect r = pixelRect;
            return ViewportPointToRay(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, 0));
        }

        // x and y from 0 to 1 across the view, z the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float t = TanHalfFov();
            return new Vector3(0.5f + 0.5f * local.x / (local.z * t * aspect), 0.5f + 0.5f * local.y / (local.z * t), local.z);
        }
    }
}
