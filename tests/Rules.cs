/*
 * Checks block and movement rules directly against World, Raycast, Player and Controls, mostly on
 * the flat floor that Stage builds. The triangle counts below work out at two triangles for each
 * visible face.
 */
using UnityEngine;
using Xunit;

// The rules the game rests on: raycasts, placing and breaking, landing and stepping, faces, touch; they run after the tests of Jobs.cs, in the game scene.
public partial class GameTests {
	static int Triangles(Chunk chunk) {
		return chunk.mesh.triangles.Length / 3;
	}

	[Fact]
	public void R1_RaycastFindsTheBlockAndFaceWithinReachAndASlabsLowerBoxOnly() {
		Stage();
		World.SetBlockRaw(515, 41, 552, Block.STONE);
		// From the middle of block (515, 41, 548) the stone face at z 552 is 3.5 away: inside a
		// reach of 8 but beyond a reach of 3. The face it reports points back toward the origin.
		Vector3 origin = new Vector3(515.5f, 41.5f, 548.5f);
		Raycast cast = Raycast.Cast(origin, new Vector3(0, 0, 1), 8);
		Assert.True(cast.hit);
		Assert.Equal("(515.00, 41.00, 552.00)", cast.block.ToString());
		Assert.Equal("(0.00, 0.00, -1.00)", cast.face.ToString());
		Assert.False(Raycast.Cast(origin, new Vector3(0, 0, 1), 3).hit);
		World.SetBlockRaw(515, 41, 552, Block.STONE_SLAB);
		// A slab fills only the lower half of its cell, so a ray at y 41.7 passes over it and one
		// at y 41.3 hits it.
		Assert.False(Raycast.Cast(new Vector3(515.5f, 41.7f, 548.5f), new Vector3(0, 0, 1), 8).hit);
		Assert.True(Raycast.Cast(new Vector3(515.5f, 41.3f, 548.5f), new Vector3(0, 0, 1), 8).hit);
	}

	[Fact]
	public void R2_PlacingNeedsSupportUnlessTheBlockFloatsAndBreakingTakesFlowersAlongButNotBedrock() {
		Stage();
		// Stage leaves air from y 40 up, so a rose at y 45 has nothing under it and is refused,
		// while dirt may float; a second dirt in the filled cell fails.
		Assert.False(World.PlaceBlock(515, 45, 552, Block.ROSE));
		Assert.True(World.PlaceBlock(515, 45, 552, Block.DIRT));
		Assert.False(World.PlaceBlock(515, 45, 552, Block.DIRT));
		Assert.True(World.PlaceBlock(515, 46, 552, Block.ROSE));
		// Breaking the dirt also takes the rose on top of it, so the count is 2; bedrock yields 0
		// and stays where it is.
		Assert.Equal(2, World.BreakBlock(515, 45, 552)[0]);
		Assert.Equal(Block.AIR, World.GetBlock(515, 46, 552));
		World.SetBlock(515, 45, 552, Block.BEDROCK);
		Assert.Equal(0, World.BreakBlock(515, 45, 552)[0]);
		Assert.Equal(Block.BEDROCK, World.GetBlock(515, 45, 552));
		int before = Triangles(World.chunks[32, 34]);
		World.BreakBlock(515, 0, 552);
		// The stone at y 0 showed only its lower face, 2 triangles. Removing it drops that face
		// and exposes one face of each of its five stone neighbours, 10 triangles.
		Assert.Equal(before - 2 + 5 * 2, Triangles(World.chunks[32, 34]));
	}

	[Fact]
	public void R3_PlayerLandsOnTheGroundAndStepsUpOntoASlab() {
		Stage();
		Player.local.pos.y = 44;
		Run("frames 60");
		Assert.True(Player.local.onGround);
		Assert.Equal(40f, Player.local.pos.y, 3);
		World.SetBlockRaw(515, 40, 550, Block.STONE_SLAB);
		Run("hold W 30");
		Assert.Equal(40.5f, Player.local.pos.y, 3);
		Assert.True(Player.local.pos.z > 550);
	}

	[Fact]
	public void R4_NeighboursShareNoFaceAndSetBlockRebuildsTheChunkAndItsNeighbourAtTheBorder() {
		Stage();
		Chunk chunk = World.chunks[32, 34];
		Chunk next = World.chunks[33, 34];
		World.SetBlock(516, 50, 548, Block.AIR);
		int empty = Triangles(chunk);
		World.SetBlock(516, 50, 548, Block.STONE);
		// A lone stone in air adds 12 triangles. A second stone beside it adds only 8, since each
		// hides one face of the other. As a slab it hides none of the stone's faces but loses its
		// own face on that side, leaving 10.
		Assert.Equal(empty + 12, Triangles(chunk));
		World.SetBlock(517, 50, 548, Block.STONE);
		Assert.Equal(empty + 20, Triangles(chunk));
		World.SetBlock(517, 50, 548, Block.STONE_SLAB);
		Assert.Equal(empty + 12 + 10, Triangles(chunk));
		World.SetBlock(527, 50, 548, Block.STONE);
		World.SetBlock(528, 50, 548, Block.AIR);
		int before = Triangles(chunk);
		int nextBefore = Triangles(next);
		World.SetBlock(528, 50, 548, Block.STONE);
		// x 527 and 528 lie on either side of the chunk border. The new stone hides the +x face of
		// 527 in chunk and adds its other five faces, 10 triangles, to next.
		Assert.Equal(before - 2, Triangles(chunk));
		Assert.Equal(nextBefore + 10, Triangles(next));
	}

	[Fact]
	public void R5_TouchAndMouseOnTheDPadWalkAndJumpASwipeTurnsATapUsesTheItem() {
		Stage();
		Run("touch 150 300 150 300 20");
		Assert.True(Player.local.pos.z > 549);
		Stage();
		Run("mouse 150 300 20");
		Assert.True(Player.local.pos.z > 549);
		Stage();
		Application.platform = RuntimePlatform.Android;
		// On Android a touch at (150, 150) jumps; the platform is set back straight away for the
		// steps that follow.
		Run("touch 150 150 150 150 10");
		Application.platform = RuntimePlatform.WindowsEditor;
		Assert.True(Player.local.pos.y > 40.5f);
		Stage(0, AIM_PITCH);
		Run("touch 900 400 700 400 10");
		// The swipe from x 900 to 700 turns the yaw by -200/1280 times lookSensitivity. A
		// two-frame tap at the centre of the 1280 by 720 screen then mines the aimed dirt.
		Assert.Equal(-200f / Screen.width * Controls.lookSensitivity, Player.local.yaw, 3);
		Stage(0, AIM_PITCH);
		World.SetBlockRaw(515, 41, 550, Block.DIRT);
		Run("touch 640 360 640 360 2");
		Assert.Equal(1, Inventory.GetAmount(Block.DIRT));
	}
}
