using System;
using System.Collections.Generic;
using UnityEngine;

public class Raycast
{
	
	public readonly Vector3 face;

	public readonly Vector3 block;

	
	public bool hit;

	public float distance;


	private Raycast(Vector3 face, Vector3 block, bool hit)
	{
		this.face = face;
		this.block = block;
		this.hit = hit;
	}


	public static Raycast CastOld(Vector3 origin, Vector3 dir, float rad)
	{
		int num = Mathf.FloorToInt(origin.x);
		int num2 = Mathf.FloorToInt(origin.y);
		int num3 = Mathf.FloorToInt(origin.z);
		float x = dir.x;
		float y = dir.y;
		float z = dir.z;
		int num4 = (int)Mathf.Sign(x);
		int num5 = (int)Mathf.Sign(y);
		int num6 = (int)Mathf.Sign(z);
		float num7 = Raycast.intbound(origin.x, x);
		float num8 = Raycast.intbound(origin.y, y);
		float num9 = Raycast.intbound(origin.z, z);
		float num10 = (float)num4 / x;
		float num11 = (float)num5 / y;
		float num12 = (float)num6 / z;
		Vector3 zero = Vector3.zero;
		if (x == 0f && y == 0f && z == 0f)
		{
			UnityEngine.Debug.Log("Direction is zero vector");
			return null;
		}
		rad /= Mathf.Sqrt(x * x + y * y + z * z);
		bool hit = false;
		for (;;)
		{
			if (num7 < num8)
			{
				if (num7 < num9)
				{
					if (num7 > rad)
					{
						break;
					}
					num += num4;
					num7 += num10;
					zero.x = (float)(-(float)num4);
					zero.y = 0f;
					zero.z = 0f;
				}
				else
				{
					if (num9 > rad)
					{
						break;
					}
					num3 += num6;
					num9 += num12;
					zero.x = 0f;
					zero.y = 0f;
					zero.z = (float)(-(float)num6);
				}
			}
			else if (num8 < num9)
			{
				if (num8 > rad)
				{
					break;
				}
				num2 += num5;
				num8 += num11;
				zero.x = 0f;
				zero.y = (float)(-(float)num5);
				zero.z = 0f;
			}
			else
			{
				if (num9 > rad)
				{
					break;
				}
				num3 += num6;
				num9 += num12;
				zero.x = 0f;
				zero.y = 0f;
				zero.z = (float)(-(float)num6);
			}
			if (World.GetBlock(num, num2, num3).raycastSolid)
			{
				hit = true;
				break;
			}
		}
		return new Raycast(zero, new Vector3((float)num, (float)num2, (float)num3), hit);
	}


	public static Raycast LineSegmentBoxIntersection(Vector3 origin, Vector3 dir, Vector3 blockPos, Bounds bounds)
	{
		float num = blockPos.x + bounds.offset1.x;
		float num2 = blockPos.x + bounds.end.x;
		float num3 = blockPos.y + bounds.offset1.y;
		float num4 = blockPos.y + bounds.end.y;
		float num5 = blockPos.z + bounds.offset1.z;
		float num6 = blockPos.z + bounds.end.z;
		List<Raycast> list = new List<Raycast>();
		float num7 = (num - origin.x) / dir.x;
		float num8 = origin.y + dir.y * num7;
		float num9 = origin.z + dir.z * num7;
		if (num7 >= 0f && ((num8 >= num3 && num8 <= num4) || (num8 >= num4 && num8 <= num3)))
		{
			if ((num9 >= num5 && num9 <= num6) || (num9 >= num6 && num9 <= num5))
			{
				Raycast raycast = new Raycast(new Vector3(-1f, 0f, 0f), blockPos, true);
				raycast.distance = Vector3.Distance(origin, new Vector3(num, num8, num9));
				list.Add(raycast);
			}
		}
		float num10 = (num2 - origin.x) / dir.x;
		float num11 = origin.y + dir.y * num10;
		float num12 = origin.z + dir.z * num10;
		if (num10 >= 0f && ((num11 >= num3 && num11 <= num4) || (num11 >= num4 && num11 <= num3)))
		{
			if ((num12 >= num5 && num12 <= num6) || (num12 >= num6 && num12 <= num5))
			{
				Raycast raycast2 = new Raycast(new Vector3(1f, 0f, 0f), blockPos, true);
				raycast2.distance = Vector3.Distance(origin, new Vector3(num2, num11, num12));
				list.Add(raycast2);
			}
		}
		float num13 = (num3 - origin.y) / dir.y;
		float num14 = origin.x + dir.x * num13;
		float num15 = origin.z + dir.z * num13;
		if (num13 >= 0f && ((num14 >= num && num14 <= num2) || (num14 >= num2 && num14 <= num)))
		{
			if ((num15 >= num5 && num15 <= num6) || (num15 >= num6 && num15 <= num5))
			{
				Raycast raycast3 = new Raycast(new Vector3(0f, -1f, 0f), blockPos, true);
				raycast3.distance = Vector3.Distance(origin, new Vector3(num14, num3, num15));
				list.Add(raycast3);
			}
		}
		float num16 = (num4 - origin.y) / dir.y;
		float num17 = origin.x + dir.x * num16;
		float num18 = origin.z + dir.z * num16;
		if (num16 >= 0f && ((num17 >= num && num17 <= num2) || (num17 >= num2 && num17 <= num)))
		{
			if ((num18 >= num5 && num18 <= num6) || (num18 >= num6 && num18 <= num5))
			{
				Raycast raycast4 = new Raycast(new Vector3(0f, 1f, 0f), blockPos, true);
				raycast4.distance = Vector3.Distance(origin, new Vector3(num17, num4, num18));
				list.Add(raycast4);
			}
		}
		float num19 = (num5 - origin.z) / dir.z;
		float num20 = origin.y + dir.y * num19;
		float num21 = origin.x + dir.x * num19;
		if (num19 >= 0f && ((num20 >= num3 && num20 <= num4) || (num20 >= num4 && num20 <= num3)))
		{
			if ((num21 >= num && num21 <= num2) || (num21 >= num2 && num21 <= num))
			{
				Raycast raycast5 = new Raycast(new Vector3(0f, 0f, -1f), blockPos, true);
				raycast5.distance = Vector3.Distance(origin, new Vector3(num21, num20, num5));
				list.Add(raycast5);
			}
		}
		float num22 = (num6 - origin.z) / dir.z;
		float num23 = origin.y + dir.y * num22;
		float num24 = origin.x + dir.x * num22;
		if (num22 >= 0f && ((num23 >= num3 && num23 <= num4) || (num23 >= num4 && num23 <= num3)))
		{
			if ((num24 >= num && num24 <= num2) || (num24 >= num2 && num24 <= num))
			{
				Raycast raycast6 = new Raycast(new Vector3(0f, 0f, 1f), blockPos, true);
				raycast6.distance = Vector3.Distance(origin, new Vector3(num24, num23, num6));
				list.Add(raycast6);
			}
		}
		if (list.Count <= 0)
		{
			return new Raycast(Vector3.zero, Vector3.zero, false);
		}
		Raycast result = list[0];
		for (int num25 = 1; num25 < list.Count; num25++)
		{
			Raycast raycast7 = list[num25];
			if (raycast7.distance < result.distance)
			{
				result = raycast7;
			}
		}
		return result;
	}


