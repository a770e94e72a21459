// Stand-in for the Unity engine's layers and 2D physics: LayerMask with the layer names of the
// project's layer settings (ProjectSettings/TagManager.json beside the build), box colliders,
// and Physics2D.Raycast against the enabled colliders of active objects.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public struct LayerMask
    {
        private static string[] names;

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        private static string[] Names
        {
            get
            {
                if (names == null)
                {
                    string file = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.json");
                    using (JsonDocument settings = JsonDocument.Parse(File.ReadAllText(file)))
                    {
                        var layers = new List<string>();
                        foreach (JsonElement layer in settings.RootElement.GetProperty("layers").EnumerateArray())
                        {
                            layers.Add(layer.GetString());
                        }
                        names = layers.ToArray();
                    }
                }
                return names;
            }
        }

        /// <summary>The layer's index, or -1 for a name the settings don't hold.</summary>
        public static int NameToLayer(string layerName)
        {
            int index = Array.IndexOf(Names, layerName);
            return string.IsNullOrEmpty(layerName) ? -1 : index;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string layerName in layerNames)
            {
                int layer = NameToLayer(layerName);
                if (layer >= 0)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset;

        /// <summary>The world-space box this collider covers.</summary>
        internal virtual void Bounds(out Vector2 min, out Vector2 max)
        {
            // A collider that is not a box covers only its transform's point here, leaving out its
            // offset and shape.
            min = max = transform.position;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override void Bounds(out Vector2 min, out Vector2 max)
        {
            // The box stays lined up with the axes and leaves out the transform's rotation, unlike
            // Unity's, which turns with the object.
            Vector3 scale = transform.lossyScale;
            Vector3 center = transform.position + new Vector3(offset.x * scale.x, offset.y * scale.y, 0f);
            float halfX = Math.Abs(size.x * scale.x) / 2f, halfY = Math.Abs(size.y * scale.y) / 2f;
            min = new Vector2(center.x - halfX, center.y - halfY);
            max = new Vector2(center.x + halfX, center.y + halfY);
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        /// <summary>How far along the cast the hit lies, from 0 at the origin to 1 at its end.</summary>
        public float fraction;
    }

    public static class Physics2D
    {
        /// <summary>
        /// The nearest enabled collider on a layer of the mask that the ray meets within distance.
        /// A ray that starts inside a collider hits it at fraction 0.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            float bestT = float.MaxValue;
            float length = direction.magnitude;
            if (length == 0f || distance <= 0f)
            {
                return best;
            }
            var dir = new Vector2(direction.x / length, direction.y / length);
            foreach (GameObject go in Engine.AllLiveObjects())
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0)
                {
                    continue;
                }
                foreach (Collider2D collider in go.GetComponents<Collider2D>())
                {
                    if (!collider.enabled)
                    {
                        continue;
                    }
                    collider.Bounds(out Vector2 min, out Vector2 max);
                    if (Intersect(origin, dir, min, max, out float t) && t <= distance && t < bestT)
                    {
                        bestT = t;
                        best = new RaycastHit2D { collider = collider, fraction = t / distance };
                    }
                }
            }
            return best;
        }

        private static bool Intersect(Vector2 origin, Vector2 dir, Vector2 min, Vector2 max, out float t)
        {
            float tMin = 0f, tMax = float.MaxValue;
            t = 0f;
            float[] o = { origin.x, origin.y }, d = { dir.x, dir.y }, lo = { min.x, min.y }, hi = { max.x, max.y };
            for (int axis = 0; axis < 2; axis++)
            {
                if (Math.Abs(d[axis]) < 1e-9f)
                {
                    if (o[axis] < lo[axis] || o[axis] > hi[axis])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[axis] - o[axis]) / d[axis], t2 = (hi[axis] - o[axis]) / d[axis];
                tMin = Math.Max(tMin, Math.Min(t1, t2));
                tMax = Math.Min(tMax, Math.Max(t1, t2));
                if (tMin > tMax)
                {
                    return false;
                }
            }
            t = tMin;
            return true;
        }
    }
}
