/*
 * Builds one flat cloud layer over the world's normal chunk area from Perlin noise, and draws it
 * drifting along +x over time. Each 8 by 8 cell whose noise is at least 0.6 becomes a white quad
 * at chunkHeight + 16, which is 80. Draw uses the mesh that BuildCloudFaces sets, so
 * BuildCloudFaces must run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class Clouds {
	private static readonly int cellSize = 8;
	private static readonly int cloudHeight = Chunk.chunkHeight + 16;
	private static readonly float speed = 0.5f;
	private static Mesh mesh;

	public static void BuildCloudFaces() {
		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		// For example, 4 chunks of 16 blocks is 64 blocks, which gives 8 cells.
		int cellsX = World.normalChunksX * Chunk.chunkWidth / cellSize;
		int cellsZ = World.normalChunksZ * Chunk.chunkWidth / cellSize;
		for (int x = 0; x < cellsX; x++) {
			for (int z = 0; z < cellsZ; z++) {
				if (Mathf.PerlinNoise(x * 0.15f + 0.5f, z * 0.15f + 0.5f) < 0.6f) {
					continue;
				}
				int v = vertices.Count;
				vertices.Add(new Vector3(x * cellSize, cloudHeight, z * cellSize));
				vertices.Add(new Vector3((x + 1) * cellSize, cloudHeight, z * cellSize));
				vertices.Add(new Vector3(x * cellSize, cloudHeight, (z + 1) * cellSize));
				vertices.Add(new Vector3((x + 1) * cellSize, cloudHeight, (z + 1) * cellSize));
				//facing up, then facing down
				triangles.AddRange(new int[] { v, v + 2, v + 1, v + 1, v + 2, v + 3 });
				triangles.AddRange(new int[] { v, v + 1, v + 2, v + 1, v + 3, v + 2 });
			}
		}
		Color32[] colors = new Color32[vertices.Count];
		for (int i = 0; i < colors.Length; i++) {
			colors[i] = Color.white;
		}
		mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.colors32 = colors;
		mesh.uv = new Vector2[vertices.Count];
	}

	public static void Draw() {
		// The offset is Time.time × 0.5: after 10 seconds the clouds have moved 5 blocks, and they
		// never wrap back.
		Graphics.DrawMeshNow(mesh, new Vector3(Time.time * speed, 0, 0), Quaternion.identity);
	}
}
