/*
 * Reads touches every frame and exposes static Axis and RightButtonDown for other scripts. Without
 * touches, a held left mouse button acts as finger 0. A stick finger is kept across frames,
 * otherwise the first left-half touch is taken. Any right-half touch counts as pressed. Axis.x
 * snaps to -1, 0 or 1 by the finger's horizontal offset from stickBg.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class VirtualJoystick : MonoBehaviour
{
	public Image stickBg;
	public Image stickFg;
	public float stickDeadZone = 30;
	public float stickFarthest = 160;
	
	public Image cutButton;
	public Image jumpButton;
	
	public float showAlpha = 0.7f;
	
	private List<Image> buttonImages;
	private int lastFrameStickFingerId = -1;
	private static Vector2 _axis;
	public static Vector2 Axis => _axis;
	private static bool _rightButtonDown;
	public static bool RightButtonDown => _rightButtonDown;
	private bool rightButtonPressedLastFrame;
	private Tweener stickTween1, stickTween2;
	private bool showStickLastFrame;
	private bool showButtonLastFrame;

	private void Awake()
	{
		Input.multiTouchEnabled = true;
	}

	// Start is called before the first frame update
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		Touch[] touches = Input.touches;
		int stickFingerId = -1;
		Vector3 stickPosition = Vector3.zero;
		_rightButtonDown = false;
		if (touches.Length == 0 && Input.GetMouseButton(0))
		{
			touches = new Touch[1];
			touches[0] = new Touch() {position = Input.mousePosition, fingerId = 0};
		}

		// Keeping last frame's finger first lets the stick finger stay in control even after
		// sliding into the right half.
		if (lastFrameStickFingerId >= 0)
		{
			foreach (var touch in touches)
			{
				if (touch.fingerId == lastFrameStickFingerId)
				{
					stickFingerId = touch.fingerId;
					stickPosition = touch.position;
				}
			}
		}

		foreach (var touch in touches)
		{
			// Only runs while no finger is kept, so the first left-half touch in array order wins.
			if (touch.position.x <= Screen.width / 2 && stickFingerId < 0)
			{
				stickFingerId = touch.fingerId;
				stickPosition = touch.position;
			}
		}

		bool rightButtonPressed = false;
		foreach (var touch in touches)
		{
			if (touch.position.x > Screen.width / 2)
			{
				rightButtonPressed = true;
			}
		}
		// Down only on the frame a right-half touch begins.
		_rightButtonDown = rightButtonPressed && !rightButtonPressedLastFrame;
		rightButtonPressedLastFrame = rightButtonPressed;

		// With stickDeadZone 30, an offset of -45 gives -1 and an offset of 20 gives 0.
		var d = stickPosition - stickBg.transform.position;
		if (stickFingerId < 0)
		{
			_axis.x = 0;
		}
		else if (d.x <= -stickDeadZone)
		{
			_axis.x = -1;
		}
		else if (d.x >= stickDeadZone)
		{
			_axis.x = 1;
		}
		else
		{
			_axis.x = 0;
		}

		lastFrameStickFingerId = stickFingerId;
	}
}
