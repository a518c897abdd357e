using System.Linq;
using RenvaTra.InCommon;
using UnityEngine;

namespace RenvaTra.ProgrammableValidation
{
	/// <summary>
	/// Validates itself on Awake: each failed result of OnValidation is logged as an error.
	/// </summary>
	public abstract class PVMonoBehaviour : MonoBehaviour
	{
		private OperationResultHandler resultHandler;

		protected abstract void OnValidation(OperationResultHandler pResultHandler);

		private void Awake()
		{
			resultHandler = LogFailure;
			OnValidation(resultHandler);
		}

		private void LogFailure(OperationResultMessage pMessage)
		{
			if (!pMessage.success)
			{
				Debug.LogError(string.Format("{0}: {1}", name, pMessage.message));
			}
		}

		private bool Report(string message)
		{
			resultHandler(new OperationResultMessage { success = false, message = message, source = this });
			return false;
		}

		protected bool AssertNotNull(object pObject, string pName)
		{
			return pObject != null || Report(string.Format("{0} is not set", pName));
		}

		protected bool AssertLayerExists(string pLayer)
		{
			return LayerMask.NameToLayer(pLayer) != -1 || Report(string.Format("Layer '{0}' does not exist", pLayer));
		}

		protected bool AssertTagExists(string pTag)
		{
			try
			{
				gameObject.CompareTag(pTag);
				return true;
			}
			catch (UnityException)
			{
				return Report(string.Format("Tag '{0}' does not exist", pTag));
			}
		}

		/// <summary>
		/// The component on the child at the path of names, in which * matches any one child; with
		/// no path, on this object. Reported, and null, when there is none.
		/// </summary>
		protected T GetElement<T>(string pPath = null) where T : Component
		{
			Transform element = pPath == null ? transform : Find(transform, pPath.Split('/'), 0);
			T component = element == null ? null : element.GetComponent<T>();

			if (component == null)
			{
				Report(string.Format("No {0} at '{1}'", typeof(T).Name, pPath));
			}
			return component;
		}

		private static Transform Find(Transform parent, string[] names, int index)
		{
			if (index == names.Length)
			{
				return parent;
			}

			return Enumerable.Range(0, parent.childCount)
				.Select(i => parent.GetChild(i))
				.Where(child => names[index] == "*" || child.name == names[index])
				.Select(child => Find(child, names, index + 1))
				.FirstOrDefault(found => found != null);
		}
	}
}
