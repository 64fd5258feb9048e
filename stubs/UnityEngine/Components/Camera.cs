// Stand-in of the Unity engine (UnityEngine.Camera): renders nothing; projects points with a plain perspective or orthographic projection.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Camera space: x right, y up, z forward from the camera's transform (scale ignored). The viewport is 0..1 over the
    /// camera's rect; the screen is Screen.width x Screen.height pixels.
    /// </summary>
    public sealed class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public bool orthographic;
        public float orthographicSize = 5f;
        public int cullingMask = -1;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The first enabled camera of an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Object o in FindObjectsOfType(typeof(Camera)))
                {
                    Camera c = (Camera)o;
                    if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public bool isOrthoGraphic
        {
            get { return orthographic; }
            set { orthographic = value; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 p = Quaternion.Inverse(t.rotation) * (position - t.position);
            Vector2 half = HalfView(p.z);
            return new Vector3(0.5f + 0.5f * p.x / half.x, 0.5f + 0.5f * p.y / half.y, p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3((rect.x + v.x * rect.width) * Screen.width, (rect.y + v.y * rect.height) * Screen.height, v.z);
        }

        /// <summary>position.z is the distance in front of the camera.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float vx = (position.x / Screen.width - rect.x) / rect.width;
            float vy = (position.y / Screen.height - rect.y) / rect.height;
            return ViewportToWorld(vx, vy, position.z);
        }

        /// <summary>From the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            Vector3 origin = ViewportToWorld(position.x, position.y, nearClipPlane);
            Vector3 direction = orthographic ? transform.forward : origin - transform.position;
            return new Ray(origin, direction);
        }

        Vector3 ViewportToWorld(float vx, float vy, float z)
        {
            Vector2 half = HalfView(z);
            Transform t = transform;
            return t.position + t.rotation * new Vector3((vx - 0.5f) * 2f * half.x, (vy - 0.5f) * 2f * half.y, z);
        }

        /// <summary>Half the width and height of the view at distance z.</summary>
        Vector2 HalfView(float z)
        {
            float w = rect.width * Screen.width, h = rect.height * Screen.height;
            float aspect = h > 0f ? w / h : 1f;
            float halfHeight = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }
    }
}
