/*
 * Holds a 16 by 64 by 16 column of block ids and builds it in stages, each flag gating the next.
 * Generate fills the terrain from Perlin noise and sets isGenerated. TryFinalGenerate adds trees,
 * flowers, cacti, ores and the height map once this chunk and its eight neighbours are all
 * generated. BuildFaces then splits the chunk into MiniChunks and merges their meshes into one.
 * Building can be deferred: chunks waiting for faces sit in chunksToBuildFaces, and meshes built
 * with combineLater wait in uncombinedChunks until CombineUncombinedChunks runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class Chunk {
	public static readonly int chunkWidth = 16;
	public static readonly int chunkHeight = 64;

	/// <summary>
	/// A queue: UpdateBuildFaceProgress takes from the front, one chunk per call.
	/// </summary>
	public static List<Chunk> chunksToBuildFaces = new List<Chunk>();
	private static List<Chunk> uncombinedChunks = new List<Chunk>();

	/// <summary>
	/// Block coordinates of the chunk's corner; chunk (2, -1) gives (32, -16).
	/// </summary>
	public int worldX;
	public int worldZ;
	public byte[,,] blocks;
	public byte[,,] blockData;
	public byte[,] heightMap;
	public byte[,] biomes;
	public List<MiniChunk> minis;
	public Mesh mesh;

	public bool isGenerated = false;
	public bool isFinalGenerated = false;
	public bool isRendered = false;

	public Chunk(int x, int z) {
		worldX = x * chunkWidth;
		worldZ = z * chunkWidth;
		blocks = new byte[chunkWidth, chunkHeight, chunkWidth];
		heightMap = new byte[chunkWidth, chunkWidth];
		biomes = new byte[chunkWidth, chunkWidth];
		minis = new List<MiniChunk>();
	}

	public void Generate(bool island) {
		for (int x = 0; x < chunkWidth; x++) {
			for (int z = 0; z < chunkWidth; z++) {
				int wx = worldX + x;
				int wz = worldZ + z;
				// The noise is stretched about 0.5 by 2.5 and clamped to [0, 0.99], so
				// GetBiomeFromVal never gets 1. Noise of 0.5 stays 0.5, and 0.7 becomes 1.0, which
				// is clamped to 0.99.
				Biome biome = Biome.GetBiomeFromVal(Mathf.Clamp((Mathf.PerlinNoise(wx * 0.01f, wz * 0.01f) - 0.5f) * 2.5f + 0.5f, 0f, 0.99f));
				biomes[x, z] = biome.id;
				// The surface sits at 24 plus floor(noise × 20).
				int surface = 24 + Mathf.FloorToInt(Mathf.PerlinNoise(wx * 0.04f + 500f, wz * 0.04f + 500f) * 20f);
				int bottom = 0;
				if (island) {
					//distance from the middle of the chunk: 0 in the middle, 1 at the edge
					float dx = (x - 7.5f) / 8f;
					float dz = (z - 7.5f) / 8f;
					float edge = Mathf.Sqrt(dx * dx + dz * dz);
					surface = 32 + Mathf.FloorToInt((1f - edge) * 4f);
					bottom = edge >= 1f ? chunkHeight : 32 - Mathf.FloorToInt((1f - edge) * 16f);
				}
				for (int y = 0; y < chunkHeight; y++) {
					Block block;
					// With a surface of 30: y 0 to 26 is stone, 27 to 29 is the biome's under
					// block, 30 is its surface block, and 31 and up is air.
					if (y < bottom || y > surface) {
						block = Block.AIR;
					} else if (y < surface - 3) {
						block = Block.STONE;
					} else if (y < surface) {
						block = biome.underBlock;
					} else {
						block = biome.surfaceBlock;
					}
					blocks[x, y, z] = block.id;
				}
			}
		}
		isGenerated = true;
	}

	public void TryFinalGenerate() {
		// Returns with isFinalGenerated still false unless all nine chunks exist and are
		// generated, so a later call can try again.
		if (!NeighboursGenerated()) {
			return;
		}
		for (int x = 0; x < chunkWidth; x++) {
			for (int z = 0; z < chunkWidth; z++) {
				int wx = worldX + x;
				int wz = worldZ + z;
				int y = World.GetHighestBlock(wx, wz);
				Biome biome = Biome.fromID[biomes[x, z]];
				// A column is decorated only if its highest block is still the biome's surface
				// block; y < 0 means no block was found.
				if (y < 0 || World.GetBlock(wx, y, wz) != biome.surfaceBlock) {
					continue;
				}
				// One roll per column: in forest, under 1% gives an oak tree, 1 to 2% a rose and 2
				// to 3% a dandelion; frozen has 1% pines and desert 0.5% cacti.
				float chance = Random.value;
				if (biome == Biome.FOREST) {
					if (chance < 0.01f) {
						World.PlaceTree(wx, y + 1, wz, Block.OAK_LOG, Block.OAK_LEAF);
					} else if (chance < 0.03f) {
						World.SetBlockRaw(wx, y + 1, wz, chance < 0.02f ? Block.ROSE : Block.DANDELION);
					}
				} else if (biome == Biome.FROZEN && chance < 0.01f) {
					World.PlacePineTree(wx, y + 1, wz);
				} else if (biome == Biome.DESERT && chance < 0.005f) {
					World.PlaceCactus(wx, y + 1, wz);
				}
			}
		}
		// Expected ores per chunk: copper 12288 cells × 0.002 ≈ 25, iron 10240 × 0.0015 ≈ 15, gold
		// 8192 × 0.001 ≈ 8, diamond 4096 × 0.0005 ≈ 2.
		PopulateOres(Block.ORE_COPPER, 0.002f, 48);
		PopulateOres(Block.ORE_IRON, 0.0015f, 40);
		PopulateOres(Block.ORE_GOLD, 0.001f, 32);
		PopulateOres(Block.ORE_DIAMOND, 0.0005f, 16);
		// Computed after all placement, so the height map reflects the final blocks.
		CalculateHeightMap();
		isFinalGenerated = true;
	}

	private bool NeighboursGenerated() {
		for (int i = -1; i <= 1; i++) {
			for (int j = -1; j <= 1; j++) {
				// worldX is a multiple of 16, so dividing by the width gives back the chunk index
				// exactly.
				Chunk neighbour = World.GetChunkAtChunky(worldX / chunkWidth + i, worldZ / chunkWidth + j);
				if (neighbour == null || !neighbour.isGenerated) {
					return false;
				}
			}
		}
		return true;
	}

	public void PopulateOres(Block ore, float chance, int maxY) {
		for (int x = 0; x < chunkWidth; x++) {
			for (int y = 0; y < maxY && y < chunkHeight; y++) {
				for (int z = 0; z < chunkWidth; z++) {
					if (Random.value < chance) {
						World.PlaceOre(worldX + x, y, worldZ + z, ore);
					}
				}
			}
		}
	}

	public void CalculateHeightMap() {
		for (int x = 0; x < chunkWidth; x++) {
			for (int z = 0; z < chunkWidth; z++) {
				CalculateHeightColumn(x, z);
			}
		}
	}

	public void CalculateHeightColumn(int x, int z) {
		// The height map stores one above the highest opaque block, or 0 if the column has none; a
		// stone top at y 30 gives 31. Transparent leaves and glass are skipped.
		heightMap[x, z] = 0;
		for (int y = chunkHeight - 1; y >= 0; y--) {
			if (Block.fromID[blocks[x, y, z]].opaque) {
				heightMap[x, z] = (byte)(y + 1);
				return;
			}
		}
	}

	public Block GetBlock(int x, int y, int z) {
		// Only y is range-checked, returning AIR outside it; x and z must be within 0 to 15.
		if (y < 0 || y >= chunkHeight) {
			return Block.AIR;
		}
		return Block.fromID[blocks[x, y, z]];
	}

	public bool CanBuildFaces() {
		return isFinalGenerated && NeighboursGenerated();
	}

	public void BuildFaces(bool combineLater) {
		// The MiniChunks are rebuilt from scratch, keeping only those whose BuildFaces returns
		// true.
		minis = new List<MiniChunk>();
		for (int k = 0; k < MiniChunk.miniHorzmax; k++) {
			for (int l = 0; l < MiniChunk.miniVertmax; l++) {
				for (int m = 0; m < MiniChunk.miniHorzmax; m++) {
					MiniChunk mini = new MiniChunk(worldX + k * MiniChunk.miniChunkSize, l * MiniChunk.miniChunkSize,
						worldZ + m * MiniChunk.miniChunkSize, k, l, m, this);
					if (mini.BuildFaces()) {
						minis.Add(mini);
					}
				}
			}
		}
		// isRendered is set before combining, so with combineLater the mesh stays as it was until
		// CombineUncombinedChunks runs.
		isRendered = true;
		if (combineLater) {
			uncombinedChunks.Add(this);
		} else {
			CombineMeshes();
		}
	}

	public void CombineMeshes() {
		List<Vector3> vertices = new List<Vector3>();
		List<int> triangles = new List<int>();
		List<Color32> colors = new List<Color32>();
		List<Vector2> uv = new List<Vector2>();
		foreach (MiniChunk mini in minis) {
			// This offset turns a mini's local vertices into chunk-local ones.
			Vector3 offset = new Vector3(mini.worldX - worldX, mini.worldY, mini.worldZ - worldZ);
			foreach (int index in mini.mesh.triangles) {
				// Indices are shifted by the vertex count before this mini's vertices are added:
				// if the earlier minis gave 40 vertices, index 0 becomes 40.
				triangles.Add(vertices.Count + index);
			}
			foreach (Vector3 vertex in mini.mesh.vertices) {
				vertices.Add(vertex + offset);
			}
			colors.AddRange(mini.mesh.colors32);
			uv.AddRange(mini.mesh.uv);
		}
		mesh = new Mesh();
		mesh.vertices = vertices.ToArray();
		mesh.triangles = triangles.ToArray();
		mesh.colors32 = colors.ToArray();
		mesh.uv = uv.ToArray();
	}

	public void Draw() {
		if (mesh != null) {
			// Vertices are chunk-local, so the mesh is placed at the chunk's corner.
			Graphics.DrawMeshNow(mesh, new Vector3(worldX, 0, worldZ), Quaternion.identity);
		}
	}

	public static void UpdateBuildFaceProgress() {
		if (chunksToBuildFaces.Count > 0) {
			Chunk chunk = chunksToBuildFaces[0];
			chunksToBuildFaces.RemoveAt(0);
			chunk.BuildFaces(true);
		}
	}

	public static void CombineUncombinedChunks() {
		foreach (Chunk chunk in uncombinedChunks) {
			chunk.CombineMeshes();
		}
		// Cleared only after every pending chunk is combined.
		uncombinedChunks.Clear();
	}
}
