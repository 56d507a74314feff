/*
 * Finds the first block a ray meets within a distance in the World voxel grid. Cast walks cell by
 * cell using intbound to schedule the next boundary crossing on each axis. For each raycastSolid
 * cell it tests the block's raycastBounds with LineSegmentBoxIntersection, which returns the
 * nearest struck face and its distance. CastOld performs the same walk but counts a whole solid
 * cell as a hit. Each result carries the face normal, the block coordinates, a hit flag and, from
 * the box test only, a distance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Raycast
{
	
	/// <summary>
	/// Outward normal of the struck face: one axis is ±1 and the others are 0.
	/// </summary>
	public readonly Vector3 face;

	public readonly Vector3 block;

	
	public bool hit;

	/// <summary>
	/// Set only by LineSegmentBoxIntersection, as the world distance from the origin to the hit
	/// point. It stays 0 in CastOld results.
	/// </summary>
	public float distance;


	private Raycast(Vector3 face, Vector3 block, bool hit)
	{
		this.face = face;
		this.block = block;
		this.hit = hit;
	}


	public static Raycast CastOld(Vector3 origin, Vector3 dir, float rad)
	{
		int x = Mathf.FloorToInt(origin.x);
		int y = Mathf.FloorToInt(origin.y);
		int z = Mathf.FloorToInt(origin.z);
		float dx = dir.x;
		float dy = dir.y;
		float dz = dir.z;
		// Mathf.Sign returns 1 for zero, so an axis with zero direction gets intbound and tDelta
		// of +infinity and is never chosen for a step.
		int stepX = (int)Mathf.Sign(dx);
		int stepY = (int)Mathf.Sign(dy);
		int stepZ = (int)Mathf.Sign(dz);
		float tMaxX = Raycast.intbound(origin.x, dx);
		float tMaxY = Raycast.intbound(origin.y, dy);
		float tMaxZ = Raycast.intbound(origin.z, dz);
		float tDeltaX = stepX / dx;
		float tDeltaY = stepY / dy;
		float tDeltaZ = stepZ / dz;
		Vector3 face = Vector3.zero;
		if (dx == 0f && dy == 0f && dz == 0f)
		{
			UnityEngine.Debug.Log("Direction is zero vector");
			return null;
		}
		// tMax values are in units of the ray parameter, so the distance limit is converted to
		// match. For example, a direction of length 2 with rad 8 gives a limit of 4.
		rad /= Mathf.Sqrt(dx * dx + dy * dy + dz * dz);
		bool hit = false;
		for (;;)
		{
			// Each pass steps along the axis whose next boundary comes soonest. On a tie between X
			// and Y, the Y-versus-Z branch decides.
			if (tMaxX < tMaxY)
			{
				if (tMaxX < tMaxZ)
				{
					if (tMaxX > rad)
					{
						break;
					}
					x += stepX;
					tMaxX += tDeltaX;
					// Stepping +x enters the new cell through its -x face, hence the negated step.
					face.x = -stepX;
					face.y = 0f;
					face.z = 0f;
				}
				else
				{
					if (tMaxZ > rad)
					{
						break;
					}
					z += stepZ;
					tMaxZ += tDeltaZ;
					face.x = 0f;
					face.y = 0f;
					face.z = -stepZ;
				}
			}
			else if (tMaxY < tMaxZ)
			{
				if (tMaxY > rad)
				{
					break;
				}
				y += stepY;
				tMaxY += tDeltaY;
				face.x = 0f;
				face.y = -stepY;
				face.z = 0f;
			}
			else
			{
				if (tMaxZ > rad)
				{
					break;
				}
				z += stepZ;
				tMaxZ += tDeltaZ;
				face.x = 0f;
				face.y = 0f;
				face.z = -stepZ;
			}
			if (World.GetBlock(x, y, z).raycastSolid)
			{
				hit = true;
				break;
			}
		}
		return new Raycast(face, new Vector3(x, y, z), hit);
	}


	/// <summary>
	/// Tests the ray against each of the six planes of the block's box. A face counts when the
	/// plane's parameter t is at least 0 and the crossing point lies within the other two ranges.
	/// The nearest such face wins. For example, with bounds spanning 0 to 1, origin (0.5,0.5,-1)
	/// and dir (0,0,1), the min-Z face is hit at distance 1 and beats max-Z at 2.
	/// </summary>
	public static Raycast LineSegmentBoxIntersection(Vector3 origin, Vector3 dir, Vector3 blockPos, Bounds bounds)
	{
		float minX = blockPos.x + bounds.offset1.x;
		float maxX = blockPos.x + bounds.end.x;
		float minY = blockPos.y + bounds.offset1.y;
		float maxY = blockPos.y + bounds.end.y;
		float minZ = blockPos.z + bounds.offset1.z;
		float maxZ = blockPos.z + bounds.end.z;
		List<Raycast> hits = new List<Raycast>();
		// When dir.x is 0 this t is infinite or NaN. The crossing point then fails the range
		// checks, so the X faces are skipped.
		float tMinX = (minX - origin.x) / dir.x;
		float yAtMinX = origin.y + dir.y * tMinX;
		float zAtMinX = origin.z + dir.z * tMinX;
		if (tMinX >= 0f && ((yAtMinX >= minY && yAtMinX <= maxY) || (yAtMinX >= maxY && yAtMinX <= minY)))
		{
			if ((zAtMinX >= minZ && zAtMinX <= maxZ) || (zAtMinX >= maxZ && zAtMinX <= minZ))
			{
				Raycast minXHit = new Raycast(new Vector3(-1f, 0f, 0f), blockPos, true);
				minXHit.distance = Vector3.Distance(origin, new Vector3(minX, yAtMinX, zAtMinX));
				hits.Add(minXHit);
			}
		}
		float tMaxX = (maxX - origin.x) / dir.x;
		float yAtMaxX = origin.y + dir.y * tMaxX;
		float zAtMaxX = origin.z + dir.z * tMaxX;
		if (tMaxX >= 0f && ((yAtMaxX >= minY && yAtMaxX <= maxY) || (yAtMaxX >= maxY && yAtMaxX <= minY)))
		{
			if ((zAtMaxX >= minZ && zAtMaxX <= maxZ) || (zAtMaxX >= maxZ && zAtMaxX <= minZ))
			{
				Raycast maxXHit = new Raycast(new Vector3(1f, 0f, 0f), blockPos, true);
				maxXHit.distance = Vector3.Distance(origin, new Vector3(maxX, yAtMaxX, zAtMaxX));
				hits.Add(maxXHit);
			}
		}
		float tMinY = (minY - origin.y) / dir.y;
		float xAtMinY = origin.x + dir.x * tMinY;
		float zAtMinY = origin.z + dir.z * tMinY;
		if (tMinY >= 0f && ((xAtMinY >= minX && xAtMinY <= maxX) || (xAtMinY >= maxX && xAtMinY <= minX)))
		{
			if ((zAtMinY >= minZ && zAtMinY <= maxZ) || (zAtMinY >= maxZ && zAtMinY <= minZ))
			{
				Raycast minYHit = new Raycast(new Vector3(0f, -1f, 0f), blockPos, true);
				minYHit.distance = Vector3.Distance(origin, new Vector3(xAtMinY, minY, zAtMinY));
				hits.Add(minYHit);
			}
		}
		float tMaxY = (maxY - origin.y) / dir.y;
		float xAtMaxY = origin.x + dir.x * tMaxY;
		float zAtMaxY = origin.z + dir.z * tMaxY;
		if (tMaxY >= 0f && ((xAtMaxY >= minX && xAtMaxY <= maxX) || (xAtMaxY >= maxX && xAtMaxY <= minX)))
		{
			if ((zAtMaxY >= minZ && zAtMaxY <= maxZ) || (zAtMaxY >= maxZ && zAtMaxY <= minZ))
			{
				Raycast maxYHit = new Raycast(new Vector3(0f, 1f, 0f), blockPos, true);
				maxYHit.distance = Vector3.Distance(origin, new Vector3(xAtMaxY, maxY, zAtMaxY));
				hits.Add(maxYHit);
			}
		}
		float tMinZ = (minZ - origin.z) / dir.z;
		float yAtMinZ = origin.y + dir.y * tMinZ;
		float xAtMinZ = origin.x + dir.x * tMinZ;
		if (tMinZ >= 0f && ((yAtMinZ >= minY && yAtMinZ <= maxY) || (yAtMinZ >= maxY && yAtMinZ <= minY)))
		{
			if ((xAtMinZ >= minX && xAtMinZ <= maxX) || (xAtMinZ >= maxX && xAtMinZ <= minX))
			{
				Raycast minZHit = new Raycast(new Vector3(0f, 0f, -1f), blockPos, true);
				minZHit.distance = Vector3.Distance(origin, new Vector3(xAtMinZ, yAtMinZ, minZ));
				hits.Add(minZHit);
			}
		}
		float tMaxZ = (maxZ - origin.z) / dir.z;
		float yAtMaxZ = origin.y + dir.y * tMaxZ;
		float xAtMaxZ = origin.x + dir.x * tMaxZ;
		if (tMaxZ >= 0f && ((yAtMaxZ >= minY && yAtMaxZ <= maxY) || (yAtMaxZ >= maxY && yAtMaxZ <= minY)))
		{
			if ((xAtMaxZ >= minX && xAtMaxZ <= maxX) || (xAtMaxZ >= maxX && xAtMaxZ <= minX))
			{
				Raycast maxZHit = new Raycast(new Vector3(0f, 0f, 1f), blockPos, true);
				maxZHit.distance = Vector3.Distance(origin, new Vector3(xAtMaxZ, yAtMaxZ, maxZ));
				hits.Add(maxZHit);
			}
		}
		if (hits.Count <= 0)
		{
			// On a miss, both face and block are zero vectors.
			return new Raycast(Vector3.zero, Vector3.zero, false);
		}
		Raycast result = hits[0];
		for (int i = 1; i < hits.Count; i++)
		{
			Raycast candidate = hits[i];
			if (candidate.distance < result.distance)
			{
				result = candidate;
			}
		}
		return result;
	}


	/// <summary>
	/// Checks the origin's own cell first, so a ray that starts inside a partial block can hit it.
	/// A box hit farther than the limit is returned with hit cleared.
	/// </summary>
	public static Raycast Cast(Vector3 origin, Vector3 dir, float rad)
	{
		int x = Mathf.FloorToInt(origin.x);
		int y = Mathf.FloorToInt(origin.y);
		int z = Mathf.FloorToInt(origin.z);
		if (World.GetBlock(x, y, z).raycastSolid)
		{
			Raycast cast = Raycast.LineSegmentBoxIntersection(origin, dir.normalized, new Vector3(x, y, z), World.GetBlock(x, y, z).raycastBounds);
			if (cast.hit)
			{
				if (cast.distance > rad)
				{
					cast.hit = false;
				}
				return cast;
			}
		}
		float dx = dir.x;
		float dy = dir.y;
		float dz = dir.z;
		int stepX = (int)Mathf.Sign(dx);
		int stepY = (int)Mathf.Sign(dy);
		int stepZ = (int)Mathf.Sign(dz);
		float tMaxX = Raycast.intbound(origin.x, dx);
		float tMaxY = Raycast.intbound(origin.y, dy);
		float tMaxZ = Raycast.intbound(origin.z, dz);
		float tDeltaX = stepX / dx;
		float tDeltaY = stepY / dy;
		float tDeltaZ = stepZ / dz;
		Vector3 face = Vector3.zero;
		if (dx == 0f && dy == 0f && dz == 0f)
		{
			UnityEngine.Debug.Log("Direction is zero vector");
			return null;
		}
		// Zero direction returns null here as in CastOld. Callers get no Raycast object in that
		// case.
		rad /= Mathf.Sqrt(dx * dx + dy * dy + dz * dz);
		bool hit = false;
		for (;;)
		{
			if (tMaxX < tMaxY)
			{
				if (tMaxX < tMaxZ)
				{
					if (tMaxX > rad)
					{
						break;
					}
					x += stepX;
					tMaxX += tDeltaX;
					face.x = -stepX;
					face.y = 0f;
					face.z = 0f;
				}
				else
				{
					if (tMaxZ > rad)
					{
						break;
					}
					z += stepZ;
					tMaxZ += tDeltaZ;
					face.x = 0f;
					face.y = 0f;
					face.z = -stepZ;
				}
			}
			else if (tMaxY < tMaxZ)
			{
				if (tMaxY > rad)
				{
					break;
				}
				y += stepY;
				tMaxY += tDeltaY;
				face.x = 0f;
				face.y = -stepY;
				face.z = 0f;
			}
			else
			{
				if (tMaxZ > rad)
				{
					break;
				}
				z += stepZ;
				tMaxZ += tDeltaZ;
				face.x = 0f;
				face.y = 0f;
				face.z = -stepZ;
			}
			// A solid cell whose box the ray misses does not stop the walk, so rays pass through
			// the empty parts of partial blocks.
			if (World.GetBlock(x, y, z).raycastSolid)
			{
				Raycast cast = Raycast.LineSegmentBoxIntersection(origin, dir.normalized, new Vector3(x, y, z), World.GetBlock(x, y, z).raycastBounds);
				if (cast.hit)
				{
					if (cast.distance > rad)
					{
						cast.hit = false;
					}
					return cast;
				}
			}
		}
		// Reached only when the next crossing lies beyond the limit. hit is then false, and the
		// result holds the last cell visited and the face used to enter it.
		return new Raycast(face, new Vector3(x, y, z), hit);
	}


	/// <summary>
	/// Returns the ray parameter needed to reach the next integer boundary from s at rate ds. For
	/// example, s=2.3 and ds=0.5 gives 0.7/0.5 = 1.4. Negative rates are mirrored: s=2.3 and
	/// ds=-0.5 gives 0.3/0.5 = 0.6.
	/// </summary>
	private static float intbound(float s, float ds)
	{
		if (ds < 0f)
		{
			return Raycast.intbound(-s, -ds);
		}
		s = Raycast.mod(s, 1f);
		return (1f - s) / ds;
	}


	/// <summary>
	/// Keeps the result in [0, modulus) even for negative input, unlike the plain % operator. For
	/// example, mod(-2.3, 1) gives 0.7.
	/// </summary>
	private static float mod(float val, float modulus)
	{
		return (val % modulus + modulus) % modulus;
	}
}
