/*
 * Reverses the winding of every triangle in submesh 0 of a cloned mesh, so its faces render from
 * the opposite side.
 */
using UnityEngine;

public class InvertNormals : MonoBehaviour {

	void Start () {
        MeshFilter filter = GetComponent<MeshFilter>();
        filter.mesh = Instantiate(filter.mesh);
		var t = filter.mesh.GetTriangles(0);
		for (int i = 0; i < t.Length; i += 3) {
			int temp = t[i + 0];
			t[i + 0] = t[i + 1];
			t[i + 1] = temp;
		}
        filter.mesh.SetTriangles(t, 0);
	}
}
