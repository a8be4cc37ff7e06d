// Stand-in for the Unity engine's built-in components: one perspective camera model shared by
// ViewportToWorldPoint and ScreenPointToRay, raycasts against renderer boxes, and plain holders for
// the rigidbody, audio, animator and GUI texture state (nothing is drawn, played or simulated).
using System;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        public static Camera main
        {
            get { return Engine.Live().Where(go => go.tag == "MainCamera").Select(go => go.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled); }
        }

        public int pixelWidth
        {
            get { return Screen.width; }
        }

        public int pixelHeight
        {
            get { return Screen.height; }
        }

        /// <summary>The camera-space direction through a viewport point (0..1 across), at depth 1.</summary>
        Vector3 Direction(float viewportX, float viewportY)
        {
            float h = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
            return transform.rotation * new Vector3((viewportX - 0.5f) * 2f * h * pixelWidth / pixelHeight, (viewportY - 0.5f) * 2f * h, 1f);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            return transform.position + Direction(position.x, position.y) * position.z;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(transform.position, Direction(position.x / pixelWidth, position.y / pixelHeight));
        }
    }

    public static class Physics
    {
        /// <summary>The nearest active renderer whose box the ray enters within maxDistance.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { distance = float.PositiveInfinity };
            // Only Renderer boxes of active objects are hit here, unlike Unity, which casts
            // against colliders.
            foreach (Renderer r in Engine.Live().Select(go => go.GetComponent<Renderer>()).Where(r => r != null))
            {
                float distance;
                if (r.bounds.IntersectRay(ray, out distance) && distance <= maxDistance && distance < hitInfo.distance)
                {
                    hitInfo = new RaycastHit { transform = r.transform, distance = distance };
                }
            }
            return hitInfo.transform != null;
        }
    }

    public class Renderer : Component
    {
        public Bounds bounds
        {
            // A box at the object's position sized by its lossy scale, unlike Unity, which bounds
            // the rendered mesh in world space.
            get { return new Bounds(transform.position, transform.lossyScale); }
        }
    }

    public enum RigidbodyConstraints
    {
        None,
        FreezeAll
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public RigidbodyConstraints constraints;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool loop;
        public float volume = 1f;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying never returns to false here, unlike Unity, where it ends when the clip
            // finishes or is stopped.
            isPlaying = true;
        }
    }

    public class Animator : Behaviour
    {
        public string state { get; private set; }

        public void Play(string stateName)
        {
            state = stateName;
        }
    }

    public class GUITexture : Behaviour
    {
        public Rect pixelInset;
    }
}
