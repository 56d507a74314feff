using System;
using UnityEngine;

public class Player : Entity
{
	public static Player local;

	private static Vector2[] startTouchPoses = new Vector2[999];

	private static string debugText = string.Empty;


	public Player(Vector3 pos) : base(pos)
	{
	}


	public override void Start()
	{
		this.walkForce = 100f;
		this.maxSpeed = 5f;
		this.maxStep = 0.6f;
		this.jumpForce = 8f;
		this.gravity = 15f;
		this.horizontalFriction = 10f;
		this.verticalFriction = 0f;
		this.reach = 8f;
		this.width = 0.8f;
		this.height = 1.8f;
		UnityEngine.Debug.Log("Player Created");
	}


	public override void UpdateEveryFrame(float delta)
	{
		if (!Controls.alive)
		{
			return;
		}
		this.jump = false;
		this.movement = Vector2.zero;
		if (!Controls.fullInvOpen)
		{
			RectTransform rectTransform = (RectTransform)Test.sDPadBackground.transform;
			Vector2 vector = Camera.main.ScreenToViewportPoint(rectTransform.position);
			Vector2 vector2 = rectTransform.sizeDelta / 600f;
			vector2.x /= Camera.main.aspect;
			Vector2 vector3 = vector - vector2 / 2f;
			Vector2 vector4 = Camera.main.ScreenToViewportPoint(Input.mousePosition);
			Vector2 vector5 = vector4 - vector3;
			Vector2 vector6 = new Vector2(vector5.x / vector2.x, vector5.y / vector2.y);
			if (Application.platform == RuntimePlatform.WindowsEditor)
			{
				Player.debugText = "Debug - Windows" + Environment.NewLine;
				Player.debugText = Player.debugText + this.pos + Environment.NewLine;
				if (Input.GetMouseButton(0))
				{
					Vector2 normalized = (vector6 - new Vector2(0.5f, 0.5f)).normalized;
					this.movement.x = normalized.x * Mathf.Cos(-this.yaw) - normalized.y * Mathf.Sin(-this.yaw);
					this.movement.y = normalized.x * Mathf.Sin(-this.yaw) + normalized.y * Mathf.Cos(-this.yaw);
				}
			}
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Began)
				{
					Player.startTouchPoses[touch.fingerId] = Camera.main.ScreenToViewportPoint(touch.position);
				}
				Vector2 vector7 = Camera.main.ScreenToViewportPoint(touch.position);
				Vector2 vector8 = vector7 - vector3;
				Vector2 vector9 = new Vector2(vector8.x / vector2.x, vector8.y / vector2.y);
				Vector2 vector10 = Player.startTouchPoses[touch.fingerId];
				Vector2 vector11 = vector10 - vector3;
				Vector2 vector12 = new Vector2(vector11.x / vector2.x, vector11.y / vector2.y);
				if (vector12.x >= 0f && vector12.y >= 0f && vector12.x <= 1f && vector12.y <= 1f)
				{
					bool flag = vector9.x <= 0.33333334f;
					bool flag2 = vector9.x >= 0.6666667f;
					bool flag3 = vector9.y <= 0.33333334f;
					bool flag4 = vector9.y >= 0.6666667f;
					if (!flag && !flag2 && !flag3 && !flag4)
					{
						this.jump = true;
					}
					else
					{
						Vector2 normalized2 = (vector9 - new Vector2(0.5f, 0.5f)).normalized;
						this.movement.x = normalized2.x * Mathf.Cos(-this.yaw) - normalized2.y * Mathf.Sin(-this.yaw);
						this.movement.y = normalized2.x * Mathf.Sin(-this.yaw) + normalized2.y * Mathf.Cos(-this.yaw);
					}
				}
				else
				{
					bool flag5 = false;
					for (int j = 0; j < Test.sOtherUISolids.Length; j++)
					{
						GameObject gameObject = Test.sOtherUISolids[j];
						if (gameObject != null)
						{
							RectTransform rectTransform2 = (RectTransform)gameObject.transform;
							Vector2 vector13 = Camera.main.ScreenToViewportPoint(rectTransform2.position);
							Vector2 vector14 = rectTransform2.sizeDelta / 600f;
							vector14.x /= Camera.main.aspect;
							Vector2 vector15 = vector13 - vector14 / 2f;
							Vector2 vector16 = vector13 + vector14 / 2f;
							if (vector10.x >= vector15.x && vector10.y >= vector15.y && vector10.x <= vector16.x && vector10.y <= vector16.y)
							{
								flag5 = true;
								break;
							}
						}
					}
					if (!flag5 && touch.phase == TouchPhase.Ended && (vector10 - vector7).magnitude < 0.03f)
					{
						Controls.UseItem(Player.startTouchPoses[touch.fingerId]);
					}
					Vector2 vector17 = touch.deltaPosition / (float)Screen.width * Controls.lookSensitivity;
					this.yaw += vector17.x;
					this.pitch -= vector17.y;
				}
			}
		}
		this.pitch = Mathf.Clamp(this.pitch, -1.57079637f, 1.57079637f);
		Test.sView.transform.eulerAngles = new Vector3(this.pitch, this.yaw, 0f) / 3.14159274f * 180f;
		if (Input.GetKey(KeyCode.UpArrow))
		{
			this.pitch -= 2f * Time.deltaTime;
		}
		if (Input.GetKey(KeyCode.DownArrow))
		{
			this.pitch += 2f * Time.deltaTime;
		}
		if (Input.GetKey(KeyCode.LeftArrow))
		{
			this.yaw -= 2f * Time.deltaTime;
		}
		if (Input.GetKey(KeyCode.RightArrow))
		{
			this.yaw += 2f * Time.deltaTime;
		}
		if (Input.GetKeyDown(KeyCode.RightControl))
		{
			Controls.UseItem(new Vector2(0.5f, 0.5f));
		}
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			this.up = Input.GetKey(KeyCode.W);
			this.down = Input.GetKey(KeyCode.S);
			this.left = Input.GetKey(KeyCode.A);
			this.right = Input.GetKey(KeyCode.D);
			if (Input.GetKeyDown(KeyCode.Space))
			{
				this.jump = true;
			}
			if (this.movement == Vector2.zero)
			{
				string dir = Controls.dir;
				if (this.up)
				{
					dir = "up";
				}
				if (this.down)
				{
					dir = "down";
				}
				if (this.left)
				{
					dir = "left";
				}
				if (this.right)
				{
					dir = "right";
				}
				this.movement = this.GetMovement(dir);
			}
		}
	}


	public override void GetInput(float delta)
	{
		if (Application.platform == RuntimePlatform.WindowsEditor)
		{
			this.jump = Input.GetKey(KeyCode.Space);
		}
		this.hasJetpack = (Inventory.GetAmount(Block.JETPACK) >= 1);
	}


	public override void PostUpdate(float delta)
	{
		Test.sView.transform.position = this.GetCameraPos();
	}


	private void OnGUI()
	{
		GUI.Label(new Rect(5f, 5f, (float)Screen.width, (float)Screen.height), Player.debugText);
	}


	public Vector3 GetCameraPos()
	{
		return this.pos + new Vector3(this.width / 2f, 1.5f, this.width / 2f);
	}


	private Vector2 GetMovement(string dir)
	{
		if (dir == "up")
		{
			return new Vector2(Mathf.Sin(this.yaw), Mathf.Cos(this.yaw));
		}
		if (dir == "down")
		{
			return new Vector2(-Mathf.Sin(this.yaw), -Mathf.Cos(this.yaw));
		}
		if (dir == "right")
		{
			return new Vector2(Mathf.Cos(this.yaw), -Mathf.Sin(this.yaw));
		}
		if (dir == "left")
		{
			return new Vector2(-Mathf.Cos(this.yaw), Mathf.Sin(this.yaw));
		}
		return Vector2.zero;
	}
}
