/*
 * Keeps the loaded world as a static grid of chunks and maps world block coordinates to chunks for
 * reads, writes and mesh rebuilds. The window methods centre on Player.local's position and clamp
 * to the current grid, which is 3x3 until Generate reallocates it at normalChunksX by
 * normalChunksZ. Generate fills the pregenerate window at once; CustomUpdate then advances chunks
 * in the view window one stage per call, ending in the face-building queue. SetBlock and
 * BreakBlock also recompute column heights and rebuild mini chunk meshes, while SetBlockRaw and
 * the tree, cactus and ore placers only write bytes.
 */
using System.Collections.Generic;
using UnityEngine;

public class World
{
    /// <summary>
    /// Grid width in chunks that Generate allocates; changes take effect only on the next Generate.
    /// </summary>
    public static int normalChunksX = 64;

    public static int normalChunksZ = 64;

    /// <summary>
    /// Chunk radius around the player used by CustomUpdate, BuildFaces and Draw; the nominal span
    /// is 11 chunks.
    /// </summary>
    public static readonly int viewDistance = 5;

    /// <summary>
    /// Generate's radius, one chunk beyond the view window, for a 13-chunk span.
    /// </summary>
    public static readonly int pregenerateDistance = 6;

    /// <summary>
    /// Indexed [chunkX, chunkZ]; slots stay null until a chunk is created.
    /// </summary>
    public static Chunk[,] chunks = new Chunk[3, 3];

    public static List<Entity> entities = new List<Entity>();

    /// <summary>
    /// Floors the position to a chunk index, subtracts the radius and clamps at 0. With a chunk
    /// width of 16, x = 100 gives chunk 6 and result 1; x = 20 gives -4, returned as 0.
    /// </summary>
    public static int GetViewXMin()
    {
        return Mathf.Max(0, Mathf.FloorToInt(Player.local.pos.x / Chunk.chunkWidth) - viewDistance);
    }

    public static int GetViewXMax()
    {
        // Inclusive bound, clamped to the grid's last index, so callers loop with <=.
        return Mathf.Min(chunks.GetLength(0) - 1,
            Mathf.FloorToInt(Player.local.pos.x / Chunk.chunkWidth) + viewDistance);
    }

    public static int GetViewZMin()
    {
        return Mathf.Max(0, Mathf.FloorToInt(Player.local.pos.z / Chunk.chunkWidth) - viewDistance);
    }

    public static int GetViewZMax()
    {
        return Mathf.Min(chunks.GetLength(1) - 1,
            Mathf.FloorToInt(Player.local.pos.z / Chunk.chunkWidth) + viewDistance);
    }

    /// <summary>
    /// Nominal span; near grid edges the clamped range is narrower.
    /// </summary>
    public static int GetViewXSize()
    {
        return viewDistance * 2 + 1;
    }

    public static int GetViewZSize()
    {
        return viewDistance * 2 + 1;
    }

    /// <summary>
    /// Same as the view bounds but with pregenerateDistance; Generate re-evaluates these on every
    /// loop test.
    /// </summary>
    public static int GetPregenXMin()
    {
        return Mathf.Max(0,
            Mathf.FloorToInt(Player.local.pos.x / Chunk.chunkWidth) - pregenerateDistance);
    }

    public static int GetPregenXMax()
    {
        return Mathf.Min(chunks.GetLength(0) - 1,
            Mathf.FloorToInt(Player.local.pos.x / Chunk.chunkWidth) + pregenerateDistance);
    }

    public static int GetPregenZMin()
    {
        return Mathf.Max(0,
            Mathf.FloorToInt(Player.local.pos.z / Chunk.chunkWidth) - pregenerateDistance);
    }

    public static int GetPregenZMax()
    {
        return Mathf.Min(chunks.GetLength(1) - 1,
            Mathf.FloorToInt(Player.local.pos.z / Chunk.chunkWidth) + pregenerateDistance);
    }

    public static int GetPregenXSize()
    {
        return pregenerateDistance * 2 + 1;
    }

    public static int GetPregenZSize()
    {
        return pregenerateDistance * 2 + 1;
    }

