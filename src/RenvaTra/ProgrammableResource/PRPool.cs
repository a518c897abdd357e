using UnityEngine;

namespace RenvaTra.ProgrammableResource
{
	/// <summary>
	/// Keeps instances of the prefab for reuse: poolSize of them are made on Awake, and one more
	/// each time a fetch finds none available.
	/// </summary>
	public abstract class PRPool<T> : MonoBehaviour where T : Component
	{
		public T prefab;

		public int poolSize;

		public PRPoolHome poolHome = new PRPoolHome();

		public abstract void OnReturnedToPool(T pInstance);

		public abstract void OnFetchedFromPool(T pInstance);

		protected abstract void BeforePoolCreated();

		protected abstract void OnPoolCreated();

		protected abstract void OnPoolSizeChange();

		private void Awake()
		{
			BeforePoolCreated();

			for (int i = 0; i < poolSize; i++)
			{
				poolHome.available.Add(Instantiate(prefab));
			}

			OnPoolCreated();
		}

		public T FetchFromPool()
		{
			T instance;

			if (poolHome.available.Count > 0)
			{
				instance = (T)poolHome.available[0];
				poolHome.available.RemoveAt(0);
			}
			else
			{
				instance = Instantiate(prefab);
				OnPoolSizeChange();
			}

			poolHome.inUse.Add(instance);
			OnFetchedFromPool(instance);

			return instance;
		}

		public void ReturnToPool(T pInstance)
		{
			poolHome.inUse.Remove(pInstance);
			poolHome.available.Add(pInstance);
			OnReturnedToPool(pInstance);
		}
	}
}
