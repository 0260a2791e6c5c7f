using System;
using UnityEngine;

public class WindowOut : MonoBehaviour
{
	private Animator animator;
	private Action openedCallBack;
	// Start is called before the first frame update
	void Start()
	{
		animator = GetComponent<Animator>();
	}

	// Update is called once per frame
	void Update()
	{
		
	}

	public void Open(Action opened)
	{
		openedCallBack = opened;
		animator.Play("opening");
		// The collider is optional; when present it is switched off and never re-enabled here.
		var collider2D = GetComponent<Collider2D>();
		if (collider2D!=null)
		{
			collider2D.enabled = false;
		}
	}

	public void OnAnimationOpenEnding()
	{
		if (openedCallBack != null)
		{
			openedCallBack();
		}
	}
}