    /// <summary>
    /// Takes chunk coordinates; returns null outside the grid or for an empty slot.
    /// </summary>
    public static Chunk GetChunkAtChunky(int chunkX, int chunkZ)
    {
        if (chunkX >= 0 && chunkZ >= 0 && chunkX < chunks.GetLength(0) && chunkZ < chunks.GetLength(1))
        {
            return chunks[chunkX, chunkZ];
        }

        return null;
    }

    /// <summary>
    /// Reallocates the grid, discarding existing chunks, then fills the pregenerate window in two
    /// passes.
    /// </summary>
    public static void Generate()
    {
        chunks = new Chunk[normalChunksX, normalChunksZ];
        // The first pass creates each window chunk and runs Generate(false) on it.
        for (var i = GetPregenXMin(); i <= GetPregenXMax(); i++)
        {
            for (var j = GetPregenZMin(); j <= GetPregenZMax(); j++)
            {
                chunks[i, j] = new Chunk(i, j);
                chunks[i, j].Generate(false);
            }
        }

        // Starts only after the first pass, so every window chunk is present and base-generated
        // before any TryFinalGenerate.
        for (var i = GetPregenXMin(); i <= GetPregenXMax(); i++)
        {
            for (var j = GetPregenZMin(); j <= GetPregenZMax(); j++)
            {
                var chunk = chunks[i, j];
                chunk.TryFinalGenerate();
            }
        }
    }

    /// <summary>
    /// The trunk of six log blocks, y to y + 5, overwrites whatever is there; leaves fill only air.
    /// These are raw writes, so there are no height or mesh updates, and blocks outside created
    /// chunks are dropped.
    /// </summary>
    public static void PlaceTree(int x, int y, int z, Block log, Block leaf)
    {
        var height = 6;
        for (var i = 0; i < height; i++)
        {
            SetBlockRaw(x, y + i, z, log);
        }

        for (var i = -2; i <= 2; i++)
        {
            for (var j = -2; j <= 2; j++)
            {
                // k = -3 and -2 give 5x5 leaf layers at y + 3 and y + 4; trunk cells are skipped
                // because they hold log.
                for (var k = -3; k <= -2; k++)
                {
                    var bx = x + i;
                    var by = height + y + k;
                    var bz = z + j;
                    if (GetBlock(bx, by, bz) == Block.AIR)
                    {
                        SetBlockRaw(bx, by, bz, leaf);
                    }
                }
            }
        }

        for (var i = -1; i <= 1; i++)
        {
            for (var j = -1; j <= 1; j++)
            {
                var bx = x + i;
                var by = height + y - 1;
                var bz = z + j;
                if (GetBlock(bx, by, bz) == Block.AIR)
                {
                    SetBlockRaw(bx, by, bz, leaf);
                }
            }
        }

        // The cap at y + 6 is a bar along X, then one along Z; the shared centre is placed once,
        // because the second loop finds it is no longer air.
        for (var i = -1; i <= 1; i++)
        {
            var x2 = x + i;
            var y2 = height + y;
            if (GetBlock(x2, y2, z) == Block.AIR)
            {
                SetBlockRaw(x2, y2, z, leaf);
            }
        }

        for (var i = -1; i <= 1; i++)
        {
            var by = height + y;
            var z2 = z + i;
            if (GetBlock(x, by, z2) == Block.AIR)
            {
                SetBlockRaw(x, by, z2, leaf);
            }
        }
    }

