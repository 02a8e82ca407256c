// Stand-in of the Unity engine: colours and gradients.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Has no arithmetic or comparison operators, which Unity's Color defines.
    /// </summary>
    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new Color(1f, 1f, 1f);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color cyan => new Color(0f, 1f, 1f);

        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }

        public override string ToString() => FormattableString.Invariant($"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})");
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    /// <summary>
    /// Has no mode property, so keys always blend linearly. Unity's Gradient can also step between
    /// keys with GradientMode.Fixed.
    /// </summary>
    [Serializable]
    public class Gradient
    {
        GradientColorKey[] colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])colors.Clone();
            set { colors = (GradientColorKey[])value.Clone(); Array.Sort(colors, (p, q) => p.time.CompareTo(q.time)); }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])alphas.Clone();
            set { alphas = (GradientAlphaKey[])value.Clone(); Array.Sort(alphas, (p, q) => p.time.CompareTo(q.time)); }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        // Linear blend between the keys around time; the end keys hold beyond the ends.
        public Color Evaluate(float time)
        {
            int i = Segment(Array.ConvertAll(colors, k => k.time), time, out float t);
            Color c = Color.Lerp(colors[i].color, colors[Math.Min(i + 1, colors.Length - 1)].color, t);
            int j = Segment(Array.ConvertAll(alphas, k => k.time), time, out float s);
            c.a = Mathf.Lerp(alphas[j].alpha, alphas[Math.Min(j + 1, alphas.Length - 1)].alpha, s);
            return c;
        }

        static int Segment(float[] times, float time, out float t)
        {
            t = 0f;
            if (time <= times[0]) return 0;
            for (int i = 1; i < times.Length; i++)
            {
                if (time <= times[i])
                {
                    t = (time - times[i - 1]) / (times[i] - times[i - 1]);
                    return i - 1;
                }
            }
            return times.Length - 1;
        }
    }
}
