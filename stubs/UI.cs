// Stand-in of the Unity engine's UI Image and Tilemap, and of the TextMeshPro package (TMPro). Nothing is
// drawn: these hold what the scripts set.
namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        float fill = 1f;

        public Color color { get; set; } = Color.white;
        public Sprite sprite { get; set; }

        /// <summary>How much of the image shows, kept between 0 and 1.</summary>
        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }

        public RectTransform rectTransform => (RectTransform)transform;

        internal override void OnAttached() => gameObject.UseRectTransform();
    }
}

namespace UnityEngine.Tilemaps
{
    public class Tilemap : Component
    {
        public Color color { get; set; } = Color.white;
    }
}

// Nothing here may be named like a UnityEngine type that TMPro.Examples uses (GameObject, Vector3, TextMesh,
// Renderer, Font, TextAnchor, Color32, MonoBehaviour): it would shadow it there.
namespace TMPro
{
    using UnityEngine;

    public enum TextAlignmentOptions { Center }

    public class TMP_SpriteAsset : Object { }

    /// <summary>Text on a UI canvas.</summary>
    public class TextMeshProUGUI : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
        public float fontSize { get; set; } = 36f;
        public float characterSpacing { get; set; }
        public TMP_SpriteAsset spriteAsset { get; set; }

        /// <summary>The alpha of color.</summary>
        public float alpha
        {
            get => color.a;
            set { var c = color; c.a = value; color = c; }
        }

        internal override void OnAttached() => gameObject.UseRectTransform();
    }

    /// <summary>Text in the world.</summary>
    public class TextMeshPro : Component
    {
        public TextAlignmentOptions alignment { get; set; }
        public float fontSize { get; set; } = 36f;
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }
}