    /// <summary>
    /// Builds a six-block pine trunk, then leaf layers at y + 2 and y + 4 (3x3 plus one cell two
    /// out on each axis) and at y + 3 and y + 5 (the four trunk neighbours), topped at y + 6. Only
    /// air is replaced, with no height or mesh updates.
    /// </summary>
    public static void PlacePineTree(int x, int y, int z)
    {
        var height = 6;
        for (var i = 0; i < height; i++)
        {
            SetBlockRaw(x, y + i, z, Block.PINE_LOG);
        }

        for (var i = -1; i <= 1; i++)
        {
            for (var j = -1; j <= 1; j++)
            {
                var x2 = x + i;
                var y2 = y + 2;
                var z2 = z + j;
                if (GetBlock(x2, y2, z2) == Block.AIR)
                {
                    SetBlockRaw(x2, y2, z2, Block.PINE_LEAF);
                }
            }
        }

        if (GetBlock(x - 2, y + 2, z) == Block.AIR)
        {
            SetBlockRaw(x - 2, y + 2, z, Block.PINE_LEAF);
        }

        if (GetBlock(x + 2, y + 2, z) == Block.AIR)
        {
            SetBlockRaw(x + 2, y + 2, z, Block.PINE_LEAF);
        }

        if (GetBlock(x, y + 2, z - 2) == Block.AIR)
        {
            SetBlockRaw(x, y + 2, z - 2, Block.PINE_LEAF);
        }

        if (GetBlock(x, y + 2, z + 2) == Block.AIR)
        {
            SetBlockRaw(x, y + 2, z + 2, Block.PINE_LEAF);
        }

        if (GetBlock(x - 1, y + 3, z) == Block.AIR)
        {
            SetBlockRaw(x - 1, y + 3, z, Block.PINE_LEAF);
        }

        if (GetBlock(x + 1, y + 3, z) == Block.AIR)
        {
            SetBlockRaw(x + 1, y + 3, z, Block.PINE_LEAF);
        }

        if (GetBlock(x, y + 3, z - 1) == Block.AIR)
        {
            SetBlockRaw(x, y + 3, z - 1, Block.PINE_LEAF);
        }

        if (GetBlock(x, y + 3, z + 1) == Block.AIR)
        {
            SetBlockRaw(x, y + 3, z + 1, Block.PINE_LEAF);
        }

        for (var i = -1; i <= 1; i++)
        {
            for (var j = -1; j <= 1; j++)
            {
                var x2 = x + i;
                var y2 = y + 4;
                var z2 = z + j;
                if (GetBlock(x2, y2, z2) == Block.AIR)
                {
                    SetBlockRaw(x2, y2, z2, Block.PINE_LEAF);
                }
            }
        }

        if (GetBlock(x - 2, y + 4, z) == Block.AIR)
        {
            SetBlockRaw(x - 2, y + 4, z, Block.PINE_LEAF);
        }

        if (GetBlock(x + 2, y + 4, z) == Block.AIR)
        {
            SetBlockRaw(x + 2, y + 4, z, Block.PINE_LEAF);
        }

        if (GetBlock(x, y + 4, z - 2) == Block.AIR)
        {
            SetBlockRaw(x, y + 4, z - 2, Block.PINE_LEAF);
        }

        if (GetBlock(x, y + 4, z + 2) == Block.AIR)
        {
            SetBlockRaw(x, y + 4, z + 2, Block.PINE_LEAF);
        }

        if (GetBlock(x - 1, y + 5, z) == Block.AIR)
        {
            SetBlockRaw(x - 1, y + 5, z, Block.PINE_LEAF);
        }

        if (GetBlock(x + 1, y + 5, z) == Block.AIR)
        {
            SetBlockRaw(x + 1, y + 5, z, Block.PINE_LEAF);
        }

        if (GetBlock(x, y + 5, z - 1) == Block.AIR)
        {
            SetBlockRaw(x, y + 5, z - 1, Block.PINE_LEAF);
        }

        if (GetBlock(x, y + 5, z + 1) == Block.AIR)
        {
            SetBlockRaw(x, y + 5, z + 1, Block.PINE_LEAF);
        }

        if (GetBlock(x, y + 6, z) == Block.AIR)
        {
            SetBlockRaw(x, y + 6, z, Block.PINE_LEAF);
        }
    }

    /// <summary>
    /// Three cactus blocks, y to y + 2, written raw over anything present.
    /// </summary>
    public static void PlaceCactus(int x, int y, int z)
    {
        var height = 3;
        for (var i = 0; i < height; i++)
        {
            SetBlockRaw(x, y + i, z, Block.CACTUS);
        }
    }

