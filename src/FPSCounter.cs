/*
 * Measures frame rate from a coroutine: each frame adds timeScale/deltaTime, and every
 * updateInterval seconds the average of those values is published in current.
 */
using UnityEngine;
using System.Collections;

public class FPSCounter
{
	public float updateInterval = 0.5f;


	public float current;

	private float accum = 0;
	private int frames = 100;
	private float timeleft;
	private float delta;

	public FPSCounter()
	{
		timeleft = updateInterval;
	}

	public IEnumerator Update()
	{
		while (true) 
		{
			delta = Time.deltaTime;
			timeleft -= delta;
			// At deltaTime 0.02 and timeScale 1 this adds 50, so a steady run gives current 50.
			accum += (Time.timeScale / delta);
			++frames;

			if( timeleft <= 0.0f )
			{
				current = accum / frames; 
				timeleft = updateInterval;
				accum = 0.0f;
				frames = 0;
			}
			yield return null;
		}
	}
}
