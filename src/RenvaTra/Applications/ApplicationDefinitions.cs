using System;
using System.IO;
using System.Linq;
using RenvaTra.ChainReactions;
using RenvaTra.InCommon;
using RenvaTra.InCommon.StateMachines;
using RenvaTra.ProgrammableValidation;
using RenvaTra.ProgrammableResource;
using UnityEngine;
using Object = UnityEngine.Object;
#if UNITY_EDITOR
using UnityEditor;
#endif

namespace RenvaTra.Applications
{
	#region AppModule
	
	public class ApplicationModule : PRScriptableObject
	{
		public string[] scenesToLoad = new string[0];

		public PRDatabase database = new PRDatabase();

		[NonSerialized]
		public bool isLoaded;
		
		internal SceneRoot[] sceneRoots = new SceneRoot[0];
		
		public virtual void Setup() {}

		#region Overrides of PRScriptableObject
		
		public override string GenerateButtonTitle()
		{
			return "Assemble from '../Database' and '../Scenes'";
		}

		/// <summary>
		/// Fills the database with the assets in the folder Database beside this asset, and the
		/// scenes to load with the names of the scenes in the folder Scenes beside it.
		/// </summary>
		public override void OnGenerate(OperationResultHandler pHandler)
		{
#if UNITY_EDITOR
			string folder = Path.GetDirectoryName(AssetDatabase.GetAssetPath(this));

			database.attributes = AssetDatabase.FindAssets("t:ScriptableObject", new[] { folder + "/Database" })
				.Select(guid => AssetDatabase.LoadAssetAtPath<ScriptableObject>(AssetDatabase.GUIDToAssetPath(guid)))
				.ToList();

			scenesToLoad = AssetDatabase.FindAssets("t:SceneAsset", new[] { folder + "/Scenes" })
				.Select(guid => Path.GetFileNameWithoutExtension(AssetDatabase.GUIDToAssetPath(guid)))
				.ToArray();
#endif
		}

		public override void OnValidation(OperationResultHandler pHandler)
		{
			base.OnValidation(pHandler);
		}
		
		#endregion
	}
	#endregion
	
	#region AnAppStateMachine
	
	public class ApplicationStateMachine : StateMachine
	{
		public Func<IApplicationLoadState> CreateLoadState
			= () => new ApplicationLoadState();

		#region Overrides of StateMachine

		/// <summary>
		/// Runs the target's preload routine synchronously. If the routine yields Preload, a load
		/// state takes over and is given the partly run chain and the real target.
		/// </summary>
		protected override IState VerifyState(IState state)
		{
			if (state is IApplicationState)
			{
				if (CreateLoadState == null)
				{
					throw new Exception("CreateLoadState is null");
				}

				var ch = new ChainReaction();
				if (NeedsPreload(state as IApplicationState, ch))
				{
					var loadState = CreateLoadState();
					
					loadState.BeginLoad(ch, state as IApplicationState);

					state = loadState;
				}
			}
			return base.VerifyState(state);
		}

		#endregion

		private bool NeedsPreload(IApplicationState newState, ChainReaction ch)
		{
			// Already preloaded states are entered directly.
			if (newState.hasBeenPreloaded)
			{
				return false;
			}

			bool needsPreloading = false;
			ch.Add(new EnumeratorChainReactionEvent(newState.PreloadRoutine().GetEnumerator(),
				x =>
					{
						if (x is LoadOperationMessage && ((LoadOperationMessage)x) == LoadOperationMessage.Preload)
						{
							needsPreloading = true;
						}
					}));

			// Caps the synchronous stepping, so a routine that never ends or yields Preload throws
			// instead of freezing.
			var tmaxIterations = 1000000;
			// Stops at the first Preload yield. The load state continues the chain from that
			// point.
			while (!needsPreloading && ch.Count > 0 && tmaxIterations-- > 0)
			{
				ch.Update();
			}

			if (tmaxIterations <= 0)
			{
				throw new Exception("Infinite Load Error");
			}

			return needsPreloading;
		}
	}
	
	#endregion
	
	#region ASceneRoot
	
	public abstract class SceneRoot : PVMonoBehaviour, IDisposableObject
	{
		public const string TAG = "SceneRoot";
		
		protected abstract void OnValidateSceneRoot(OperationResultHandler resultHandler);

		protected abstract void OnDisposeSceneRoot();

		#region Overrides of PVMonoBehaviour

		protected override void OnValidation(OperationResultHandler resultHandler)
		{
			OnValidateSceneRoot(resultHandler);

			// Assigning a tag missing from the project's tag list throws, so the tag is set only
			// when it exists.
			if (AssertTagExists(TAG))
			{
				gameObject.tag = TAG;
			}
		}
		
		#endregion

		#region Implementation of IDisposableObject
		
		public bool isDisposed { get; private set; }

		public void Dispose()
		{
			// Marked disposed before the override runs. Destroy takes effect at the end of the
			// frame.
			isDisposed = true;
			OnDisposeSceneRoot();
			Object.Destroy(gameObject);
		}
		
		#endregion

		private void OnDrawGizmos()
		{
			CheckSceneIntegrity();
		}
		
		/// <summary>
		/// Editor-only, run on each gizmo redraw. Keeps the root unparented with an identity
		/// transform, so scene content sits at world coordinates.
		/// </summary>
		private void CheckSceneIntegrity()
		{
			if (Application.isPlaying) return;
			
			if (transform.parent != null)
			{
				transform.parent = null;
			}

			if (transform.localPosition != Vector3.zero)
			{
				transform.localPosition = Vector3.zero;
			}

			if (transform.localRotation != Quaternion.identity)
			{
				transform.localRotation = Quaternion.identity;
			}

			if (transform.localScale != Vector3.one)
			{
				transform.localScale = Vector3.one;
			}
		}
	}
	
	#endregion
	
}
