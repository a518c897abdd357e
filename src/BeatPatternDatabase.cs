/*
 * Resource asset that stores a beat pattern as a flat array of on/off flags and a measure count.
 * Its generate step does nothing, and validation only runs the base checks.
 */
using System;
using RenvaTra.ProgrammableResource;
using UnityEngine;


[Serializable]
public class BeatPatternDatabase : PRScriptableObject
{
	public const int MAX_MEASURES = 16;

	/// <summary>
	/// Static, so one zoom value is shared by every pattern asset.
	/// </summary>
	public static float editorZoomLevel = 1.0f;

	[HideInInspector]
	public bool[] pattern;

	public int measures = 4;
	
	public override string GenerateButtonTitle()
	{
		return "Generate";
	}
	
	public override void OnGenerate(RenvaTra.InCommon.OperationResultHandler pHandler)
	{
	}


	public override void OnValidation(RenvaTra.InCommon.OperationResultHandler pHandler)
	{
		base.OnValidation(pHandler);
	}


}
