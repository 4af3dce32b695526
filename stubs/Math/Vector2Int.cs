// Stand-in of the Unity engine's UnityEngine.Vector2Int (a 2D vector of ints).
namespace UnityEngine
{
    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
    }
}
