/*
 * Builds a Unity mesh for one 8×8×8 block section of a Chunk. BuildFaces walks every block in the
 * section, checks the neighbouring blocks to find exposed faces, and appends four vertices, UVs
 * and ambient-occlusion-shaded colours plus six indices for each exposed face. All instances share
 * static scratch buffers, loop offsets and write cursors, so one build runs at a time. DrawCross
 * reads ix/iy/iz and appends at indexVerts/indexTrigs, so it only places geometry correctly while
 * BuildFaces has set them. At the end the used prefix of each buffer is copied into a fresh Mesh.
 */
using System;
using UnityEngine;

public class MiniChunk {
	public static readonly int miniChunkSize=8;
	/// <summary>
	/// Number of sections along one horizontal chunk axis. This is integer division, so it assumes
	/// Chunk.chunkWidth is a multiple of 8.
	/// </summary>
	public static readonly int miniHorzmax=Chunk.chunkWidth/miniChunkSize;
	public static readonly int miniVertmax=Chunk.chunkHeight/miniChunkSize;
	/// <summary>
	/// Sections in one horizontal layer of a chunk: one per (x,z) pair, hence horzmax squared.
	/// </summary>
	public static readonly int miniChunkColumnsPerChunk=miniHorzmax*miniHorzmax;

	public Chunk chunk;
	/// <summary>
	/// World coordinate of the section's first block; BuildFaces derives each block's world
	/// position as worldX+ix, and likewise for y and z.
	/// </summary>
	public int worldX;
	public int worldY;
	public int worldZ;
	/// <summary>
	/// Section index inside its chunk along each axis; multiplying by miniChunkSize gives the
	/// chunk-local start of the section.
	/// </summary>
	public int miniX;
	public int miniY;
	public int miniZ;
	/// <summary>
	/// Write cursors into the static buffers. BuildFaces resets them to zero, each face adds 4
	/// vertices and 6 indices, and DrawCross adds 8 and 24.
	/// </summary>
	public static int indexTrigs;
	public static int indexVerts;
	public Mesh mesh;

	/// <summary>
	/// Offset (0..7) of the block currently being meshed. It is static so DrawCross can read it,
	/// and vertex positions are built from it, so meshes are local to the section's corner.
	/// </summary>
	public static int ix;
	public static int iy;
	public static int iz;

	/// <summary>
	/// World coordinates of the current block, used for neighbour lookups through World when the
	/// block lies on a chunk edge.
	/// </summary>
	public static int wx;
	public static int wy;
	public static int wz;

	/// <summary>
	/// Chunk-local coordinates of the current block, used to index chunk.blocks directly.
	/// </summary>
	public static int cx;
	public static int cy;
	public static int cz;

	public static Chunk currentChunk;

	/// <summary>
	/// Shared scratch capacity. A section holds 512 blocks × 6 faces × 4 vertices = 12288 vertices
	/// and 512 × 6 × 6 = 18432 indices, so both arrays hold twice that worst case. colors and uv
	/// use the vertex length so one index addresses all three.
	/// </summary>
	static Vector3[] verts=new Vector3[24576];
	static int[] trigs=new int[36864];
	static Color32[] colors=new Color32[verts.Length];
	static Vector2[] uv=new Vector2[verts.Length];

	public MiniChunk(int worldX,int worldY,int worldZ,int miniX,int miniY,int miniZ,Chunk chunk){
		this.worldX=worldX;
		this.worldY=worldY;
		this.worldZ=worldZ;
		this.miniX=miniX;
		this.miniY=miniY;
		this.miniZ=miniZ;
		this.chunk=chunk;
	}

	/// <summary>
	/// Exposure flags for the block being meshed, overwritten for every visible block.
	/// </summary>
	static bool drawTop;
	static bool drawBottom;
	static bool drawLeft;
	static bool drawRight;
	static bool drawBack;
	static bool drawFront;

