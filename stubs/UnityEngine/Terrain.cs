// Stand-in of the Unity engine: terrains. The height map is the one set in TerrainData; a terrain
// with no heights set is flat at its own y.
namespace UnityEngine
{
    public class TerrainData : Object
    {
        float[,] heights = new float[1, 1];

        public Vector3 size { get; set; } = new Vector3(1000f, 600f, 1000f);

        // Heights are normalized to size.y, indexed [z, x] over the whole terrain.
        public void SetHeights(int xBase, int yBase, float[,] values)
        {
            int rows = Mathf.Max(heights.GetLength(0), yBase + values.GetLength(0)), cols = Mathf.Max(heights.GetLength(1), xBase + values.GetLength(1));
            var grown = new float[rows, cols];
            for (int z = 0; z < heights.GetLength(0); z++)
                for (int x = 0; x < heights.GetLength(1); x++) grown[z, x] = heights[z, x];
            for (int z = 0; z < values.GetLength(0); z++)
                for (int x = 0; x < values.GetLength(1); x++) grown[yBase + z, xBase + x] = values[z, x];
            heights = grown;
        }

        // Bilinear height at a point given as fractions of the terrain's width and length.
        internal float Interpolate(float u, float v)
        {
            int rows = heights.GetLength(0), cols = heights.GetLength(1);
            float fx = Mathf.Clamp01(u) * (cols - 1), fz = Mathf.Clamp01(v) * (rows - 1);
            int x = (int)fx, z = (int)fz, x1 = Mathf.Min(x + 1, cols - 1), z1 = Mathf.Min(z + 1, rows - 1);
            float near = Mathf.Lerp(heights[z, x], heights[z, x1], fx - x), far = Mathf.Lerp(heights[z1, x], heights[z1, x1], fx - x);
            return Mathf.Lerp(near, far, fz - z) * size.y;
        }
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; } = new TerrainData();

        public static Terrain activeTerrain => FindObjectOfType<Terrain>();

        // The world height of the ground under a point.
        public float SampleHeight(Vector3 worldPosition)
        {
            Vector3 origin = transform.position, size = terrainData.size;
            return origin.y + terrainData.Interpolate((worldPosition.x - origin.x) / size.x, (worldPosition.z - origin.z) / size.z);
        }
    }
}
