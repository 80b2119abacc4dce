// Stand-in for Unity's cameras, renderers, particle systems and 2D physics parts: state holders that
// draw nothing. Camera does the real projection maths (orthographic or perspective, looking along the
// object's forward axis) for WorldToScreenPoint/ScreenToWorldPoint; Camera.main is the first enabled
// Camera on an active object tagged MainCamera. GUITexture's HitTest checks its pixel inset, placed at
// the object's position read as a fraction of the screen.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera c = go.GetComponent<Camera>();
                    if (c != null && c.isActiveAndEnabled) return c;
                }
                return null;
            }
        }

        public float depth { get; set; }
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;

        /// <summary>
        /// The camera always fills the whole screen here, because its pixel size is the Screen size
        /// with no viewport rectangle. Unity's Camera.pixelWidth and pixelHeight give the size of
        /// the camera's viewport, which Camera.rect can make smaller.
        /// </summary>
        private static int pixelWidth { get { return Screen.width; } }
        private static int pixelHeight { get { return Screen.height; } }
        private static float aspect { get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; } }

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (orthographic)
                {
                    float h = orthographicSize, w = h * aspect;
                    return Matrix4x4.Ortho(-w, w, -h, h, nearClipPlane, farClipPlane);
                }
                float f = 1f / (float)Math.Tan(fieldOfView * Math.PI / 360.0);
                Matrix4x4 m = new Matrix4x4();
                m.m00 = f / aspect;
                m.m11 = f;
                m.m22 = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
                m.m23 = -2f * farClipPlane * nearClipPlane / (farClipPlane - nearClipPlane);
                m.m32 = -1f;
                return m;
            }
        }

        /// <summary>World to camera space, where the camera looks along -z as in OpenGL.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Quaternion inv = Quaternion.Inverse(transform.rotation);
                Vector3 x = inv * Vector3.right, y = inv * Vector3.up, z = inv * Vector3.forward, t = inv * -transform.position;
                Matrix4x4 m = Matrix4x4.identity;
                m.m00 = x.x; m.m01 = y.x; m.m02 = z.x; m.m03 = t.x;
                m.m10 = x.y; m.m11 = y.y; m.m12 = z.y; m.m13 = t.y;
                m.m20 = -x.z; m.m21 = -y.z; m.m22 = -z.z; m.m23 = -t.z;
                return m;
            }
        }

        /// <summary>Half the visible width and height at distance z in front of the camera.</summary>
        private Vector2 HalfExtents(float z)
        {
            float h = orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            return new Vector2(h * aspect, h);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            Vector2 half = HalfExtents(local.z);
            float nx = half.x != 0f ? local.x / half.x : 0f;
            float ny = half.y != 0f ? local.y / half.y : 0f;
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            float nx = position.x / pixelWidth * 2f - 1f;
            float ny = position.y / pixelHeight * 2f - 1f;
            Vector3 local = new Vector3(nx * half.x, ny * half.y, position.z);
            return transform.position + transform.rotation * local;
        }
    }

    public class Renderer : Component
    {
        private Material m_Shared;
        private Material m_Instance;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get { return m_Instance ?? m_Shared; }
            set
            {
                m_Shared = value;
                m_Instance = null;
            }
        }

        /// <summary>The renderer's own copy of its material, made on first use as in Unity.</summary>
        public Material material
        {
            get
            {
                if (m_Instance == null) m_Instance = m_Shared != null ? new Material(m_Shared) : new Material(Shader.Find("Standard"));
                return m_Instance;
            }
            set
            {
                m_Shared = value;
                m_Instance = value;
            }
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null) m_Mesh = new Mesh();
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        private bool m_Playing;

        public bool isPlaying { get { return m_Playing; } }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Systems(withChildren)) p.m_Playing = true;
        }

        public void Stop()
        {
            foreach (ParticleSystem p in Systems(true)) p.m_Playing = false;
        }

        /// <summary>
        /// The body is empty because this stub keeps no particles, so there is nothing to remove.
        /// Unity's Clear removes the system's live particles.
        /// </summary>
        public void Clear() { }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }
    }

    public class Collider2D : Behaviour { }

    public class Rigidbody2D : Component { }

    public sealed class GUITexture : Behaviour
    {
        public Rect pixelInset { get; set; }

        public bool HitTest(Vector3 screenPosition, Camera camera)
        {
            Vector3 p = transform.position;
            Rect inset = pixelInset;
            Rect r = new Rect(p.x * Screen.width + inset.x, p.y * Screen.height + inset.y, inset.width, inset.height);
            return r.Contains(screenPosition);
        }
    }
}
