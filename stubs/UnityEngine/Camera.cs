// Stand-in for the Unity engine's Camera: Camera.main (the enabled camera tagged MainCamera), perspective or
// orthographic, on a 1280x720 screen; ScreenPointToRay, and WorldToScreenPoint for a host that taps the world.
using System;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float ScreenWidth = 1280f, ScreenHeight = 720f;

        public static Camera main => Engine.components.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));

        [SerializeField] float m_FieldOfView = 60f;
        [SerializeField] bool m_Orthographic;
        [SerializeField] float m_OrthographicSize = 5f;
        [SerializeField] float m_Aspect = ScreenWidth / ScreenHeight;

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float aspect { get => m_Aspect; set => m_Aspect = value; }

        // Half the view's height at distance 1 (perspective) or in world units (orthographic).
        float HalfHeight => m_Orthographic ? m_OrthographicSize : (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad / 2f);

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (position.x / ScreenWidth * 2f - 1f) * HalfHeight * m_Aspect, y = (position.y / ScreenHeight * 2f - 1f) * HalfHeight;
            var t = transform;
            return m_Orthographic ? new Ray(t.position + t.right * x + t.up * y, t.forward) : new Ray(t.position, t.forward + t.right * x + t.up * y);
        }

        // Screen pixels of a world point; z is its distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var t = transform;
            var v = position - t.position;
            float depth = Vector3.Dot(v, t.forward), scale = m_Orthographic ? 1f : depth;
            float x = Vector3.Dot(v, t.right) / (scale * HalfHeight * m_Aspect), y = Vector3.Dot(v, t.up) / (scale * HalfHeight);
            return new Vector3((x + 1f) / 2f * ScreenWidth, (y + 1f) / 2f * ScreenHeight, depth);
        }
    }
}
