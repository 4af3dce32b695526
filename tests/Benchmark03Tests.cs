/*
 * Checks both spawn types of Scene.Benchmark03 after one frame. Type 0 must give twelve
 * TextMeshPro labels and no TextMesh, and type 1 the reverse. Every label must read "@" at size
 * 96, in yellow, centred, at the origin, and TextMesh labels must also use the given font and that
 * font's material.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

public class Benchmark03Tests
{
    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void Benchmark03SpawnsItsLabelsAsTextMeshProOrAsTextMeshWithTheFont(int spawnType)
    {
        Host.Reset();
        var font = new Font();
        Scene.Benchmark03(spawnType, font);
        Host.Step();
        // Yellow as RGBA (1, 1, 0, 1); each label's colour is compared with it exactly.
        var yellow = new Color(1, 1, 0, 1);
        var pro = Object.FindObjectsOfType<TextMeshPro>();
        var meshes = Object.FindObjectsOfType<TextMesh>();
        Assert.Equal(spawnType == 0 ? 12 : 0, pro.Length);
        Assert.Equal(spawnType == 0 ? 0 : 12, meshes.Length);
        Assert.All(pro, label => Assert.True(label.text == "@" && label.fontSize == 96 && label.color == yellow
            && label.alignment == TextAlignmentOptions.Center && label.transform.position == Vector3.zero));
        Assert.All(meshes, label => Assert.True(label.text == "@" && label.fontSize == 96 && label.color == yellow
            && label.font == font && label.GetComponent<Renderer>().sharedMaterial == font.material
            && label.anchor == TextAnchor.MiddleCenter && label.transform.position == Vector3.zero));
    }
}
