// Stand-in of the Unity engine (see README.md, "The stand-ins"): Debug writes to the console; Gizmos and the
// asset-store helper DebugExtension draw nothing, since no renderer is rebuilt.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0f) { }
    }

    public static class Gizmos
    {
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}

/// <summary>Stand-in of the asset-store helper: draws a circle as line segments through Debug.DrawLine.</summary>
public static class DebugExtension
{
    public static void DebugCircle(UnityEngine.Vector3 position, UnityEngine.Vector3 up, UnityEngine.Color color, float radius, float duration, bool depthTest)
    {
        var axis = UnityEngine.Vector3.Cross(up.normalized, UnityEngine.Vector3.right);
        if (axis.sqrMagnitude < 1e-6f) axis = UnityEngine.Vector3.Cross(up.normalized, UnityEngine.Vector3.up);
        axis = axis.normalized * radius;
        for (int i = 0; i < 36; i++)
        {
            var a = UnityEngine.Quaternion.AngleAxis(i * 10f, up) * axis;
            var b = UnityEngine.Quaternion.AngleAxis((i + 1) * 10f, up) * axis;
            UnityEngine.Debug.DrawLine(position + a, position + b, color, duration);
        }
    }
}
