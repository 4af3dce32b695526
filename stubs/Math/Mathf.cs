// Stand-in of the Unity engine's UnityEngine.Mathf (float maths helpers), with Unity's documented behaviour.
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Infinity = float.PositiveInfinity;
        public const float Deg2Rad = PI * 2F / 360F;
        public const float Rad2Deg = 1F / Deg2Rad;
        /// <summary>
        /// Always the smallest denormal float here, whereas Unity uses the smallest normal float on
        /// platforms that flush denormals to zero.
        /// </summary>
        public static readonly float Epsilon = float.Epsilon;

        public static float Abs(float f) => Math.Abs(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;

        public static float Clamp(float value, float min, float max)
        {
            if (value < min) value = min;
            else if (value > max) value = max;
            return value;
        }

        public static float Clamp01(float value)
        {
            if (value < 0F) return 0F;
            if (value > 1F) return 1F;
            return value;
        }

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float InverseLerp(float a, float b, float value) =>
            a != b ? Clamp01((value - a) / (b - a)) : 0F;

        public static float MoveTowards(float current, float target, float maxDelta)
        {
            if (Math.Abs(target - current) <= maxDelta) return target;
            return current + (target - current >= 0F ? 1F : -1F) * maxDelta;
        }

        // Rounds half to even, as Unity does (it calls Math.Round).
        public static int RoundToInt(float f) => (int)Math.Round(f);

        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(0.000001F * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8);

        // 2D Perlin gradient noise, in 0..1 (0.5 on every integer lattice point).
        public static float PerlinNoise(float x, float y)
        {
            // The noise comes from this stub's own fixed permutation, so its values differ from
            // Unity's at the same point; the result is also clamped to 0..1, whereas Unity
            // documents that its value may fall slightly outside that range.
            int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
            float xf = x - xi, yf = y - yi;
            int X = xi & 255, Y = yi & 255;
            float u = Fade(xf), v = Fade(yf);
            float n00 = Grad(perm[perm[X] + Y], xf, yf);
            float n10 = Grad(perm[perm[X + 1] + Y], xf - 1F, yf);
            float n01 = Grad(perm[perm[X] + Y + 1], xf, yf - 1F);
            float n11 = Grad(perm[perm[X + 1] + Y + 1], xf - 1F, yf - 1F);
            float nx0 = n00 + (n10 - n00) * u;
            float nx1 = n01 + (n11 - n01) * u;
            float n = nx0 + (nx1 - nx0) * v;
            // With unit gradients |n| <= sqrt(1/2).
            return Clamp01(0.5F + n * 0.70710678F);
        }

        private static float Fade(float t) => t * t * t * (t * (t * 6F - 15F) + 10F);

        private const float D = 0.70710678F;
        private static readonly float[] gradX = { 1F, -1F, 0F, 0F, D, -D, D, -D };
        private static readonly float[] gradY = { 0F, 0F, 1F, -1F, D, D, -D, -D };

        private static float Grad(int hash, float x, float y)
        {
            int h = hash & 7;
            return gradX[h] * x + gradY[h] * y;
        }

        private static readonly int[] perm = MakePermutation();

        private static int[] MakePermutation()
        {
            // A fixed shuffle of 0..255 (a small LCG, so the noise is the same on every run), repeated twice.
            int[] p = new int[256];
            for (int i = 0; i < 256; i++) p[i] = i;
            uint state = 2463534242u;
            for (int i = 255; i > 0; i--)
            {
                state = state * 1664525u + 1013904223u;
                int j = (int)((state >> 8) % (uint)(i + 1));
                int t = p[i]; p[i] = p[j]; p[j] = t;
            }
            int[] result = new int[512];
            for (int i = 0; i < 512; i++) result[i] = p[i & 255];
            return result;
        }
    }
}