    /// <summary>
    /// Fills a 2x2x2 cube toward +x, +y and +z; each stone cell becomes ore with 70% chance, so an
    /// all-stone cube averages 5.6 ore blocks.
    /// </summary>
    public static void PlaceOre(int x, int y, int z, Block ore)
    {
        for (var i = 0; i < 2; i++)
        {
            for (var j = 0; j < 2; j++)
            {
                for (var k = 0; k < 2; k++)
                {
                    if (Random.value < 0.7f && GetBlock(x + i, y + j, z + k) == Block.STONE)
                    {
                        SetBlockRaw(x + i, y + j, z + k, ore);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Advances each chunk in the view window at most one stage per call: create, Generate(false),
    /// TryFinalGenerate until final, then queue for faces. A chunk therefore needs several calls to
    /// reach the queue.
    /// </summary>
    public static void CustomUpdate(float delta)
    {
        for (var i = GetViewXMin(); i <= GetViewXMax(); i++)
        {
            for (var j = GetViewZMin(); j <= GetViewZMax(); j++)
            {
                var chunk = chunks[i, j];
                if (chunk != null)
                {
                    if (chunk.isGenerated)
                    {
                        if (chunk.isFinalGenerated)
                        {
                            // Rendered chunks are left alone; others are queued once, and a chunk
                            // refused by CanBuildFaces is retried on later calls.
                            if (chunk.isRendered)
                            {
                            }
                            else if (!Chunk.chunksToBuildFaces.Contains(chunk) && chunk.CanBuildFaces())
                            {
                                Chunk.chunksToBuildFaces.Add(chunk);
                            }
                        }
                        else
                        {
                            chunk.TryFinalGenerate();
                        }
                    }
                    else
                    {
                        chunk.Generate(false);
                    }
                }
                else
                {
                    chunks[i, j] = new Chunk(i, j);
                }
            }
        }

        Entity.CustomUpdateAllEntities(delta);
    }

    /// <summary>
    /// Touches no chunks, unlike CustomUpdate.
    /// </summary>
    public static void UpdateEveryFrame(float delta)
    {
        Entity.UpdateEveryFrameAllEntities(delta);
    }

    /// <summary>
    /// Builds faces at once for eligible view-window chunks, bypassing chunksToBuildFaces.
    /// </summary>
    public static void BuildFaces()
    {
        for (var i = GetViewXMin(); i <= GetViewXMax(); i++)
        {
            for (var j = GetViewZMin(); j <= GetViewZMax(); j++)
            {
                if (chunks[i, j] != null && chunks[i, j].CanBuildFaces())
                {
                    chunks[i, j].BuildFaces(true);
                }
            }
        }
    }

    /// <summary>
    /// Rejects empty sizes. In each chunk near the box it then rebuilds only the mini chunks
    /// touching the box plus a one-block margin, and combines that chunk's meshes.
    /// </summary>
    public static void RebuildFaces(int x, int y, int z, int sizeX, int sizeY, int sizeZ)
    {
        if (sizeX < 1 || sizeY < 1 || sizeZ < 1)
        {
            Debug.Log("Rebuild-Face-Size must be positive non-zero!, got [" + sizeX + ", " + sizeY + ", " + sizeZ +
                      "] instead!");
            return;
        }

        // A margin of one block each way reaches neighbouring chunks: with chunk width 16, x = 16
        // and sizeX = 1 give chunks 0 to 1, while x = 20 gives chunk 1 only.
        var minChunkX = Mathf.FloorToInt((x - 1) / (float)Chunk.chunkWidth);
        var maxChunkX = Mathf.FloorToInt((x + sizeX) / (float)Chunk.chunkWidth);
        var minChunkZ = Mathf.FloorToInt((z - 1) / (float)Chunk.chunkWidth);
        var maxChunkZ = Mathf.FloorToInt((z + sizeZ) / (float)Chunk.chunkWidth);
        var endX = x + sizeX - 1;
        var endY = y + sizeY - 1;
        var endZ = z + sizeZ - 1;
        for (var i = minChunkX; i <= maxChunkX; i++)
        {
            for (var j = minChunkZ; j <= maxChunkZ; j++)
            {
                // Margins may pass the grid edge; those chunks and empty slots are skipped.
                if (i < 0 || i >= chunks.GetLength(0) || j < 0 || j >= chunks.GetLength(1))
                {
                    continue;
                }

                var chunk = chunks[i, j];
                if (chunk == null)
                {
                    continue;
                }

                // Integer division truncates toward zero, so a -1 margin maps to mini index 0; Max
                // and Min clamp to the chunk's mini grid.
                var minMiniX = Mathf.Max(0, (x - chunk.worldX - 1) / MiniChunk.miniChunkSize);
                var maxMiniX = Mathf.Min(MiniChunk.miniHorzmax - 1,
                    (endX - chunk.worldX + 1) / MiniChunk.miniChunkSize);
                var minMiniY = Mathf.Max(0, (y - 1) / MiniChunk.miniChunkSize);
                var maxMiniY = Mathf.Min(MiniChunk.miniVertmax - 1,
                    (endY + 1) / MiniChunk.miniChunkSize);
                var minMiniZ = Mathf.Max(0, (z - chunk.worldZ - 1) / MiniChunk.miniChunkSize);
                var maxMiniZ = Mathf.Min(MiniChunk.miniHorzmax - 1,
                    (endZ - chunk.worldZ + 1) / MiniChunk.miniChunkSize);
                // This is a search copy: matched minis are dropped from it, not from chunk.minis,
                // so later positions skip them. The break right after Remove ends enumeration
                // before the changed list is advanced.
                var remaining = new List<MiniChunk>(chunk.minis);
                for (var k = minMiniX; k <= maxMiniX; k++)
                {
                    for (var l = minMiniY; l <= maxMiniY; l++)
                    {
                        for (var m = minMiniZ; m <= maxMiniZ; m++)
                        {
                            MiniChunk miniChunk = null;
                            var miniX = chunk.worldX + k * MiniChunk.miniChunkSize;
                            var miniY = 0 + l * MiniChunk.miniChunkSize;
                            var miniZ = chunk.worldZ + m * MiniChunk.miniChunkSize;
                            foreach (var candidate in remaining)
                            {
                                if (candidate.worldX != miniX || candidate.worldY != miniY ||
                                    candidate.worldZ != miniZ)
                                {
                                    continue;
                                }

                                miniChunk = candidate;
                                remaining.Remove(candidate);
                                break;
                            }

                            // A new mini is kept only if BuildFaces reports faces; an existing one
                            // that has lost all its faces is removed.
                            if (miniChunk == null)
                            {
                                miniChunk = new MiniChunk(miniX, miniY, miniZ, k, l, m, chunk);
                                var hasFaces = miniChunk.BuildFaces();
                                if (hasFaces)
                                {
                                    chunk.minis.Add(miniChunk);
                                }
                            }
                            else
                            {
                                var stillHasFaces = miniChunk.BuildFaces();
                                if (!stillHasFaces)
                                {
                                    chunk.minis.Remove(miniChunk);
                                }
                            }
                        }
                    }
                }

                // Runs for every chunk in range, even if none of its minis changed.
                chunk.CombineMeshes();
            }
        }
    }

    /// <summary>
    /// Bounds are half-open: max gets + 1 and is clamped to the grid length, so i &lt; maxX stays
    /// in range. The int cast truncates toward zero, so for negative positions the span can be one
    /// chunk off the floored window methods.
    /// </summary>
    public static void Draw()
    {
        var playerChunkX = (int)(Player.local.pos.x / Chunk.chunkWidth);
        var playerChunkZ = (int)(Player.local.pos.z / Chunk.chunkWidth);
        var minX = (int)Mathf.Clamp(playerChunkX - viewDistance, 0f, chunks.GetLength(0));
        var maxX = (int)Mathf.Clamp(playerChunkX + viewDistance + 1, 0f, chunks.GetLength(0));
        var minZ = (int)Mathf.Clamp(playerChunkZ - viewDistance, 0f, chunks.GetLength(1));
        var maxZ = (int)Mathf.Clamp(playerChunkZ + viewDistance + 1, 0f, chunks.GetLength(1));
        for (var i = minX; i < maxX; i++)
        {
            for (var j = minZ; j < maxZ; j++)
            {
                if (chunks[i, j] != null)
                {
                    chunks[i, j].Draw();
                }
            }
        }
    }

    /// <summary>
    /// Returns 1 for positions outside the grid, in empty slots or outside 0..chunkHeight - 1.
    /// Truncating division lets x = -5 pass as chunk 0; the x &lt; 0 check then rejects it.
    /// </summary>
    public static byte GetByte(int x, int y, int z)
    {
        var chunkX = x / Chunk.chunkWidth;
        if (chunkX < 0 || chunkX >= chunks.GetLength(0))
        {
            return 1;
        }

        var chunkZ = z / Chunk.chunkWidth;
        if (chunkZ < 0 || chunkZ >= chunks.GetLength(1))
        {
            return 1;
        }

        if (chunks[chunkX, chunkZ] == null)
        {
            return 1;
        }

        if (y < 0 || y >= Chunk.chunkHeight || x < 0 || z < 0)
        {
            return 1;
        }

        var chunk = chunks[chunkX, chunkZ];
        return chunk.blocks[x % Chunk.chunkWidth, y, z % Chunk.chunkWidth];
    }

    /// <summary>
    /// A top-down scan that returns the highest solid y, -1 if none is solid, and 0 outside the
    /// grid.
    /// </summary>
    public static int GetHighestBlock(int x, int z)
    {
        var chunkX = x / Chunk.chunkWidth;
        if (chunkX < 0 || chunkX >= chunks.GetLength(0))
        {
            return 0;
        }

        var chunkZ = z / Chunk.chunkWidth;
        if (chunkZ < 0 || chunkZ >= chunks.GetLength(1))
        {
            return 0;
        }

        var chunk = chunks[chunkX, chunkZ];
        var localX = x % Chunk.chunkWidth;
        var localZ = z % Chunk.chunkWidth;
        for (var i = Chunk.chunkHeight - 1; i >= 0; i--)
        {
            if (Block.fromID[chunk.blocks[localX, i, localZ]].solid)
            {
                return i;
            }
        }

        return -1;
    }

    public static Block GetBlock(int x, int y, int z)
    {
        return Block.fromID[GetByte(x, y, z)];
    }

    public static Block GetBlock(Vector3 pos)
    {
        return GetBlock((int)pos.x, (int)pos.y, (int)pos.z);
    }

    /// <summary>
    /// Opacity at a position; positions GetByte cannot read use block ID 1.
    /// </summary>
    public static bool AO(int x, int y, int z)
    {
        return GetBlock(x, y, z).opaque;
    }

    public static bool AOF(int x, int y, int z)
    {
        return GetBlock(x, y, z).bottomOpaque;
    }

    /// <summary>
    /// Runs the same checks as GetByte and returns false instead of writing; it makes no height or
    /// mesh update.
    /// </summary>
    public static bool SetBlockRaw(int x, int y, int z, Block block)
    {
        var chunkX = x / Chunk.chunkWidth;
        if (chunkX < 0 || chunkX >= chunks.GetLength(0))
        {
            return false;
        }

        var chunkZ = z / Chunk.chunkWidth;
        if (chunkZ < 0 || chunkZ >= chunks.GetLength(1))
        {
            return false;
        }

        if (chunks[chunkX, chunkZ] == null)
        {
            return false;
        }

        if (y < 0 || y >= Chunk.chunkHeight || x < 0 || z < 0)
        {
            return false;
        }

        chunks[chunkX, chunkZ].blocks[x % Chunk.chunkWidth, y, z % Chunk.chunkWidth] = block.id;
        return true;
    }

    /// <summary>
    /// Returns silently unless the column is in a created chunk with non-negative coordinates.
    /// </summary>
    public static void CalculateHeightColumnSafe(int x, int z)
    {
        var chunkX = x / Chunk.chunkWidth;
        if (chunkX < 0 || chunkX >= chunks.GetLength(0))
        {
            return;
        }

        var chunkZ = z / Chunk.chunkWidth;
        if (chunkZ < 0 || chunkZ >= chunks.GetLength(1))
        {
            return;
        }

        if (chunks[chunkX, chunkZ] == null)
        {
            return;
        }

        if (x < 0 || z < 0)
        {
            return;
        }

        CalculateHeightColumn(x, z);
    }

    /// <summary>
    /// Unchecked: the column must be in a created chunk with non-negative coordinates, or the
    /// lookup throws.
    /// </summary>
    public static void CalculateHeightColumn(int x, int z)
    {
        chunks[x / Chunk.chunkWidth, z / Chunk.chunkWidth]
            .CalculateHeightColumn(x % Chunk.chunkWidth, z % Chunk.chunkWidth);
    }

    /// <summary>
    /// Writes the block, recomputes the column height, then rebuilds around the block;
    /// RebuildFaces' margin covers the neighbours. Returns the raw write's result.
    /// </summary>
    public static bool SetBlock(int x, int y, int z, Block block)
    {
        var result = SetBlockRaw(x, y, z, block);
        CalculateHeightColumn(x, z);
        RebuildFaces(x, y, z, 1, 1, 1);
        return result;
    }

    public static bool SetBlock(Vector3 pos, Block block)
    {
        return SetBlock((int)pos.x, (int)pos.y, (int)pos.z, block);
    }

    /// <summary>
    /// Places only into a non-solid cell, and only if the block canFloat or has solid ground below.
    /// </summary>
    public static bool PlaceBlock(int x, int y, int z, Block block)
    {
        if (!GetBlock(x, y, z).solid && (block.canFloat || GetBlock(x, y - 1, z).solid))
        {
            SetBlock(x, y, z, block);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns {collected, topY}. A breakable block first breaks the block above unless that one
    /// canFloat, so non-floating stacks clear upward; the rebuild spans y to topY, e.g. two cells
    /// when the block at y + 1 was the top. An unbreakable block gives {0, y} and nothing changes.
    /// </summary>
    public static int[] BreakBlock(int x, int y, int z)
    {
        var collected = 0;
        var topY = y;
        if (GetBlock(x, y, z).breakable)
        {
            if (!GetBlock(x, y + 1, z).canFloat)
            {
                var array = BreakBlock(x, y + 1, z);
                collected += array[0];
                topY = array[1];
            }

            if (GetBlock(x, y, z).collectable)
            {
                collected++;
            }

            SetBlockRaw(x, y, z, Block.AIR);
            CalculateHeightColumn(x, z);
            RebuildFaces(x, y, z, 1, topY - y + 1, 1);
        }

        return new[] { collected, topY };
    }

    public static Vector3 FindSafePlace(int targetX, int targetZ)
    {
        var radius = 0;
        for (var i = 0; i < 0; i++)
        {
            var x = targetX + (int)((Random.value - 0.5f) * radius);
            var z = targetZ + (int)((Random.value - 0.5f) * radius);
            var highestBlock = GetHighestBlock(x, z);
            var block = GetBlock(x, highestBlock, z);
            if (block.solid)
            {
                return new Vector3(x, highestBlock + 1, z);
            }

            radius++;
        }

        // A height of 0 or -1 (nothing solid, or outside the grid) falls back to 45.
        var height = GetHighestBlock(targetX, targetZ);
        if (height <= 0)
        {
            height = 45;
        }

        // Glass goes at that height and two air cells are cleared above it; height 30 gives glass
        // at 30, air at 31 and 32, and a result at y = 31.
        SetBlockRaw(targetX, height, targetZ, Block.GLASS);
        SetBlockRaw(targetX, height + 1, targetZ, Block.AIR);
        SetBlockRaw(targetX, height + 2, targetZ, Block.AIR);
        CalculateHeightColumnSafe(targetX, targetZ);
        RebuildFaces(targetX, height, targetZ, 1, 3, 1);
        return new Vector3(targetX, height + 1, targetZ);
    }

    /// <summary>
    /// Non-negative remainder for a positive modulus: mod(-1, 16) = ((-1 % 16) + 16) % 16 = 15,
    /// while -1 % 16 is -1.
    /// </summary>
    private static float mod(float val, float modulus)
    {
        return ((val % modulus) + modulus) % modulus;
    }
}
