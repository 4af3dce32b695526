// Stand-in of the Unity engine (see README.md, "The stand-ins"): the attributes the scripts carry, and Application.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type type;
        public RequireComponent(Type requiredComponent) { type = requiredComponent; }
    }

    public static class Application
    {
        internal static bool quitRequested;
        public static int targetFrameRate { get; set; } = -1;
        public static void Quit() => quitRequested = true;
    }
}
// The scripts import these two namespaces but use nothing from them. A namespace with no type in it is not
// in the built assembly, so each holds one internal marker type.
namespace UnityEngine.TextCore.LowLevel { internal static class NamespaceMarker { } }
namespace UnityEngine.EventSystems { internal static class NamespaceMarker { } }