	public static Raycast Cast(Vector3 origin, Vector3 dir, float rad)
	{
		int num = Mathf.FloorToInt(origin.x);
		int num2 = Mathf.FloorToInt(origin.y);
		int num3 = Mathf.FloorToInt(origin.z);
		if (World.GetBlock(num, num2, num3).raycastSolid)
		{
			Raycast raycast = Raycast.LineSegmentBoxIntersection(origin, dir.normalized, new Vector3((float)num, (float)num2, (float)num3), World.GetBlock(num, num2, num3).raycastBounds);
			if (raycast.hit)
			{
				if (raycast.distance > rad)
				{
					raycast.hit = false;
				}
				return raycast;
			}
		}
		float x = dir.x;
		float y = dir.y;
		float z = dir.z;
		int num4 = (int)Mathf.Sign(x);
		int num5 = (int)Mathf.Sign(y);
		int num6 = (int)Mathf.Sign(z);
		float num7 = Raycast.intbound(origin.x, x);
		float num8 = Raycast.intbound(origin.y, y);
		float num9 = Raycast.intbound(origin.z, z);
		float num10 = (float)num4 / x;
		float num11 = (float)num5 / y;
		float num12 = (float)num6 / z;
		Vector3 zero = Vector3.zero;
		if (x == 0f && y == 0f && z == 0f)
		{
			UnityEngine.Debug.Log("Direction is zero vector");
			return null;
		}
		rad /= Mathf.Sqrt(x * x + y * y + z * z);
		bool hit = false;
		for (;;)
		{
			if (num7 < num8)
			{
				if (num7 < num9)
				{
					if (num7 > rad)
					{
						break;
					}
					num += num4;
					num7 += num10;
					zero.x = (float)(-(float)num4);
					zero.y = 0f;
					zero.z = 0f;
				}
				else
				{
					if (num9 > rad)
					{
						break;
					}
					num3 += num6;
					num9 += num12;
					zero.x = 0f;
					zero.y = 0f;
					zero.z = (float)(-(float)num6);
				}
			}
			else if (num8 < num9)
			{
				if (num8 > rad)
				{
					break;
				}
				num2 += num5;
				num8 += num11;
				zero.x = 0f;
				zero.y = (float)(-(float)num5);
				zero.z = 0f;
			}
			else
			{
				if (num9 > rad)
				{
					break;
				}
				num3 += num6;
				num9 += num12;
				zero.x = 0f;
				zero.y = 0f;
				zero.z = (float)(-(float)num6);
			}
			if (World.GetBlock(num, num2, num3).raycastSolid)
			{
				Raycast raycast2 = Raycast.LineSegmentBoxIntersection(origin, dir.normalized, new Vector3((float)num, (float)num2, (float)num3), World.GetBlock(num, num2, num3).raycastBounds);
				if (raycast2.hit)
				{
					if (raycast2.distance > rad)
					{
						raycast2.hit = false;
					}
					return raycast2;
				}
			}
		}
		return new Raycast(zero, new Vector3((float)num, (float)num2, (float)num3), hit);
	}


	private static float intbound(float s, float ds)
	{
		if (ds < 0f)
		{
			return Raycast.intbound(-s, -ds);
		}
		s = Raycast.mod(s, 1f);
		return (1f - s) / ds;
	}


	private static float mod(float val, float modulus)
	{
		return (val % modulus + modulus) % modulus;
	}
}
