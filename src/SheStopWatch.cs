/*
 * Measures elapsed time on a SheTimeProvider's clock rather than real time, so it stops advancing
 * while that provider is paused. savedTime carries the total across Stop and Start.
 */
using System;
using RenvaTra.ChainReactions;

public class SheStopWatch
{
	private SheTimeProvider timeProvider;

	public System.TimeSpan Elapsed
	{
		get
		{
			return TimeSpan.FromSeconds(totalTime);
		}
	}

	public bool IsRunning { get; private set; }

	private float startTime;
	private float savedTime;
	
	private float totalTime
	{
		get
		{
			if (IsRunning)
			{
				// Example: with savedTime 3, a start at Now 10 and a current Now of 12, the total
				// is 5 seconds.
				return timeProvider.Now() - startTime + savedTime;
			}

			return savedTime;
		}
	}

	public SheStopWatch(SheTimeProvider timeProvider)
	{
		if (timeProvider == null)
		{
			UnityEngine.Debug.LogError("TimeProvider can't be null!");
		}

		this.timeProvider = timeProvider;
		this.IsRunning = false;
	}

	public void Start()
	{
		savedTime = totalTime;
		startTime = timeProvider.Now();
		IsRunning = true;
	}

	public void Stop()
	{
		savedTime = totalTime;
		IsRunning = false;
	}

	public void Reset()
	{
		savedTime = 0;
		startTime = timeProvider.Now();
	}
}