	/// <summary>
	/// Returns true when at least one triangle was produced. The mesh field is replaced by a new
	/// Mesh in either case.
	/// </summary>
	public bool BuildFaces(){
		indexTrigs=0;
		indexVerts=0;
		Block blockTop;
		Block blockBottom;
		Block blockLeft;
		Block blockRight;
		Block blockBack;
		Block blockFront;
		// Chunk-local origin of this section; for example, miniX=1 gives xStart=8, so cx runs
		// 8..15.
		int xStart=miniX*MiniChunk.miniChunkSize;
		int yStart=miniY*MiniChunk.miniChunkSize;
		int zStart=miniZ*MiniChunk.miniChunkSize;
		for(ix=0;ix<MiniChunk.miniChunkSize;ix++){
			wx=worldX+ix;
			cx=xStart+ix;
			bool onChunkBorderX=cx==0 || cx==Chunk.chunkWidth-1;
			for(iz=0;iz<MiniChunk.miniChunkSize;iz++){
				wz=worldZ+iz;
				cz=zStart+iz;
				bool onChunkBorderZ=cz==0 || cz==Chunk.chunkWidth-1;
				for(iy=0;iy<MiniChunk.miniChunkSize;iy++){
					wy=worldY+iy;
					cy=yStart+iy;
					bool onChunkBorderY=cy==0 || cy==Chunk.chunkHeight-1;
					// A block on any chunk edge, including only the top or bottom layer, sends all
					// lateral neighbour and AO lookups through World. On an x or z edge, cx±1 or
					// cz±1 would be -1 or chunkWidth and fall outside chunk.blocks.
					bool onAnyBorder = onChunkBorderX || onChunkBorderY || onChunkBorderZ;
					// Block IDs stored in the chunk are resolved through the Block.fromID table.
					Block thisBlock=Block.fromID[chunk.blocks[cx,cy,cz]];
					if(thisBlock.visible){
						// Special blocks skip neighbour checks and cube faces entirely. The static
						// offsets and write cursors are left as they are for SpecialDraw to use.
						if(thisBlock.drawMethod==DrawMethod.Special){
							thisBlock.SpecialDraw();
							continue;
						}
						// Vertical neighbours always go through chunk.GetBlock, even on the top or
						// bottom layer.
						blockBottom=chunk.GetBlock(cx,cy-1,cz);
						blockTop=chunk.GetBlock(cx,cy+1,cz);
						// In this code "Right" is the -x neighbour, "Left" is +x, "Front" is -z
						// and "Back" is +z. The sideColors face indices below follow the same
						// naming.
						blockRight=onAnyBorder ? World.GetBlock(wx-1,wy,wz) : Block.fromID[chunk.blocks[cx-1,cy,cz]];
						blockLeft=onAnyBorder ? World.GetBlock(wx+1,wy,wz) : Block.fromID[chunk.blocks[cx+1,cy,cz]];
						blockFront=onAnyBorder ? World.GetBlock(wx,wy,wz-1) : Block.fromID[chunk.blocks[cx,cy,cz-1]];
						blockBack=onAnyBorder ? World.GetBlock(wx,wy,wz+1) : Block.fromID[chunk.blocks[cx,cy,cz+1]];
						// A flattened block always shows its top. A side is shown only where the
						// neighbour is lower, so a neighbour of equal or greater height hides it.
						if(thisBlock.drawMethod==DrawMethod.Flattened){
							drawTop=true;
							drawLeft=blockLeft.height<thisBlock.height;
							drawRight=blockRight.height<thisBlock.height;
							drawBack=blockBack.height<thisBlock.height;
							drawFront=blockFront.height<thisBlock.height;
						}
						else{
							// For other blocks, a face is exposed only when the block on that side
							// is transparent.
							drawTop=blockTop.transparent;
							drawLeft=blockLeft.transparent;
							drawRight=blockRight.transparent;
							drawBack=blockBack.transparent;
							drawFront=blockFront.transparent;
						}
						// The bottom face uses the transparency test for every draw method.
						drawBottom=blockBottom.transparent;
						// When no face is exposed, the block adds nothing and the corner and AO
						// work is skipped.
						if(!(drawTop || drawBottom || drawLeft || drawRight || drawBack || drawFront)){
							continue;
						}
						Vector3 p1;
						Vector3 p2;
						Vector3 p3;
						Vector3 p4;
						Vector3 p5;
						Vector3 p6;
						Vector3 p7;
						Vector3 p8;
						int ao1;
						int ao2;
						int ao3;
						int ao4;
						// semi selects the third index of Block.sideColors, giving separate colour
						// sets for semi-transparent blocks.
						int semi=thisBlock.semiTransparent ? 1 : 0;
						// The corners are numbered so that p(n) has x, y and z offsets equal to
						// the bits of n-1 (x=4, y=2, z=1). Any method other than StandardCube
						// lowers the top four corners to heightDecimal.
						if(thisBlock.drawMethod==DrawMethod.StandardCube){
							p1=new Vector3(ix,iy,iz);
							p2=new Vector3(ix,iy,iz+1);
							p3=new Vector3(ix,iy+1,iz);
							p4=new Vector3(ix,iy+1,iz+1);
							p5=new Vector3(ix+1,iy,iz);
							p6=new Vector3(ix+1,iy,iz+1);
							p7=new Vector3(ix+1,iy+1,iz);
							p8=new Vector3(ix+1,iy+1,iz+1);
						}
						else{
							p1=new Vector3(ix,iy,iz);
							p2=new Vector3(ix,iy,iz+1);
							p3=new Vector3(ix,iy+thisBlock.heightDecimal,iz);
							p4=new Vector3(ix,iy+thisBlock.heightDecimal,iz+1);
							p5=new Vector3(ix+1,iy,iz);
							p6=new Vector3(ix+1,iy,iz+1);
							p7=new Vector3(ix+1,iy+thisBlock.heightDecimal,iz);
							p8=new Vector3(ix+1,iy+thisBlock.heightDecimal,iz+1);
						}
						// Top quad order is p3 (x,z), p7 (x+1,z), p4 (x,z+1), p8 (x+1,z+1). Each
						// ao value comes from the two edge neighbours and the diagonal block that
						// meet at that corner.
						if(drawTop){
							verts[indexVerts]=p3;
							verts[indexVerts+1]=p7;
							verts[indexVerts+2]=p4;
							verts[indexVerts+3]=p8;
							uv[indexVerts]=thisBlock.textureTopPos;
							uv[indexVerts+1]=thisBlock.textureTopPosX;
							uv[indexVerts+2]=thisBlock.textureTopPosY;
							uv[indexVerts+3]=thisBlock.textureTopPosXY;
							// Full cubes sample the layer above. Flattened blocks sample their own
							// layer because their top sits at iy+heightDecimal inside the cell.
							if(thisBlock.drawMethod!=DrawMethod.Flattened){
								ao1=onAnyBorder ? AO2(World.AO(wx-1,wy+1,wz),World.AO(wx,wy+1,wz-1),World.AO(wx-1,wy+1,wz-1)) : AO2(chunk.GetBlock(cx-1,cy+1,cz),chunk.GetBlock(cx,cy+1,cz-1),chunk.GetBlock(cx-1,cy+1,cz-1));
								ao2=onAnyBorder ? AO2(World.AO(wx+1,wy+1,wz),World.AO(wx,wy+1,wz-1),World.AO(wx+1,wy+1,wz-1)) : AO2(chunk.GetBlock(cx+1,cy+1,cz),chunk.GetBlock(cx,cy+1,cz-1),chunk.GetBlock(cx+1,cy+1,cz-1));
								ao3=onAnyBorder ? AO2(World.AO(wx-1,wy+1,wz),World.AO(wx,wy+1,wz+1),World.AO(wx-1,wy+1,wz+1)) : AO2(chunk.GetBlock(cx-1,cy+1,cz),chunk.GetBlock(cx,cy+1,cz+1),chunk.GetBlock(cx-1,cy+1,cz+1));
								ao4=onAnyBorder ? AO2(World.AO(wx+1,wy+1,wz),World.AO(wx,wy+1,wz+1),World.AO(wx+1,wy+1,wz+1)) : AO2(chunk.GetBlock(cx+1,cy+1,cz),chunk.GetBlock(cx,cy+1,cz+1),chunk.GetBlock(cx+1,cy+1,cz+1));
							}
							else{
								ao1=onAnyBorder ? AO2(World.AO(wx-1,wy,wz),World.AO(wx,wy,wz-1),World.AO(wx-1,wy,wz-1)) : AO2(chunk.GetBlock(cx-1,cy,cz),chunk.GetBlock(cx,cy,cz-1),chunk.GetBlock(cx-1,cy,cz-1));
								ao2=onAnyBorder ? AO2(World.AO(wx+1,wy,wz),World.AO(wx,wy,wz-1),World.AO(wx+1,wy,wz-1)) : AO2(chunk.GetBlock(cx+1,cy,cz),chunk.GetBlock(cx,cy,cz-1),chunk.GetBlock(cx+1,cy,cz-1));
								ao3=onAnyBorder ? AO2(World.AO(wx-1,wy,wz),World.AO(wx,wy,wz+1),World.AO(wx-1,wy,wz+1)) : AO2(chunk.GetBlock(cx-1,cy,cz),chunk.GetBlock(cx,cy,cz+1),chunk.GetBlock(cx-1,cy,cz+1));
								ao4=onAnyBorder ? AO2(World.AO(wx+1,wy,wz),World.AO(wx,wy,wz+1),World.AO(wx+1,wy,wz+1)) : AO2(chunk.GetBlock(cx+1,cy,cz),chunk.GetBlock(cx,cy,cz+1),chunk.GetBlock(cx+1,cy,cz+1));
							}
							colors[indexVerts]=Block.sideColors[2,ao1,semi];
							colors[indexVerts+1]=Block.sideColors[2,ao2,semi];
							colors[indexVerts+2]=Block.sideColors[2,ao3,semi];
							colors[indexVerts+3]=Block.sideColors[2,ao4,semi];
							//Choose the triangulation with the best interpolation
							if(ao1+ao4>ao2+ao3){
								// Both triangles share the edge between vertices 1 and 2. For
								// example, ao1=2, ao4=1 and ao2=ao3=0 give 3>0, so the triangles
								// are (1,0,2) and (1,2,3). Otherwise they share the edge between
								// vertices 0 and 3.
								trigs[indexTrigs]=indexVerts+1;
								trigs[indexTrigs+1]=indexVerts;
								trigs[indexTrigs+2]=indexVerts+2;
								trigs[indexTrigs+3]=indexVerts+1;
								trigs[indexTrigs+4]=indexVerts+2;
								trigs[indexTrigs+5]=indexVerts+3;
							}
							else{
								trigs[indexTrigs]=indexVerts;
								trigs[indexTrigs+1]=indexVerts+3;
								trigs[indexTrigs+2]=indexVerts+1;
								trigs[indexTrigs+3]=indexVerts;
								trigs[indexTrigs+4]=indexVerts+2;
								trigs[indexTrigs+5]=indexVerts+3;
							}
							// Cursors advance only after all four vertices and six indices are
							// written, so the next face starts after this one.
							indexTrigs+=6;
							indexVerts+=4;
						}
						// The bottom quad uses the four corners at iy and samples AO one layer
						// below. Its windings are the reverse of the top so the face points down.
						if(drawBottom){
							verts[indexVerts]=p1;
							verts[indexVerts+1]=p5;
							verts[indexVerts+2]=p2;
							verts[indexVerts+3]=p6;
							uv[indexVerts]=thisBlock.textureBotPos;
							uv[indexVerts+1]=thisBlock.textureBotPosX;
							uv[indexVerts+2]=thisBlock.textureBotPosY;
							uv[indexVerts+3]=thisBlock.textureBotPosXY;
							ao1=onAnyBorder ? AO2(World.AO(wx-1,wy-1,wz),World.AO(wx,wy-1,wz-1),World.AO(wx-1,wy-1,wz-1)) : AO2(chunk.GetBlock(cx-1,cy-1,cz),chunk.GetBlock(cx,cy-1,cz-1),chunk.GetBlock(cx-1,cy-1,cz-1));
							ao2=onAnyBorder ? AO2(World.AO(wx+1,wy-1,wz),World.AO(wx,wy-1,wz-1),World.AO(wx+1,wy-1,wz-1)) : AO2(chunk.GetBlock(cx+1,cy-1,cz),chunk.GetBlock(cx,cy-1,cz-1),chunk.GetBlock(cx+1,cy-1,cz-1));
							ao3=onAnyBorder ? AO2(World.AO(wx-1,wy-1,wz),World.AO(wx,wy-1,wz+1),World.AO(wx-1,wy-1,wz+1)) : AO2(chunk.GetBlock(cx-1,cy-1,cz),chunk.GetBlock(cx,cy-1,cz+1),chunk.GetBlock(cx-1,cy-1,cz+1));
							ao4=onAnyBorder ? AO2(World.AO(wx+1,wy-1,wz),World.AO(wx,wy-1,wz+1),World.AO(wx+1,wy-1,wz+1)) : AO2(chunk.GetBlock(cx+1,cy-1,cz),chunk.GetBlock(cx,cy-1,cz+1),chunk.GetBlock(cx+1,cy-1,cz+1));
							colors[indexVerts]=Block.sideColors[3,ao1,semi];
							colors[indexVerts+1]=Block.sideColors[3,ao2,semi];
							colors[indexVerts+2]=Block.sideColors[3,ao3,semi];
							colors[indexVerts+3]=Block.sideColors[3,ao4,semi];
							if(ao1+ao4>ao2+ao3){
								trigs[indexTrigs]=indexVerts+1;
								trigs[indexTrigs+1]=indexVerts+3;
								trigs[indexTrigs+2]=indexVerts+2;
								trigs[indexTrigs+3]=indexVerts+1;
								trigs[indexTrigs+4]=indexVerts+2;
								trigs[indexTrigs+5]=indexVerts;
							}
							else{
								trigs[indexTrigs]=indexVerts;
								trigs[indexTrigs+1]=indexVerts+1;
								trigs[indexTrigs+2]=indexVerts+3;
								trigs[indexTrigs+3]=indexVerts;
								trigs[indexTrigs+4]=indexVerts+3;
								trigs[indexTrigs+5]=indexVerts+2;
							}
							indexTrigs+=6;
							indexVerts+=4;
						}
						// The -x face lies in the x=ix plane. AO samples the column at x-1, and
						// the colour uses face index 0.
						if(drawRight){
							verts[indexVerts]=p1;
							verts[indexVerts+1]=p3;
							verts[indexVerts+2]=p2;
							verts[indexVerts+3]=p4;
							uv[indexVerts]=thisBlock.texturePos;
							uv[indexVerts+1]=thisBlock.texturePosY;
							uv[indexVerts+2]=thisBlock.texturePosX;
							uv[indexVerts+3]=thisBlock.texturePosXY;
							ao1=onAnyBorder ? AO2(World.AO(wx-1,wy-1,wz),World.AO(wx-1,wy,wz-1),World.AO(wx-1,wy-1,wz-1)) : AO2(chunk.GetBlock(cx-1,cy-1,cz),chunk.GetBlock(cx-1,cy,cz-1),chunk.GetBlock(cx-1,cy-1,cz-1));
							ao2=onAnyBorder ? AO2(World.AO(wx-1,wy+1,wz),World.AO(wx-1,wy,wz-1),World.AO(wx-1,wy+1,wz-1)) : AO2(chunk.GetBlock(cx-1,cy+1,cz),chunk.GetBlock(cx-1,cy,cz-1),chunk.GetBlock(cx-1,cy+1,cz-1));
							ao3=onAnyBorder ? AO2(World.AO(wx-1,wy-1,wz),World.AO(wx-1,wy,wz+1),World.AO(wx-1,wy-1,wz+1)) : AO2(chunk.GetBlock(cx-1,cy-1,cz),chunk.GetBlock(cx-1,cy,cz+1),chunk.GetBlock(cx-1,cy-1,cz+1));
							ao4=onAnyBorder ? AO2(World.AO(wx-1,wy+1,wz),World.AO(wx-1,wy,wz+1),World.AO(wx-1,wy+1,wz+1)) : AO2(chunk.GetBlock(cx-1,cy+1,cz),chunk.GetBlock(cx-1,cy,cz+1),chunk.GetBlock(cx-1,cy+1,cz+1));
							colors[indexVerts]=Block.sideColors[0,ao1,semi];
							colors[indexVerts+1]=Block.sideColors[0,ao2,semi];
							colors[indexVerts+2]=Block.sideColors[0,ao3,semi];
							colors[indexVerts+3]=Block.sideColors[0,ao4,semi];
							if(ao1+ao4>ao2+ao3){
								trigs[indexTrigs]=indexVerts+2;
								trigs[indexTrigs+1]=indexVerts+3;
								trigs[indexTrigs+2]=indexVerts+1;
								trigs[indexTrigs+3]=indexVerts;
								trigs[indexTrigs+4]=indexVerts+2;
								trigs[indexTrigs+5]=indexVerts+1;
							}
							else{
								trigs[indexTrigs]=indexVerts+3;
								trigs[indexTrigs+1]=indexVerts+1;
								trigs[indexTrigs+2]=indexVerts;
								trigs[indexTrigs+3]=indexVerts+2;
								trigs[indexTrigs+4]=indexVerts+3;
								trigs[indexTrigs+5]=indexVerts;
							}
							indexTrigs+=6;
							indexVerts+=4;
						}
						// The +x face lies in the ix+1 plane. AO samples x+1, it uses face index
						// 1, and its windings mirror the -x face.
						if(drawLeft){
							verts[indexVerts]=p5;
							verts[indexVerts+1]=p7;
							verts[indexVerts+2]=p6;
							verts[indexVerts+3]=p8;
							uv[indexVerts]=thisBlock.texturePos;
							uv[indexVerts+1]=thisBlock.texturePosY;
							uv[indexVerts+2]=thisBlock.texturePosX;
							uv[indexVerts+3]=thisBlock.texturePosXY;
							ao1=onAnyBorder ? AO2(World.AO(wx+1,wy-1,wz),World.AO(wx+1,wy,wz-1),World.AO(wx+1,wy-1,wz-1)) : AO2(chunk.GetBlock(cx+1,cy-1,cz),chunk.GetBlock(cx+1,cy,cz-1),chunk.GetBlock(cx+1,cy-1,cz-1));
							ao2=onAnyBorder ? AO2(World.AO(wx+1,wy+1,wz),World.AO(wx+1,wy,wz-1),World.AO(wx+1,wy+1,wz-1)) : AO2(chunk.GetBlock(cx+1,cy+1,cz),chunk.GetBlock(cx+1,cy,cz-1),chunk.GetBlock(cx+1,cy+1,cz-1));
							ao3=onAnyBorder ? AO2(World.AO(wx+1,wy-1,wz),World.AO(wx+1,wy,wz+1),World.AO(wx+1,wy-1,wz+1)) : AO2(chunk.GetBlock(cx+1,cy-1,cz),chunk.GetBlock(cx+1,cy,cz+1),chunk.GetBlock(cx+1,cy-1,cz+1));
							ao4=onAnyBorder ? AO2(World.AO(wx+1,wy+1,wz),World.AO(wx+1,wy,wz+1),World.AO(wx+1,wy+1,wz+1)) : AO2(chunk.GetBlock(cx+1,cy+1,cz),chunk.GetBlock(cx+1,cy,cz+1),chunk.GetBlock(cx+1,cy+1,cz+1));
							colors[indexVerts]=Block.sideColors[1,ao1,semi];
							colors[indexVerts+1]=Block.sideColors[1,ao2,semi];
							colors[indexVerts+2]=Block.sideColors[1,ao3,semi];
							colors[indexVerts+3]=Block.sideColors[1,ao4,semi];
							if(ao1+ao4>ao2+ao3){
								trigs[indexTrigs]=indexVerts+1;
								trigs[indexTrigs+1]=indexVerts+3;
								trigs[indexTrigs+2]=indexVerts+2;
								trigs[indexTrigs+3]=indexVerts+1;
								trigs[indexTrigs+4]=indexVerts+2;
								trigs[indexTrigs+5]=indexVerts;
							}
							else{
								trigs[indexTrigs]=indexVerts;
								trigs[indexTrigs+1]=indexVerts+1;
								trigs[indexTrigs+2]=indexVerts+3;
								trigs[indexTrigs+3]=indexVerts;
								trigs[indexTrigs+4]=indexVerts+3;
								trigs[indexTrigs+5]=indexVerts+2;
							}
							indexTrigs+=6;
							indexVerts+=4;
						}
						// The +z face lies in the iz+1 plane. AO samples the ring at z+1, and the
						// colour uses face index 4.
						if(drawBack){
							verts[indexVerts]=p2;
							verts[indexVerts+1]=p4;
							verts[indexVerts+2]=p6;
							verts[indexVerts+3]=p8;
							uv[indexVerts]=thisBlock.texturePos;
							uv[indexVerts+1]=thisBlock.texturePosY;
							uv[indexVerts+2]=thisBlock.texturePosX;
							uv[indexVerts+3]=thisBlock.texturePosXY;
							ao1=onAnyBorder ? AO2(World.AO(wx-1,wy,wz+1),World.AO(wx,wy-1,wz+1),World.AO(wx-1,wy-1,wz+1)) : AO2(chunk.GetBlock(cx-1,cy,cz+1),chunk.GetBlock(cx,cy-1,cz+1),chunk.GetBlock(cx-1,cy-1,cz+1));
							ao2=onAnyBorder ? AO2(World.AO(wx-1,wy,wz+1),World.AO(wx,wy+1,wz+1),World.AO(wx-1,wy+1,wz+1)) : AO2(chunk.GetBlock(cx-1,cy,cz+1),chunk.GetBlock(cx,cy+1,cz+1),chunk.GetBlock(cx-1,cy+1,cz+1));
							ao3=onAnyBorder ? AO2(World.AO(wx+1,wy,wz+1),World.AO(wx,wy-1,wz+1),World.AO(wx+1,wy-1,wz+1)) : AO2(chunk.GetBlock(cx+1,cy,cz+1),chunk.GetBlock(cx,cy-1,cz+1),chunk.GetBlock(cx+1,cy-1,cz+1));
							ao4=onAnyBorder ? AO2(World.AO(wx+1,wy,wz+1),World.AO(wx,wy+1,wz+1),World.AO(wx+1,wy+1,wz+1)) : AO2(chunk.GetBlock(cx+1,cy,cz+1),chunk.GetBlock(cx,cy+1,cz+1),chunk.GetBlock(cx+1,cy+1,cz+1));
							colors[indexVerts]=Block.sideColors[4,ao1,semi];
							colors[indexVerts+1]=Block.sideColors[4,ao2,semi];
							colors[indexVerts+2]=Block.sideColors[4,ao3,semi];
							colors[indexVerts+3]=Block.sideColors[4,ao4,semi];
							if(ao1+ao4>ao2+ao3){
								trigs[indexTrigs]=indexVerts+1;
								trigs[indexTrigs+1]=indexVerts;
								trigs[indexTrigs+2]=indexVerts+2;
								trigs[indexTrigs+3]=indexVerts+1;
								trigs[indexTrigs+4]=indexVerts+2;
								trigs[indexTrigs+5]=indexVerts+3;
							}
							else{
								trigs[indexTrigs]=indexVerts;
								trigs[indexTrigs+1]=indexVerts+3;
								trigs[indexTrigs+2]=indexVerts+1;
								trigs[indexTrigs+3]=indexVerts;
								trigs[indexTrigs+4]=indexVerts+2;
								trigs[indexTrigs+5]=indexVerts+3;
							}
							indexTrigs+=6;
							indexVerts+=4;
						}
						// The -z face lies in the iz plane. AO samples z-1 and uses face index 5;
						// its vertex order differs from the +z face, which flips its facing.
						if(drawFront){
							verts[indexVerts]=p1;
							verts[indexVerts+1]=p5;
							verts[indexVerts+2]=p3;
							verts[indexVerts+3]=p7;
							uv[indexVerts]=thisBlock.texturePos;
							uv[indexVerts+1]=thisBlock.texturePosX;
							uv[indexVerts+2]=thisBlock.texturePosY;
							uv[indexVerts+3]=thisBlock.texturePosXY;
							ao1=onAnyBorder ? AO2(World.AO(wx,wy-1,wz-1),World.AO(wx-1,wy,wz-1),World.AO(wx-1,wy-1,wz-1)) : AO2(chunk.GetBlock(cx,cy-1,cz-1),chunk.GetBlock(cx-1,cy,cz-1),chunk.GetBlock(cx-1,cy-1,cz-1));
							ao2=onAnyBorder ? AO2(World.AO(wx,wy-1,wz-1),World.AO(wx+1,wy,wz-1),World.AO(wx+1,wy-1,wz-1)) : AO2(chunk.GetBlock(cx,cy-1,cz-1),chunk.GetBlock(cx+1,cy,cz-1),chunk.GetBlock(cx+1,cy-1,cz-1));
							ao3=onAnyBorder ? AO2(World.AO(wx,wy+1,wz-1),World.AO(wx-1,wy,wz-1),World.AO(wx-1,wy+1,wz-1)) : AO2(chunk.GetBlock(cx,cy+1,cz-1),chunk.GetBlock(cx-1,cy,cz-1),chunk.GetBlock(cx-1,cy+1,cz-1));
							ao4=onAnyBorder ? AO2(World.AO(wx,wy+1,wz-1),World.AO(wx+1,wy,wz-1),World.AO(wx+1,wy+1,wz-1)) : AO2(chunk.GetBlock(cx,cy+1,cz-1),chunk.GetBlock(cx+1,cy,cz-1),chunk.GetBlock(cx+1,cy+1,cz-1));
							colors[indexVerts]=Block.sideColors[5,ao1,semi];
							colors[indexVerts+1]=Block.sideColors[5,ao2,semi];
							colors[indexVerts+2]=Block.sideColors[5,ao3,semi];
							colors[indexVerts+3]=Block.sideColors[5,ao4,semi];
							if(ao1+ao4>ao2+ao3){
								trigs[indexTrigs]=indexVerts+1;
								trigs[indexTrigs+1]=indexVerts;
								trigs[indexTrigs+2]=indexVerts+2;
								trigs[indexTrigs+3]=indexVerts+1;
								trigs[indexTrigs+4]=indexVerts+2;
								trigs[indexTrigs+5]=indexVerts+3;
							}
							else{
								trigs[indexTrigs]=indexVerts;
								trigs[indexTrigs+1]=indexVerts+3;
								trigs[indexTrigs+2]=indexVerts+1;
								trigs[indexTrigs+3]=indexVerts;
								trigs[indexTrigs+4]=indexVerts+2;
								trigs[indexTrigs+5]=indexVerts+3;
							}
							indexTrigs+=6;
							indexVerts+=4;
						}
					}
				}
			}
		}
		// Only the used prefix of each shared buffer is copied. Mesh arrays take their vertex and
		// index counts from their lengths, and the buffers still hold data from earlier builds
		// past the cursors.
		mesh=new Mesh();
		Vector3[] vecs=new Vector3[indexVerts];
		Array.Copy(verts,vecs,indexVerts);
		mesh.vertices=vecs;
		int[] trs=new int[indexTrigs];
		Array.Copy(trigs,trs,indexTrigs);
		mesh.triangles=trs;
		Color32[] cs=new Color32[indexVerts];
		Array.Copy(colors,cs,indexVerts);
		mesh.colors32=cs;
		Vector2[] vs=new Vector2[indexVerts];
		Array.Copy(uv,vs,indexVerts);
		mesh.uv=vs;

		// An empty section still gets an empty Mesh but reports false.
		if(indexTrigs>0){
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds two crossed vertical quads filling the current cell, using the static ix/iy/iz and
	/// write cursors that BuildFaces sets.
	/// </summary>
	public static void DrawCross(Block b){
		Vector3 p1=new Vector3(ix,iy,iz);
		Vector3 p2=new Vector3(ix,iy,iz+1);
		Vector3 p3=new Vector3(ix,iy+1,iz);
		Vector3 p4=new Vector3(ix,iy+1,iz+1);
		Vector3 p5=new Vector3(ix+1,iy,iz);
		Vector3 p6=new Vector3(ix+1,iy,iz+1);
		Vector3 p7=new Vector3(ix+1,iy+1,iz);
		Vector3 p8=new Vector3(ix+1,iy+1,iz+1);
		// First plane runs diagonally from corner (x,z) to (x+1,z+1).
		verts[indexVerts]=p1;
		verts[indexVerts+1]=p3;
		verts[indexVerts+2]=p6;
		verts[indexVerts+3]=p8;
		uv[indexVerts]=b.texturePos;
		uv[indexVerts+1]=b.texturePosY;
		uv[indexVerts+2]=b.texturePosX;
		uv[indexVerts+3]=b.texturePosXY;

		// Second plane runs along the other diagonal, from (x+1,z) to (x,z+1).
		verts[indexVerts+4]=p5;
		verts[indexVerts+5]=p7;
		verts[indexVerts+6]=p2;
		verts[indexVerts+7]=p4;
		uv[indexVerts+4]=b.texturePos;
		uv[indexVerts+5]=b.texturePosY;
		uv[indexVerts+6]=b.texturePosX;
		uv[indexVerts+7]=b.texturePosXY;

		// Cross geometry gets plain white vertex colours, with no AO or face shading.
		colors[indexVerts]=Color.white;
		colors[indexVerts+1]=Color.white;
		colors[indexVerts+2]=Color.white;
		colors[indexVerts+3]=Color.white;
		colors[indexVerts+4]=Color.white;
		colors[indexVerts+5]=Color.white;
		colors[indexVerts+6]=Color.white;
		colors[indexVerts+7]=Color.white;

		// Each plane gets its two triangles twice with opposite windings, so it shows from both
		// sides. This gives 24 indices for two quads.
		trigs[indexTrigs]=indexVerts+2;
		trigs[indexTrigs+1]=indexVerts+3;
		trigs[indexTrigs+2]=indexVerts+1;
		trigs[indexTrigs+3]=indexVerts;
		trigs[indexTrigs+4]=indexVerts+2;
		trigs[indexTrigs+5]=indexVerts+1;

		trigs[indexTrigs+6]=indexVerts+2;
		trigs[indexTrigs+7]=indexVerts+1;
		trigs[indexTrigs+8]=indexVerts+3;
		trigs[indexTrigs+9]=indexVerts;
		trigs[indexTrigs+10]=indexVerts+1;
		trigs[indexTrigs+11]=indexVerts+2;

		trigs[indexTrigs+12]=indexVerts+6;
		trigs[indexTrigs+13]=indexVerts+7;
		trigs[indexTrigs+14]=indexVerts+5;
		trigs[indexTrigs+15]=indexVerts+4;
		trigs[indexTrigs+16]=indexVerts+6;
		trigs[indexTrigs+17]=indexVerts+5;

		trigs[indexTrigs+18]=indexVerts+6;
		trigs[indexTrigs+19]=indexVerts+5;
		trigs[indexTrigs+20]=indexVerts+7;
		trigs[indexTrigs+21]=indexVerts+4;
		trigs[indexTrigs+22]=indexVerts+5;
		trigs[indexTrigs+23]=indexVerts+6;

		indexVerts+=8;
		indexTrigs+=24;
	}

	/// <summary>
	/// Corner occlusion level from 0 to 2. Two opaque edge neighbours give 2 regardless of the
	/// diagonal; one opaque neighbour, or only the diagonal, gives 1. For example, side1 false,
	/// side2 false and corner true give 1.
	/// </summary>
	static int AO2(bool side1,bool side2,bool corner){
		if(side1 && side2){
			return 2;
		}
		if(side1 || side2 || corner){
			return 1;
		}
		return 0;
	}

	/// <summary>
	/// Returns 2 when both sides are opaque or outface is set; otherwise it counts opaque inputs.
	/// Since both sides cannot then be true, the result stays within 0..2. For example, side1 and
	/// corner true give 2, where AO2 would give 1.
	/// </summary>
	static int AO2Flattened(bool side1,bool side2,bool corner,bool outface){
		if((side1 && side2) || outface){
			return 2;
		}
		return (side1 ? 1 : 0)+(side2 ? 1 : 0)+(corner ? 1 : 0);
	}

	/// <summary>
	/// Block overload: only each block's opaque flag takes part.
	/// </summary>
	static int AO2(Block side1,Block side2,Block corner){
		return AO2(side1.opaque,side2.opaque,corner.opaque);
	}

	/// <summary>
	/// The fourth block contributes its bottomOpaque flag rather than opaque.
	/// </summary>
	static int AO2Flattened(Block side1,Block side2,Block corner,Block outface){
		return AO2Flattened(side1.opaque,side2.opaque,corner.opaque,outface.bottomOpaque);
	}
}
