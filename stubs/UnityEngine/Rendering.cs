// Stand-in of the Unity engine: textures, sprites, materials, meshes and renderers (they keep their values; nothing is drawn).
using System;
using System.Collections.Immutable;
using System.Linq;

namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot };
    }

    // Property tables are immutable, so a copied Material never shares changes with its original.
    public class Material : Object
    {
        ImmutableDictionary<string, float> floats = ImmutableDictionary<string, float>.Empty;
        ImmutableDictionary<string, Vector4> vectors = ImmutableDictionary<string, Vector4>.Empty;
        ImmutableDictionary<string, Color> colors = ImmutableDictionary<string, Color>.Empty;

        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }

        public void SetFloat(string name, float value) { floats = floats.SetItem(name, value); }
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
        public void SetVector(string name, Vector4 value) { vectors = vectors.SetItem(name, value); }
        public Vector4 GetVector(string name) => vectors.GetValueOrDefault(name);
        public void SetColor(string name, Color value) { colors = colors.SetItem(name, value); }
        public Color GetColor(string name) => colors.GetValueOrDefault(name);
    }

    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        int[][] subMeshes = { new int[0] };

        public Vector3[] vertices { get => (Vector3[])vertexArray.Clone(); set => vertexArray = (Vector3[])value.Clone(); }
        public int[] triangles { get => subMeshes.SelectMany(t => t).ToArray(); set => subMeshes = new[] { (int[])value.Clone() }; }

        public int[] GetTriangles(int submesh) => (int[])subMeshes[submesh].Clone();

        public void SetTriangles(int[] triangles, int submesh)
        {
            int[][] copy = (int[][])subMeshes.Clone();
            // Grows the submesh list past its end; Unity logs an out-of-bounds error instead.
            if (submesh >= copy.Length) Array.Resize(ref copy, submesh + 1);
            copy[submesh] = (int[])triangles.Clone();
            subMeshes = copy.Select(t => t ?? new int[0]).ToArray();
        }
    }

    public class MeshFilter : Component
    {
        Mesh assigned;

        /// <summary>
        /// Returns the assigned mesh itself; Unity copies a shared mesh on first access.
        /// </summary>
        public Mesh mesh { get => assigned ??= new Mesh(); set => assigned = value; }
        public Mesh sharedMesh { get => assigned; set => assigned = value; }
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// Reading gives the same object as sharedMaterial; Unity copies it for this renderer.
        /// </summary>
        public Material material { get; set; }
        public Material sharedMaterial { get => material; set => material = value; }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }

        public void SetPosition(int index, Vector3 position)
        {
            // Grows the list to fit; Unity logs an error for an index of positionCount or more.
            if (index >= positions.Length) Array.Resize(ref positions, index + 1);
            positions[index] = position;
        }

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public class Canvas : Behaviour { }
}
