/*
 * A game clock that moves only by the delta passed to Update and stands still while paused is
 * true.
 */
using UnityEngine;
using RenvaTra.ChainReactions;

public class SheTimeProvider : ITimeProvider
{
	private float time;
	public float deltaTime { get; private set; }
	public bool paused;

	public SheTimeProvider(float startTime = 0)
	{
		this.time = startTime;
	}

	public float Now()
	{
		return time;
	}

	public void Update(float delta)
	{
		if(paused) return;

		deltaTime = delta;
		this.time += deltaTime;
	}
}
