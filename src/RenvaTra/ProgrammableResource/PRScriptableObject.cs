using System;
using System.Collections.Generic;
using System.Linq;
using RenvaTra.InCommon;
using UnityEngine;

namespace RenvaTra.ProgrammableResource
{
	/// <summary>
	/// An asset with a button in its inspector: the button's title, and what pressing it generates.
	/// </summary>
	public abstract class PRScriptableObject : ScriptableObject
	{
		public abstract string GenerateButtonTitle();

		public abstract void OnGenerate(OperationResultHandler pHandler);

		public virtual void OnValidation(OperationResultHandler pHandler)
		{
		}
	}

	[Serializable]
	public class PRDatabase
	{
		public List<ScriptableObject> attributes = new List<ScriptableObject>();

		public T GetFirstAttribute<T>() where T : ScriptableObject
		{
			return attributes.OfType<T>().FirstOrDefault();
		}
	}

	[Serializable]
	public class PRPoolHome
	{
		public List<Component> available = new List<Component>();

		public List<Component> inUse = new List<Component>();
	}
}
