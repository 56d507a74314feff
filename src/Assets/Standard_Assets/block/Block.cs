/*
 * Defines each block type as a shared Block instance. The constructor derives rendering and
 * collision data from a few flags and registers the block in fromID under its byte id, so stored
 * block bytes map back to their types. Side, top and bottom texture coordinates are worked out
 * once, as the four corners of a tile in a 16 by 16 atlas. Init fills a table of colours indexed
 * by face, shade and transparency, and GenerateIcons renders every registered block except AIR
 * onto three cube faces to make a 64 by 64 icon. Static initialisers run in text order, so fromID
 * exists before the block fields at the end call the constructor.
 */
using UnityEngine;

public class Block {
	/// <summary>
	/// Indexed by id: 256 entries cover every byte value, and ids without a block stay null.
	/// </summary>
	public static Block[] fromID = new Block[256];
	/// <summary>
	/// Indexed [face, ao, semi]: 6 faces, 3 shade levels and 2 alpha values, filled by Init.
	/// </summary>
	public static Color32[,,] sideColors = new Color32[6, 3, 2];
	public static Sprite nothingIcon;

	public readonly byte id;
	public readonly bool transparent;
	public readonly bool semiTransparent;
	public readonly bool solid;
	public readonly bool raycastSolid;
	public readonly bool breakable;
	public readonly DrawMethod drawMethod;
	/// <summary>
	/// Height is in sixteenths: 16 is a full block, and the slab's 8 gives a heightDecimal of 0.5.
	/// </summary>
	public readonly int height;
	public readonly float heightDecimal;
	public readonly string iconName;
	public Sprite iconSprite;

	public readonly bool visible;
	public readonly bool opaque;
	public readonly bool bottomOpaque;
	/// <summary>
	/// Not readonly, so a block can replace its boxes, as STONE_STAIRS does.
	/// </summary>
	public Bounds[] collisionBounds;
	public readonly Bounds raycastBounds;

	public bool collectable = true;
	public bool canFloat = true;
	public bool canUse = true;
	public bool isPickaxe = false;
	public float mineSpeed = 0;
	public bool instantBreak = false;
	public bool placeCrushable = false;

	//the atlas has 16 x 16 tiles, counted from its top-left corner
	public readonly Vector2 texturePos, texturePosX, texturePosY, texturePosXY;
	public readonly Vector2 textureTopPos, textureTopPosX, textureTopPosY, textureTopPosXY;
	public readonly Vector2 textureBotPos, textureBotPosX, textureBotPosY, textureBotPosXY;
	/// <summary>
	/// One atlas tile in UV units, 0.0625.
	/// </summary>
	private const float TILE = 1f / 16;

	public Block(int id, bool transparent, bool semiTransparent, bool solid, bool raycastSolid, bool breakable,
		DrawMethod drawMethod, int height, int textureX, int textureY, int textureTopX, int textureTopY, int textureBotX,
		int textureBotY, string iconName) {
		// The id is cast to byte, so a value above 255 wraps; 256 would become 0 and take STONE's
		// slot in fromID.
		this.id = (byte)id;
		this.transparent = transparent;
		this.semiTransparent = semiTransparent;
		this.solid = solid;
		this.raycastSolid = raycastSolid;
		this.breakable = breakable;
		this.drawMethod = drawMethod;
		this.height = height;
		this.heightDecimal = height / 16f;
		this.iconName = iconName;
		// Only blocks with height 0 are invisible: AIR and the two tools.
		visible = height > 0;
		opaque = !transparent;
		// Flattened blocks count as opaque underneath even when transparent, as STONE_SLAB does.
		bottomOpaque = opaque || drawMethod == DrawMethod.Flattened;
		// The box is centred on the origin with size (1, heightDecimal, 1): a full block spans
		// ±0.5 on y, and a slab spans ±0.25.
		raycastBounds = new Bounds(Vector3.zero, new Vector3(1, heightDecimal, 1));
		// Blocks that are not solid get an empty array, so they have no collision boxes.
		collisionBounds = solid ? new Bounds[] { raycastBounds } : new Bounds[0];
		// Tile (1, 0) gives a corner of (0.0625, 0.9375), the bottom-left of the second tile in
		// the top row; texturePosXY is then (0.125, 1).
		texturePos = TileCorner(textureX, textureY);
		texturePosX = texturePos + new Vector2(TILE, 0);
		texturePosY = texturePos + new Vector2(0, TILE);
		texturePosXY = texturePos + new Vector2(TILE, TILE);
		textureTopPos = TileCorner(textureTopX, textureTopY);
		textureTopPosX = textureTopPos + new Vector2(TILE, 0);
		textureTopPosY = textureTopPos + new Vector2(0, TILE);
		textureTopPosXY = textureTopPos + new Vector2(TILE, TILE);
		textureBotPos = TileCorner(textureBotX, textureBotY);
		textureBotPosX = textureBotPos + new Vector2(TILE, 0);
		textureBotPosY = textureBotPos + new Vector2(0, TILE);
		textureBotPosXY = textureBotPos + new Vector2(TILE, TILE);
		// Registration comes last, and a later block with the same id replaces the earlier entry.
		fromID[this.id] = this;
	}

