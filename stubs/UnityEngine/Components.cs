// Stand-in for Unity's built-in components and assets (UnityEngine): they hold their state and do no more,
// but colliders, which the plain 2D triggers and 3D raycasts of Engine use.
using System;

namespace UnityEngine
{
    public class Sprite : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        public string text = string.Empty;
    }

    public class Material : Object
    {
        internal System.Collections.Generic.Dictionary<string, Texture> m_Textures = new System.Collections.Generic.Dictionary<string, Texture>();

        public void SetTexture(string name, Texture texture) { m_Textures[name] = texture; }
    }

    public enum RenderTextureFormat { ARGB32 }
    public enum CameraClearFlags { Skybox, SolidColor, Depth, Nothing }

    public class RenderTexture : Texture
    {
        public int width, height, depth;
        internal bool m_Created;

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
        }

        /// <summary>
        /// Always returns true here, while Unity's Create returns false when the texture cannot be
        /// created.
        /// </summary>
        public bool Create() { return m_Created = true; }
        public void Release() { m_Created = false; }
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
        string m_Trigger;

        /// <summary>
        /// Only records the name. No state machine runs, so unlike Unity a trigger changes no
        /// animation state.
        /// </summary>
        public void SetTrigger(string name) { m_Trigger = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop, mute;
        public float volume = 1;
        bool m_Playing;

        // no sound output here: a looping clip plays until stopped, a single one ends at once
        public bool isPlaying { get { return m_Playing && loop; } }
        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
    }

    public class Canvas : Behaviour { }

    public class Camera : Behaviour
    {
        public CameraClearFlags clearFlags;
        public Color backgroundColor;
        public int cullingMask = -1;
        public bool orthographic;
        public float orthographicSize = 5, nearClipPlane = 0.3f, farClipPlane = 1000;
        public RenderTexture targetTexture;

        // screen = world (x, y); z is the depth from the camera
        public Ray ScreenPointToRay(Vector3 p) { return new Ray(new Vector3(p.x, p.y, transform.position.z), Vector3.forward); }
        public Vector3 WorldToScreenPoint(Vector3 p) { return new Vector3(p.x, p.y, p.z - transform.position.z); }
        public Vector3 ScreenToWorldPoint(Vector3 p) { return new Vector3(p.x, p.y, transform.position.z + p.z); }
    }

    public class Collider : Behaviour { }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        // the ray against the box turned by the object's world rotation (slab test)
        internal bool Intersect(Ray ray, out float distance)
        {
            Quaternion inv = Quaternion.Inverse(transform.rotation);
            // Only position and rotation are applied, not scale, unlike Unity, where a BoxCollider
            // grows with its transform's scale.
            Vector3 o = inv * (ray.origin - transform.position) - center;
            Vector3 d = inv * ray.direction;
            float near = float.MinValue, far = float.MaxValue;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { size.x / 2, size.y / 2, size.z / 2 };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-8f)
                {
                    if (Math.Abs(os[i]) > hs[i])
                    {
                        distance = 0;
                        return false;
                    }
                    continue;
                }
                float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = Math.Max(near, 0);
            return near <= far && far >= 0;
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal virtual Vector2 Size { get { return Vector2.zero; } }

        internal bool Overlaps(Collider2D other)
        {
            Vector3 a = transform.position + (Vector3)offset, b = other.transform.position + (Vector3)other.offset;
            return Math.Abs(a.x - b.x) < (Size.x + other.Size.x) / 2 && Math.Abs(a.y - b.y) < (Size.y + other.Size.y) / 2;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        internal override Vector2 Size { get { return size; } }
    }
}
