using UnityEngine;

namespace RenvaTra.MultiTouch
{
	/// <summary>One finger's touch, from the moment it lands until it lifts.</summary>
	public class FingerSession
	{
		public TouchPhase phase;
	}
}
