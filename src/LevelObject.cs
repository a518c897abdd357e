/*
 * Resource asset that ties a scene to unlockable items and to progress values that are held only
 * at runtime: times, death count and links to other levels. Validation reports a missing scene
 * object, and in edit mode copies that object's name into sceneName. The time getters all format
 * through BuildTimeString.
 */
using RenvaTra.InCommon;
using RenvaTra.ProgrammableResource;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelObject : PRScriptableObject
{
	public UnityEngine.Object sceneObject;

	public string sceneName;

	public List<SwagItem> unlocks = new List<SwagItem>();

	public const int DEATHS_NA = -1;

	/// <summary>
	/// Sentinel for "no time recorded". Because it is far beyond a day, formatting it directly
	/// yields TIME_OVERFLOW_MESSAGE.
	/// </summary>
	public const float TIME_NONE = 1000000000;

	public const string TIME_OVERFLOW_MESSAGE = "???";

	public const float STARTING_DIMINISHING_RETURNS = 1f;
	
	/// <summary>
	/// Unity serialization does not save these fields into the asset.
	/// </summary>
	[NonSerialized]
	public DateTime lastCompletedDate;

	[NonSerialized]
	public float currentTime	= TIME_NONE;

	[NonSerialized]
	public float bestTime		= TIME_NONE;

	[NonSerialized]
	public int fewestDeaths		= DEATHS_NA;

	[NonSerialized]
	public float goldDiminishingReturns;

	[NonSerialized]
	public int levelNumber;

	[NonSerialized]
	public string dialogueKey;

	[NonSerialized]
	public LevelObject requiredLevel;

	[NonSerialized]
	public LevelObject nextLevel;

	public override string GenerateButtonTitle()
	{
		return "Generate";
	}

	public override void OnGenerate(OperationResultHandler pHandler)
	{
	}
	
	public override void OnValidation(OperationResultHandler pHandler)
	{
		base.OnValidation(pHandler);

		if (sceneObject == null)
		{
			pHandler(new OperationResultMessage
			         	{
							success = false,
							message = "No sceneObject",
							source = this
			         	});
		}
		else if (!Application.isPlaying)
		{
			// Runs only outside play mode, so the stored name follows the assigned object while
			// editing and is left unchanged during play.
			sceneName = sceneObject.name;
		}
	}

	public string GetBestTimeAsString()
	{
		// An exact float comparison works because bestTime holds the sentinel value exactly until
		// a real time replaces it.
		if (bestTime == TIME_NONE)
		{
			return string.Empty;
		}
		else
		{
			return BuildTimeString(bestTime);
		}
	}

	public string GetCurrentTimeAsString(float extraTime = 0)
	{
		// For example, currentTime 10 plus extraTime 2.5 is formatted as "00:12.50".
		return BuildTimeString(currentTime + extraTime);
	}

	public string GetTimeAsString(float time)
	{
		return BuildTimeString(time);
	}

	/// <summary>
	/// Hundredths are truncated. For example, 75.456 s gives 456 ms * 0.1 = 45, shown as
	/// "01:15.45". A whole day or more shows TIME_OVERFLOW_MESSAGE.
	/// </summary>
	private string BuildTimeString(float seconds)
	{
		TimeSpan timeSpan = TimeSpan.FromSeconds(seconds);
		// For example, 1e9 seconds is about 11574 days, so this branch returns "???".
		if (timeSpan.Days > 0)
		{
			return TIME_OVERFLOW_MESSAGE;
		}
		else if (timeSpan.Hours > 0)
		{
			// For example, 3725.5 s gives 1 h, 2 min, 5 s and 500 ms, which is shown as
			// "01:02:05.50".
			return string.Format("{0:00}:{1:00}:{2:00}.{3:00}",
			                     timeSpan.Hours,
								 timeSpan.Minutes,
			                     timeSpan.Seconds, (int)(timeSpan.Milliseconds * 0.1f));
		}
		else
		{
			return string.Format("{0:00}:{1:00}.{2:00}",
								 timeSpan.Minutes,
								 timeSpan.Seconds, (int)(timeSpan.Milliseconds * 0.1f));
		}
	}
}
