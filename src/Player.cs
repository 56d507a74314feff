/*
 * Turns each frame's touch, mouse and keyboard input into the entity's movement, jump, yaw and
 * pitch fields, and keeps the camera object Test.sView aimed and placed to match. UpdateEveryFrame
 * sorts each touch by where it started. Touches that start inside the D-pad rectangle either steer
 * or jump. Any other touch turns the view, or uses an item if it is a short tap. The start point
 * of each touch is kept in the shared static startTouchPoses, keyed by finger id, so later frames
 * of the same touch can look it up. PostUpdate then moves the view to GetCameraPos after the
 * entity update.
 */
using System;
using UnityEngine;

public class Player : Entity
{
	public static Player local;

	/// <summary>
	/// Viewport-space start point of each touch, indexed directly by fingerId. It is written only
	/// in the TouchPhase.Began frame and read in every later frame of that touch.
	/// </summary>
	private static Vector2[] startTouchPoses = new Vector2[999];

	private static string debugText = string.Empty;


	public Player(Vector3 pos) : base(pos)
	{
	}


	/// <summary>
	/// Sets the movement and size tuning fields inherited from Entity on this instance.
	/// </summary>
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


	/// <summary>
	/// Returns before the reset below when Controls.alive is false, so jump and movement then keep
	/// whatever values they last held.
	/// </summary>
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
			RectTransform dPadRect = (RectTransform)Test.sDPadBackground.transform;
			Vector2 dPadCenter = Camera.main.ScreenToViewportPoint(dPadRect.position);
			// The rect size is scaled by 1/600 and its x by the camera aspect, and the result is
			// treated as a size in viewport units so it can be compared with viewport points.
			Vector2 dPadSize = dPadRect.sizeDelta / 600f;
			dPadSize.x /= Camera.main.aspect;
			Vector2 dPadMin = dPadCenter - dPadSize / 2f;
			Vector2 mousePos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
			Vector2 mouseOffset = mousePos - dPadMin;
			// The position is normalised across the pad: (0,0) is its lower-left corner and (1,1)
			// its upper-right, so the pad centre maps to (0.5,0.5).
			Vector2 mouseOnDPad = new Vector2(mouseOffset.x / dPadSize.x, mouseOffset.y / dPadSize.y);
			if (Application.platform == RuntimePlatform.WindowsEditor)
			{
				Player.debugText = "Debug - Windows" + Environment.NewLine;
				Player.debugText = Player.debugText + this.pos + Environment.NewLine;
				if (Input.GetMouseButton(0))
				{
					Vector2 direction = (mouseOnDPad - new Vector2(0.5f, 0.5f)).normalized;
					// Rotates the pad offset by -yaw so that "up" on the pad follows the view
					// heading. At yaw 0 movement equals direction. A press exactly at the centre
					// normalises to zero, so it gives no movement.
					this.movement.x = direction.x * Mathf.Cos(-this.yaw) - direction.y * Mathf.Sin(-this.yaw);
					this.movement.y = direction.x * Mathf.Sin(-this.yaw) + direction.y * Mathf.Cos(-this.yaw);
				}
			}
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (touch.phase == TouchPhase.Began)
				{
					Player.startTouchPoses[touch.fingerId] = Camera.main.ScreenToViewportPoint(touch.position);
				}
				Vector2 touchPos = Camera.main.ScreenToViewportPoint(touch.position);
				Vector2 touchOffset = touchPos - dPadMin;
				Vector2 touchOnDPad = new Vector2(touchOffset.x / dPadSize.x, touchOffset.y / dPadSize.y);
				Vector2 startPos = Player.startTouchPoses[touch.fingerId];
				Vector2 startOffset = startPos - dPadMin;
				Vector2 startOnDPad = new Vector2(startOffset.x / dPadSize.x, startOffset.y / dPadSize.y);
				// The test uses the start point, so a finger that began on the pad keeps steering
				// after it slides off. touchOnDPad can then fall outside 0..1.
				if (startOnDPad.x >= 0f && startOnDPad.y >= 0f && startOnDPad.x <= 1f && startOnDPad.y <= 1f)
				{
					bool inLeftThird = touchOnDPad.x <= 1f / 3;
					bool inRightThird = touchOnDPad.x >= 2f / 3;
					bool inBottomThird = touchOnDPad.y <= 1f / 3;
					bool inTopThird = touchOnDPad.y >= 2f / 3;
					// Only the centre ninth of the pad jumps. For example, (0.5,0.5) is in no
					// outer third and jumps, while (0.9,0.5) is in the right third and steers with
					// direction (1,0) before rotation.
					if (!inLeftThird && !inRightThird && !inBottomThird && !inTopThird)
					{
						this.jump = true;
					}
					else
					{
						Vector2 direction = (touchOnDPad - new Vector2(0.5f, 0.5f)).normalized;
						this.movement.x = direction.x * Mathf.Cos(-this.yaw) - direction.y * Mathf.Sin(-this.yaw);
						this.movement.y = direction.x * Mathf.Sin(-this.yaw) + direction.y * Mathf.Cos(-this.yaw);
					}
				}
				else
				{
					// Touches that begin over any non-null rectangle in sOtherUISolids are treated
					// as UI presses, so they never use an item.
					bool onOtherUI = false;
					for (int j = 0; j < Test.sOtherUISolids.Length; j++)
					{
						GameObject solid = Test.sOtherUISolids[j];
						if (solid != null)
						{
							RectTransform solidRect = (RectTransform)solid.transform;
							Vector2 solidCenter = Camera.main.ScreenToViewportPoint(solidRect.position);
							Vector2 solidSize = solidRect.sizeDelta / 600f;
							solidSize.x /= Camera.main.aspect;
							Vector2 solidMin = solidCenter - solidSize / 2f;
							Vector2 solidMax = solidCenter + solidSize / 2f;
							if (startPos.x >= solidMin.x && startPos.y >= solidMin.y && startPos.x <= solidMax.x && startPos.y <= solidMax.y)
							{
								onOtherUI = true;
								break;
							}
						}
					}
					// A tap is a touch that ends less than 0.03 viewport units from where it
					// started. It uses the item at the start point.
					if (!onOtherUI && touch.phase == TouchPhase.Ended && (startPos - touchPos).magnitude < 0.03f)
					{
						Controls.UseItem(Player.startTouchPoses[touch.fingerId]);
					}
					// Drag is scaled by screen width and sensitivity. Yaw and pitch are in
					// radians, as the conversion below shows.
					Vector2 look = touch.deltaPosition / Screen.width * Controls.lookSensitivity;
					this.yaw += look.x;
					this.pitch -= look.y;
				}
			}
		}
		// Pitch is clamped to ±π/2 before it is applied. The arrow keys below change pitch after
		// the clamp, so their effect is clamped on the next frame.
		this.pitch = Mathf.Clamp(this.pitch, -Mathf.PI / 2, Mathf.PI / 2);
		Test.sView.transform.eulerAngles = new Vector3(this.pitch, this.yaw, 0f) / Mathf.PI * 180f;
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
			// Keys steer only when no mouse or touch movement was set this frame. Later checks
			// override earlier ones, so right wins over left, left over down, and down over up.
			// With no key held, Controls.dir is used.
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


	/// <summary>
	/// In the editor, jump follows whether Space is held. hasJetpack is true whenever the inventory
	/// holds at least one JETPACK.
	/// </summary>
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
		GUI.Label(new Rect(5f, 5f, Screen.width, Screen.height), Player.debugText);
	}


	public Vector3 GetCameraPos()
	{
		// Offsets to the centre of the footprint, raised 1.5. For example, width 0.8 gives pos +
		// (0.4, 1.5, 0.4).
		return this.pos + new Vector3(this.width / 2f, 1.5f, this.width / 2f);
	}


	/// <summary>
	/// Maps a direction word to a ground-plane vector relative to yaw. At yaw 0, "up" gives (0,1)
	/// and "right" gives (1,0). Any other string gives zero.
	/// </summary>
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