	private static Vector2 TileCorner(int x, int y) {
		// Tiles are counted from the top, but v grows upward, so y + 1 finds the tile's lower
		// edge: row 0 gives 0.9375 and row 15 gives 0.
		return new Vector2(x * TILE, 1 - (y + 1) * TILE);
	}

	public virtual void SpecialDraw() {
	}

	public static void Init() {
		//light per face: -x, +x, top, bottom, +z, -z
		float[] light = { 0.8f, 0.8f, 1f, 0.5f, 0.9f, 0.7f };
		for (int face = 0; face < 6; face++) {
			for (int ao = 0; ao < 3; ao++) {
				for (int semi = 0; semi < 2; semi++) {
					// Shade levels 0, 1 and 2 darken by 0%, 25% and 50%. For example, the top face
					// at level 2 gets 0.5, and the bottom face at level 1 gets 0.375.
					float l = light[face] * (1f - ao * 0.25f);
					sideColors[face, ao, semi] = new Color(l, l, l, semi == 1 ? 0.75f : 1f);
				}
			}
		}
	}

	public static void GenerateIcons(GameObject left, GameObject right, GameObject top, GameObject camera) {
		Camera cam = camera.GetComponent<Camera>();
		// A 64 by 64 target with a 24-bit depth buffer, reused for every block.
		RenderTexture renderTexture = new RenderTexture(64, 64, 24);
		cam.targetTexture = renderTexture;
		for (int i = 0; i < fromID.Length; i++) {
			Block block = fromID[i];
			// Empty ids and AIR are skipped, so AIR keeps no icon.
			if (block == null || block == AIR) {
				continue;
			}
			// The uv order follows CubeFace's vertices (0,0), (0,1), (1,0), (1,1). The top face
			// lists X before Y, so its tile is turned relative to the sides.
			left.GetComponent<MeshFilter>().mesh.uv = new Vector2[] { block.texturePos, block.texturePosY, block.texturePosX, block.texturePosXY };
			right.GetComponent<MeshFilter>().mesh.uv = new Vector2[] { block.texturePos, block.texturePosY, block.texturePosX, block.texturePosXY };
			top.GetComponent<MeshFilter>().mesh.uv = new Vector2[] { block.textureTopPos, block.textureTopPosX, block.textureTopPosY, block.textureTopPosXY };
			cam.Render();
			// ReadPixels reads from the active render texture, so it is made active after Render
			// and reset afterwards.
			RenderTexture.active = renderTexture;
			// A new texture for each block, so every sprite keeps its own pixels.
			Texture2D texture = new Texture2D(64, 64);
			texture.ReadPixels(new Rect(0, 0, 64, 64), 0, 0);
			texture.Apply();
			RenderTexture.active = null;
			block.iconSprite = Sprite.Create(texture, new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
		}
		// Clearing the target sends the camera's output back to the screen.
		cam.targetTexture = null;
	}

	//BLOCKS
	public static readonly Block STONE = new Block(0, false, false, true, true, true, DrawMethod.StandardCube, 16, 1, 0, 1, 0, 1, 0, "Stone");
	public static readonly Block AIR = new Block(1, true, false, false, false, false, DrawMethod.StandardCube, 0, 0, 0, 0, 0, 0, 0, "Air") { collectable = false, canUse = false, placeCrushable = true };
	public static readonly Block GRASS = new Block(2, false, false, true, true, true, DrawMethod.StandardCube, 16, 3, 0, 0, 0, 2, 0, "Grass");
	public static readonly Block DIRT = new Block(3, false, false, true, true, true, DrawMethod.StandardCube, 16, 2, 0, 2, 0, 2, 0, "Dirt");
	public static readonly Block SAND = new Block(4, false, false, true, true, true, DrawMethod.StandardCube, 16, 2, 1, 2, 1, 2, 1, "Sand");
	public static readonly Block SNOW_BLOCK = new Block(5, false, false, true, true, true, DrawMethod.StandardCube, 16, 4, 4, 2, 4, 2, 0, "Snow Block");
	/// <summary>
	/// BEDROCK is the only block with breakable set to false.
	/// </summary>
	public static readonly Block BEDROCK = new Block(6, false, false, true, true, false, DrawMethod.StandardCube, 16, 1, 1, 1, 1, 1, 1, "Bedrock");
	public static readonly Block OAK_LOG = new Block(7, false, false, true, true, true, DrawMethod.StandardCube, 16, 4, 1, 5, 1, 5, 1, "Oak Log");
	public static readonly Block OAK_LEAF = new Block(8, true, true, true, true, true, DrawMethod.StandardCube, 16, 4, 3, 4, 3, 4, 3, "Oak Leaves") { instantBreak = true };
	public static readonly Block PINE_LOG = new Block(9, false, false, true, true, true, DrawMethod.StandardCube, 16, 4, 7, 5, 1, 5, 1, "Pine Log");
	public static readonly Block PINE_LEAF = new Block(10, true, true, true, true, true, DrawMethod.StandardCube, 16, 4, 8, 4, 8, 4, 8, "Pine Leaves") { instantBreak = true };
	public static readonly Block CACTUS = new Block(11, false, false, true, true, true, DrawMethod.StandardCube, 16, 6, 4, 5, 4, 7, 4, "Cactus") { canFloat = false };
	public static readonly Block GLASS = new Block(12, true, true, true, true, true, DrawMethod.StandardCube, 16, 1, 3, 1, 3, 1, 3, "Glass");
	public static readonly Block ORE_COPPER = new Block(13, false, false, true, true, true, DrawMethod.StandardCube, 16, 0, 2, 0, 2, 0, 2, "Copper Ore");
	public static readonly Block ORE_IRON = new Block(14, false, false, true, true, true, DrawMethod.StandardCube, 16, 1, 2, 1, 2, 1, 2, "Iron Ore");
	public static readonly Block ORE_GOLD = new Block(15, false, false, true, true, true, DrawMethod.StandardCube, 16, 2, 2, 2, 2, 2, 2, "Gold Ore");
	public static readonly Block ORE_DIAMOND = new Block(16, false, false, true, true, true, DrawMethod.StandardCube, 16, 2, 3, 2, 3, 2, 3, "Diamond Ore");
	/// <summary>
	/// The flowers are not solid, so they get no collision boxes, while raycastSolid stays true.
	/// </summary>
	public static readonly Block ROSE = new BlockDandelion(17, true, false, false, true, true, DrawMethod.Special, 16, 12, 0, 12, 0, 12, 0, "Rose") { canFloat = false, instantBreak = true, placeCrushable = true };
	public static readonly Block DANDELION = new BlockDandelion(18, true, false, false, true, true, DrawMethod.Special, 16, 13, 0, 13, 0, 13, 0, "Dandelion") { canFloat = false, instantBreak = true, placeCrushable = true };
	public static readonly Block STONE_SLAB = new BlockSlab(19, true, false, true, true, true, DrawMethod.Flattened, 8, 5, 0, 6, 0, 6, 0, "Stone Slab");
	/// <summary>
	/// Stairs swap the single box for two: a lower half centred at the origin, and a back upper
	/// half centred at (0, 0.5, 0.5) with size (1, 0.5, 0.5). raycastBounds stays a full cube.
	/// </summary>
	public static readonly Block STONE_STAIRS = new BlockStairs(20, true, false, true, true, true, DrawMethod.StandardCube, 16, 1, 0, 1, 0, 1, 0, "Stone Stairs") {
		collisionBounds = new Bounds[] { new Bounds(Vector3.zero, new Vector3(1, 0.5f, 1)), new Bounds(new Vector3(0, 0.5f, 0.5f), new Vector3(1, 0.5f, 0.5f)) }
	};
	/// <summary>
	/// Tools have height 0, so they are invisible and have no collision.
	/// </summary>
	public static readonly Block PICK_STONE = new Block(21, true, false, false, false, true, DrawMethod.StandardCube, 0, 1, 6, 1, 6, 1, 6, "Stone Pickaxe") { isPickaxe = true, mineSpeed = 0.5f };
	public static readonly Block JETPACK = new Block(22, true, false, false, false, true, DrawMethod.StandardCube, 0, 2, 6, 2, 6, 2, 6, "Jetpack") { canUse = false };
}
