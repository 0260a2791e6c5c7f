/*
 * Pulses the idle colour alpha of the attached touch button between minAlpha and maxAlpha,
 * reversing direction at each limit; enabling restarts it at the midpoint, rising.
 */
using InControl;
using UnityEngine;

public class TouchButtonAnimation : MonoBehaviour
{
	private TouchButtonControl button;
	public float maxAlpha = 1,minAlpha = 0.2f,interval=1;
	private float current;
	bool isAdding;
	Color color;
	// Start is called before the first frame update
	void Start()
	{
		button = GetComponent<TouchButtonControl>();
		color = button.button.IdleColor;
	}

	// Update is called once per frame
	void Update()
	{
		color.a = current;
		button.button.IdleColor = color;
		// Each one-way sweep takes interval seconds, e.g. (1 - 0.2) / 1 gives 0.8 alpha per
		// second; the alpha written above is the previous frame's value.
		float delta = (maxAlpha-minAlpha) * Time.deltaTime/interval;
		if (isAdding)
		{
			current+=delta;
			if (current>=maxAlpha)
			{
				isAdding = false;
			}
		}
		else
		{
			current-=delta;
			if (current<=minAlpha)
			{
				isAdding = true;
			}
		}
	}

	private void OnEnable()
	{
		current = (maxAlpha+minAlpha)/2;
		isAdding = true;
	}
}
