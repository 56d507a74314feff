/// <summary>
/// Declares a Block subtype with no state of its own: its constructor forwards all its arguments to
/// the Block constructor, and SpecialDraw passes this block to MiniChunk.DrawCross to draw it.
/// </summary>
public class BlockDandelion : Block {
    public BlockDandelion(int id, bool transparent, bool solid, bool semiTransparent, bool raycastSolid, bool breakable,
        DrawMethod drawMethod, int height, int textureX, int textureY, int textureTopX, int textureTopY, int textureBotX, 
        int textureBotY, string iconName)
        : base(id, transparent, semiTransparent, solid, raycastSolid, breakable, drawMethod, height, textureX, textureY,
        textureTopX, textureTopY, textureBotX,
            textureBotY, iconName) {
    }
    
    public override void SpecialDraw() {
        MiniChunk.DrawCross(this);
    }
}
