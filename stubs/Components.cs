// Plain stand-in for the Unity engine: the built-in components, textures and physics queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity = 1f;
        public float range = 10f;
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class Animation : Behaviour
    {
        /// <summary>The stand-in's record of the clips played, in order.</summary>
        public List<string> played = new List<string>();

        public bool Play(string animation)
        {
            played.Add(animation);
            return true;
        }

        internal override Component Clone()
        {
            Animation copy = (Animation)base.Clone();
            copy.played = new List<string>(played);
            return copy;
        }
    }

    /// <summary>A box of the given size, scaled with the object and centred on it; rotation is left out.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 size = Vector3.one;

        /// <summary>The distance along the ray to the box, or null when the ray misses it or starts inside.</summary>
        internal float? Hit(Ray ray)
        {
            Vector3 half = Vector3.Scale(size, transform.lossyScale) / 2;
            float[] c = { transform.position.x, transform.position.y, transform.position.z };
            float[] h = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float near = 0f, far = float.MaxValue;
            bool inside = true;
            for (int axis = 0; axis < 3; axis++)
            {
                float min = c[axis] - h[axis], max = c[axis] + h[axis];
                inside &= o[axis] >= min && o[axis] <= max;
                if (Math.Abs(d[axis]) < 1e-6f)
                {
                    if (o[axis] < min || o[axis] > max)
                    { return null; }
                    continue;
                }
                float t1 = (min - o[axis]) / d[axis], t2 = (max - o[axis]) / d[axis];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return inside || near > far ? null : near;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
    }

    public static class Physics
    {
        /// <summary>The nearest enabled collider of the scene along the ray, leaving out those that hold its start.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => c.enabled))
            {
                float? d = c.Hit(ray);
                if (d <= maxDistance && d < hitInfo.distance)
                { hitInfo = new RaycastHit { collider = c, distance = d.Value }; }
            }
            return hitInfo.collider != null;
        }
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class MeshRenderer : Component
    {
        Material own;

        public Material material
        {
            get => own ??= new Material();
            set => own = value;
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public enum FilterMode { Point }

    public class Texture2D : Texture
    {
        readonly Color[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public FilterMode filterMode { get; set; }

        public void SetPixel(int x, int y, Color color)
        {
            pixels[y * width + x] = color;
        }

        public Color GetPixel(int x, int y)
        {
            return pixels[y * width + x];
        }

        /// <summary>Unity uploads the pixels to the graphics card here; the stand-in has none.</summary>
        public void Apply() { }
    }
}
