using System;
using System.Collections;
using RenvaTra.ChainReactions;
using RenvaTra.InCommon.StateMachines;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace RenvaTra.Applications
{
	/// <summary>What a preload routine yields when it has to load before its state can begin.</summary>
	public enum LoadOperationMessage
	{
		Preload
	}

	public interface IApplicationState : IState
	{
		bool hasBeenPreloaded { get; set; }

		IEnumerable PreloadRoutine();
	}

	public interface IApplicationLoadState : IState
	{
		void BeginLoad(ChainReaction chain, IApplicationState target);
	}

	/// <summary>
	/// Steps the rest of the target's preload routine, one step a frame, then changes to the target.
	/// </summary>
	public class ApplicationLoadState : IApplicationLoadState
	{
		private ChainReaction chain;
		private IApplicationState target;

		public StateMachine stateMachine { get; set; }

		public void BeginLoad(ChainReaction chain, IApplicationState target)
		{
			this.chain = chain;
			this.target = target;
		}

		public void Begin()
		{
		}

		public void Update()
		{
			if (chain.Count > 0)
			{
				chain.Update();
			}
			else
			{
				target.hasBeenPreloaded = true;
				stateMachine.ChangeState(target);
			}
		}

		public void End()
		{
		}
	}

	public class ApplicationState : IApplicationState
	{
		public StateMachine stateMachine { get; set; }

		public bool hasBeenPreloaded { get; set; }

		public virtual IEnumerable PreloadRoutine()
		{
			yield break;
		}

		public virtual void Begin()
		{
		}

		public virtual void Update()
		{
		}

		public virtual void End()
		{
		}

		protected void ChangeState(IState state)
		{
			stateMachine.ChangeState(state);
		}

		/// <summary>
		/// Hands on the scene's root of type T. A scene that is not loaded yet is loaded additively
		/// after yielding Preload, so a load state takes over.
		/// </summary>
		protected IEnumerable LoadOrGetScene<T>(string sceneName, bool required, Action<T> onLoaded) where T : SceneRoot
		{
			T root = Object.FindObjectOfType<T>();

			if (root == null)
			{
				yield return LoadOperationMessage.Preload;

				SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
				root = Object.FindObjectOfType<T>();
			}

			if (root == null && required)
			{
				Debug.LogError(string.Format("Scene '{0}' has no {1}", sceneName, typeof(T).Name));
			}

			onLoaded(root);
		}
	}
}
