/// <summary>
/// Declares a Block subtype that adds no fields: the constructor forwards all its arguments to the
/// Block constructor, and SpecialDraw is overridden to do nothing.
/// </summary>
public class BlockSlab : Block {
    public BlockSlab(int id, bool transparent, bool semiTransparent, bool solid, bool raycastSolid, bool breakable,
        DrawMethod drawMethod, int height, int textureX, int textureY, int textureTopX, int textureTopY, int textureBotX,
        int textureBotY, string iconName)
        : base(id, transparent, semiTransparent, solid, raycastSolid, breakable, drawMethod, height, textureX, textureY,
        textureTopX, textureTopY, textureBotX,
            textureBotY, iconName) {
    }

    public override void SpecialDraw() { }
}
