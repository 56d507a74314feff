/*
 * Simulates a box-shaped entity in the block world. On each fixed tick it reads input through
 * overridable hooks and applies a jump or jetpack thrust. It then integrates velocity under
 * gravity, friction and a horizontal speed cap, and resolves collisions with nearby block bounds
 * one axis at a time. Subclasses add behaviour by overriding Start, GetInput, Update, PostUpdate
 * and UpdateEveryFrame. Every instance adds itself to the shared World.entities list when
 * constructed; removal is deferred through a flag that the static per-frame pass collects after
 * updating. Landing, climbing small steps and clamping to the world's horizontal margins all
 * happen inside UpdatePosition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Entity {
    
    /// <summary>
    /// Has no initializer, so it stays 0 and vertical speed is left undamped unless something sets
    /// it.
    /// </summary>
    public float verticalFriction;

	public float walkForce = 100f;
	public float maxSpeed = 5f;
	public float maxStep = 0.6f; //so you can walk up half blocks
	public float jumpForce = 8f;
	public float gravity = 15f;
	public float horizontalFriction = 10f;

	public float reach = 8.0f;

	/// <summary>
	/// Used for both the x and z extent; pos is the box's minimum corner, so the box spans pos.x to
	/// pos.x + width.
	/// </summary>
	public float width = 0.8f;
	public float height = 1.8f; //player size

	public bool hasJetpack = false;
	public float jetpackHover = 3f;
	/// <summary>
	/// Radians: (1/8)*2*PI is a quarter of PI, i.e. 45 degrees.
	/// </summary>
	public float yaw = (1f/8)*2*Mathf.PI;
	public float pitch = 0;
	public Vector3 pos = new Vector3(15.1f, 50.1f, 15.2f);
	public Vector3 vel = new Vector3(0,0,0);

	public bool onGround = false;

	/// <summary>
	/// Input flags are meant to be written by GetInput overrides; within this class only jump and
	/// movement are read.
	/// </summary>
	public bool left = false;
	public bool right = false;
	public bool up = false;
	public bool down = false;
	public bool jump = false;
	public Vector2 movement = Vector2.zero;

	public bool shouldBeRemoved = false;

	//useful for falling into void, this is where you will get teleported to
	public Vector3 lastSafePos;
	
	/// <summary>
	/// Registers the entity in World.entities immediately, so it is ticked by the next static
	/// update pass.
	/// </summary>
	public Entity(Vector3 pos) {
		this.pos = pos;
		lastSafePos = pos;
		World.entities.Add(this);
		// Start is virtual and called from the base constructor, so an override runs before any
		// subclass constructor body has executed.
		Start();
	}
	
	public virtual void Start() {

	}
	
	/// <summary>
	/// Only flags the entity; the update passes skip it and DoAllEntityRemovals takes it out of the
	/// list after the frame pass.
	/// </summary>
	public void Remove() {
		shouldBeRemoved = true;
	}

	/*
	 * Updates 50 times per second, used for player input polls and physics
	 */
	public void CustomUpdate(float delta) {
		// Order matters: input sets jump and movement before they are consumed, and Update can
		// change velocity before UpdatePosition integrates it, while PostUpdate sees the resolved
		// position.
		GetInput(delta);
		if (this.jump) {
			Jump(delta);
		}
		Update(delta);
		UpdatePosition(delta);
		PostUpdate(delta);
	}
	
	/*
	 * Updates every frame, used for animations and UI
	 */
	public virtual void UpdateEveryFrame(float delta) {
	}
	
	public virtual void GetInput(float delta) {

	}
	
	public virtual void Update(float delta) {

	}
	
	public virtual void PostUpdate(float delta) {

	}
	
	public void Jump(float delta) {
		if (onGround) {
			vel.y = jumpForce;
			// Clears the request unless a jetpack is fitted; with one the flag stays set, so later
			// ticks take the airborne branch and apply thrust.
			jump = hasJetpack;
		} else {
			if (hasJetpack) {
				// Target upward speed shrinks with height: 7.5 at y = 0 and 2.5 at y =
				// chunkHeight, whatever chunkHeight is.
				float currentForce = (0.5f + (Chunk.chunkHeight - pos.y) / Chunk.chunkHeight) * 5;
				// Thrust is proportional to the gap below the target: with vel.y 0, target 2.5 and
				// delta 0.02, vel.y gains 2.5 * 2 * 0.02 = 0.1.
				float yVelWithJetpackForce = Mathf.Max(currentForce - vel.y, 0f) * 2;//max to make sure jetpack will not slow you down
				vel.y += yVelWithJetpackForce * delta;
			}
			
		}
	}

	/// <summary>
	/// Integrates velocity, then moves through three collision passes (x, then y, then z), then
	/// tries to step up onto low blocks hit sideways, then clamps to the world margins.
	/// </summary>
	public void UpdatePosition(float delta) {

		//strafe movement
		Vector2 hor = movement * walkForce * delta;

		vel.x += hor.x;
		vel.z += hor.y;

		//gravity
		vel.y -= gravity * delta / (hasJetpack ? jetpackHover : 1);

		//max speed
		if (new Vector2(vel.x, vel.z).magnitude > maxSpeed) {
			Vector2 horSpeed = new Vector2(vel.x, vel.z);
			horSpeed.Normalize();
			horSpeed *= maxSpeed;
			vel.x = horSpeed.x;
			vel.z = horSpeed.y;
		}

		//friction
		vel.y /= 1f + verticalFriction * delta;
		// Damping divides rather than subtracts, so speed never flips sign: friction 10 at delta
		// 0.02 divides by 1.2.
		vel.x /= 1f + horizontalFriction * delta;
		vel.z /= 1f + horizontalFriction * delta;

		// Only a downward contact in the y pass sets this back to true during this tick.
		onGround = false;

		// Pre-move position, used later to measure how high a step would lift the entity.
		Vector3 safePos = this.pos;
		// Blocks hit on the x and z passes, paired index by index with their cell y, feed the
		// step-up logic.
		List<Block> blocksX = new List<Block>();
		List<int> blocksXposY = new List<int>();

		List<Block> blocksZ = new List<Block>();
		List<int> blocksZposY = new List<int>();

		//adjust x and y and z
		Vector3 newPos = pos + (vel * delta);
		// Unblocked target position, kept so a step-up can still reach where the entity would have
		// gone.
		Vector3 steppedNewPos = newPos;
		for (int dimension = 0; dimension < 3; dimension++) {
			// Scans the 7 cells per axis from floor(pos - 3) to floor(pos + 3); pos changes
			// between passes, so later axes test against the already moved position.
			for (int x = Mathf.FloorToInt(pos.x - 3f); x <= Mathf.FloorToInt(pos.x + 3f); x++) {
				for (int y = Mathf.FloorToInt(pos.y - 3f); y <= Mathf.FloorToInt(pos.y + 3f); y++) {
					for (int z = Mathf.FloorToInt(pos.z - 3f); z <= Mathf.FloorToInt(pos.z + 3f); z++) {
						Block block = World.GetBlock(x, y, z);

						for (int i = 0; i < block.collisionBounds.Length; i++) {
							Bounds b = block.collisionBounds[i];

							// Cell-level overlap test: both edges of the box, shifted by the
							// bound's offsets, are rounded outward and compared with the block
							// cell x .. x + 1.
							bool intersectingx = (Mathf.CeilToInt (pos.x + this.width - b.offset1.x) > x) && (Mathf.FloorToInt (pos.x - b.offset2.x) < x + 1);
							bool intersectingy = (Mathf.CeilToInt (pos.y + height - b.offset1.y) > y) && (Mathf.FloorToInt (pos.y - b.offset2.y) < y + 1);
							bool intersectingz = (Mathf.CeilToInt (pos.z + width - b.offset1.z) > z) && (Mathf.FloorToInt (pos.z - b.offset2.z) < z + 1);

							if (dimension == 0) { //x
								// Minimum-corner x at which the box's far face meets this block's
								// near face.
								float intersectingIfPlusX = x - width;

								if (intersectingy && intersectingz) {
									if (vel.x < 0) {
										// Blocks only a crossing: the box was at or beyond the
										// face before the move and would reach or pass it after.
										if (pos.x - b.offset2.x >= x + 1) {
											if (newPos.x - b.offset2.x <= x + 1) {
												vel.x = 0;
												// Recomputes the target from the zeroed velocity,
												// then pins this axis exactly to the face.
												newPos = pos + (vel * delta);
												newPos.x = x + 1 + b.offset2.x;
												blocksX.Add (block);
												blocksXposY.Add (y);
												// Skips the positive-direction test for this bound,
												// since velocity is now zero.
												continue;
											}
										}
									}
									if (vel.x > 0) {
										if (pos.x - b.offset1.x <= intersectingIfPlusX) {
											if (newPos.x - b.offset1.x >= intersectingIfPlusX) {
												vel.x = 0;
												newPos = pos + (vel * delta);
												newPos.x = (intersectingIfPlusX) + b.offset1.x;
												blocksX.Add (block);
												blocksXposY.Add (y);
											}
										}
									}
								}
							} else if (dimension == 1) { //y
								float intersectingIfPlusY = y - height;
								if (intersectingx && intersectingz) {
									if (vel.y < 0) {
										if (pos.y - b.offset2.y >= y + 1) {
											if (newPos.y - b.offset2.y <= y + 1) {
												vel.y = 0;
												newPos = pos + (vel * delta);
												newPos.y = y + 1 + b.offset2.y;
												onGround = true;
												// Records the landing spot; only this downward
												// contact updates it.
												lastSafePos = new Vector3(pos.x, newPos.y, pos.z); //used to teleport you out of void
												continue;
											}
										}
									}
									if (vel.y > 0) {
										if (pos.y - b.offset1.y <= intersectingIfPlusY) {
											if (newPos.y - b.offset1.y >= intersectingIfPlusY) {
												vel.y = 0;
												newPos = pos + (vel * delta);
												newPos.y = (intersectingIfPlusY) + b.offset1.y;
											}
										}
									}
								}
							} else { //z
								float intersectingIfPlusZ = z - width;
								if (intersectingx && intersectingy) {
									if (vel.z < 0) {
										if (pos.z - b.offset2.z >= z + 1) {
											if (newPos.z - b.offset2.z <= z + 1) {
												vel.z = 0;
												newPos = pos + (vel * delta);
												newPos.z = z + 1 + b.offset2.z;
												blocksZ.Add(block);
												blocksZposY.Add(y);
												continue;
											}
										}
									}
									if (vel.z > 0) {
										if (pos.z - b.offset1.z <= intersectingIfPlusZ) {
											if (newPos.z - b.offset1.z >= intersectingIfPlusZ) {
												vel.z = 0;
												newPos = pos + (vel * delta);
												newPos.z = (intersectingIfPlusZ) + b.offset1.z;
												blocksZ.Add(block);
												blocksZposY.Add(y);
											}
										}
									}
								}
							}
						}
					}
				}
			}

			//actually move player
			if (dimension == 0) {
				// Commits only the axis just resolved, so the next pass sees the corrected
				// coordinate.
				pos.x = newPos.x;
			}
			if (dimension == 1) {
				pos.y = newPos.y;
			}
			if (dimension == 2) {
				pos.z = newPos.z;
			}
		}

		//That's it? nah there's one more thing, the step thing

		//X
		if (onGround) {
			if (blocksX.Count > 0) {
				// The 999 is replaced by the first block's first bound on i == 0, and larger tops
				// then win.
				float highestY = 999;
				for (int i = 0; i < blocksX.Count; i++) {
					Block block = blocksX[i];
					// Highest top among the blocks hit: a block in cell y 10 whose bound ends at
					// 0.5 gives 10.5.
					float y = blocksXposY[i];
					if (i == 0) {
						highestY = y + block.collisionBounds[0].end.y;
					}
					for (int j = 0; j < block.collisionBounds.Length; j++) {
						Bounds bounds = block.collisionBounds[j];
						if (y + bounds.end.y > highestY) {
							highestY = y + bounds.end.y;
						}
					}
				}
				// Takes x from the unblocked target and keeps the current z, so only the x
				// movement is retried at the raised height.
				Vector3 posWithY = steppedNewPos;
				posWithY.z = pos.z; //keep un-stepped Z
				posWithY.y = highestY;
				float difference = posWithY.y - safePos.y; //height of step
				// For example, feet at 10 and a top at 10.5 give 0.5, within maxStep 0.6, so the
				// entity climbs; a full block rise of 1.0 is rejected.
				if (difference > 0 && difference <= maxStep) {
					bool collision = false;
					// Checks that the raised box is clear; break exits only the z loop, and the
					// !collision conditions stop the outer loops.
					for (int x = Mathf.FloorToInt(posWithY.x - 3f); x <= Mathf.FloorToInt(posWithY.x + 3f) && !collision; x++) {
						for (int y = Mathf.FloorToInt(posWithY.y - 3f); y <= Mathf.FloorToInt(posWithY.y + 3f) && !collision; y++) {
							for (int z = Mathf.FloorToInt(posWithY.z - 3f); z <= Mathf.FloorToInt(posWithY.z + 3f) && !collision; z++) {
								if (AABB(posWithY.x, posWithY.y, posWithY.z, width, height, width, x, y, z)) {
									collision = true;
									break;
								}
							}
						}
					}
					if (!collision) {
						pos = posWithY;
					}
				}
			}
			
			//Z
			if (blocksZ.Count > 0) {
				float highestY = 999;
				for (int i = 0; i < blocksZ.Count; i++) {
					Block block = blocksZ[i];
					float y = blocksZposY[i];
					if (i == 0) {
						highestY = y + block.collisionBounds[0].end.y;
					}
					for (int j = 0; j < block.collisionBounds.Length; j++) {
						Bounds bounds = block.collisionBounds[j];
						if (y + bounds.end.y > highestY) {
							highestY = y + bounds.end.y;
						}
					}
				}
				Vector3 posWithY = steppedNewPos;
				posWithY.x = pos.x;
				posWithY.y = highestY;
				
				float difference = posWithY.y - safePos.y;
				if (difference > 0 && difference <= maxStep) {
					bool collision = false;
					for (int x = Mathf.FloorToInt(posWithY.x - 3f); x <= Mathf.FloorToInt(posWithY.x + 3f) && !collision; x++) {
						for (int y = Mathf.FloorToInt(posWithY.y - 3f); y <= Mathf.FloorToInt(posWithY.y + 3f) && !collision; y++) {
							for (int z = Mathf.FloorToInt(posWithY.z - 3f); z <= Mathf.FloorToInt(posWithY.z + 3f) && !collision; z++) {
								if (AABB(posWithY.x, posWithY.y, posWithY.z, width, height, width, x, y, z)) {
									collision = true;
									break;
								}
							}
						}
					}
					if (!collision) {
						pos = posWithY;
					}
				}
			}
		}
		
		// Keeps a 32.1-unit margin from the low edges of the chunk grid.
		float minx = 32f + 0.1f;
		float minz = 32f + 0.1f;
		// The far limit also subtracts the width so the whole box stays inside; for example, a
		// 512-wide grid with width 0.8 gives 512 - 32.1 - 0.8 = 479.1.
		float maxx = (World.chunks.GetLength(0) * Chunk.chunkWidth) - 32.1f - this.width;
		float maxz = (World.chunks.GetLength(1) * Chunk.chunkWidth) - 32.1f - this.width;
		
		if (pos.x < minx) {
			pos.x = minx;
			vel.x = 0;
		}
		if (pos.z < minz) {
			pos.z = minz;
			vel.z = 0;
		}
		if (pos.x > maxx) {
			pos.x = maxx;
			vel.x = 0;
		}
		if (pos.z > maxz) {
			pos.z = maxz;
			vel.z = 0;
		}
		// Falling below y = -10 calls Controls.Die().
		if (pos.y < -10) {
			Controls.Die();
		}

	}

	/// <summary>
	/// True as soon as any collision bound of the block overlaps the box, using the same rounded
	/// cell test as UpdatePosition.
	/// </summary>
	public static bool AABB(float x, float y, float z, float xsize, float ysize, float zsize, int blockx, int blocky, int blockz, Block block) {

		for (int i = 0; i < block.collisionBounds.Length; i++) {
			Bounds b = block.collisionBounds[i];
			bool intersectingx = (Mathf.CeilToInt (x + xsize - b.offset1.x) > blockx) && (Mathf.FloorToInt (x - b.offset2.x) < blockx + 1);
			bool intersectingy = (Mathf.CeilToInt (y + ysize - b.offset1.y) > blocky) && (Mathf.FloorToInt (y - b.offset2.y) < blocky + 1);
			bool intersectingz = (Mathf.CeilToInt (z + zsize - b.offset1.z) > blockz) && (Mathf.FloorToInt (z - b.offset2.z) < blockz + 1);
			if (intersectingx && intersectingy && intersectingz) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Looks up the block at the cell and delegates to the overload that takes a block.
	/// </summary>
	static bool AABB(float x, float y, float z, float xsize, float ysize, float zsize, int blockx, int blocky, int blockz) {
		Block block = World.GetBlock(blockx, blocky, blockz);
		return AABB(x, y, z, xsize, ysize, zsize, blockx, blocky, blockz, block);
	}

	public bool EntityInsideBlock(int x, int y, int z) {
		return AABB(pos.x, pos.y, pos.z, width, height, width, x, y, z);
	}

	public static void CustomUpdateAllEntities(float delta) {

		// Count is read on every iteration, so entities constructed during the loop are ticked in
		// the same pass; flagged entities are skipped but stay in the list.
		for (int i = 0; i < World.entities.Count; i++) {
			if (World.entities[i].shouldBeRemoved == false) {
				World.entities[i].CustomUpdate(Time.fixedDeltaTime);
			}
		}

	}

	public static void UpdateEveryFrameAllEntities(float delta) {
		for (int i = 0; i < World.entities.Count; i++) {
			if (World.entities[i].shouldBeRemoved == false) {
				World.entities[i].UpdateEveryFrame(delta);
			}
		}

		// Removals happen only here, after the per-frame pass, so neither loop sees the list
		// shrink while iterating.
		DoAllEntityRemovals();
	}

	public static void DoAllEntityRemovals() {

		// Collects first and removes afterwards, because removing while scanning by index would
		// skip the following entity.
		List<Entity> removes = new List<Entity>();
		for (int i = 0; i < World.entities.Count; i++) {
			if (World.entities[i].shouldBeRemoved) {
				removes.Add(World.entities[i]);
			}
		}
		for (int i = 0; i < removes.Count; i++) {
			World.entities.Remove (removes[i]);
		}

	}
}
