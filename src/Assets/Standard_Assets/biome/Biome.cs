/// <summary>
/// Keeps a table of biomes indexed by id, filled as each biome is constructed, and maps a float
/// value to one of them.
/// </summary>
public class Biome {
    public readonly byte id;
    public readonly float minVal;

    public readonly Block surfaceBlock;

    public readonly Block underBlock;

    public Biome(int id, float minVal, Block surfaceBlock, Block underBlock) {
        this.id = (byte)id;
        this.minVal = minVal;
        this.surfaceBlock = surfaceBlock;
        this.underBlock = underBlock;
        fromID[this.id] = this;
    }


    public static Biome[] fromID = new Biome[256];

    /// <summary>
    /// Returns the first biome, by ascending id, whose minVal is greater than val: 0.5 skips DESERT
    /// (0.2) and gets FOREST (0.8); any val of 1 or more falls through to FOREST.
    /// </summary>
    public static Biome GetBiomeFromVal(float val) {
        for (int i = 0; i < fromID.Length; i++) {
            if (fromID[i] != null && val < fromID[i].minVal)
                return fromID[i];
        }
        return FOREST;
    }

    //BIOMES
    public static readonly Biome DESERT = new Biome(0,0.2f,Block.SAND,Block.SAND);
    public static readonly Biome FOREST = new Biome(1,0.8f,Block.GRASS,Block.DIRT);
    public static readonly Biome FROZEN = new Biome(2,1f,Block.SNOW_BLOCK,Block.DIRT);
}
