// Stand-in of the Unity engine (see README.md, "The stand-ins"): renderers, lights, particles, text meshes,
// the camera and the screen, Canvas and CanvasGroup. Nothing is drawn: these hold what the scripts set.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }
        public bool flipX { get; set; }
        public int sortingOrder { get; set; }
    }

    public class TrailRenderer : Renderer { }

    /// <summary>The renderer a TextMesh draws with.</summary>
    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        /// <summary>Setting the count keeps the points that stay and adds new ones at the origin.</summary>
        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPositions(Vector3[] newPositions) => positions = (Vector3[])newPositions.Clone();

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class Light : Component
    {
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Sprite : Object
    {
        internal Sprite() { }
    }

    public class Material : Object
    {
        internal Material() { }
    }

    public class Font : Object
    {
        public Material material { get; } = new Material();
    }

    public enum TextAnchor { MiddleCenter }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public Font font { get; set; }
        public TextAnchor anchor { get; set; }
        public int fontSize { get; set; }
        public Color color { get; set; } = Color.white;
        public string text { get; set; } = "";
    }

    /// <summary>The screen the game runs on, in pixels.</summary>
    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>An orthographic camera, as the game's 2D cameras are.</summary>
    public class Camera : Component
    {
        /// <summary>The first camera on an active object tagged "MainCamera".</summary>
        public static Camera main =>
            World.Objects().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        /// <summary>Half the height of the view, in world units.</summary>
        public float orthographicSize { get; set; } = 5f;

        /// <summary>A pixel of the screen (z = distance in front of the camera) to the world.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = Screen.height / 2f;
            var offset = new Vector3((position.x - Screen.width / 2f) / halfHeight * orthographicSize,
                                     (position.y - halfHeight) / halfHeight * orthographicSize,
                                     position.z);
            return transform.position + transform.rotation * offset;
        }
    }

    public class Canvas : Behaviour { }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }
}
