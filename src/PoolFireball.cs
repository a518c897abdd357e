/*
 * Pools Fireball instances: fetching activates a fireball with this pool, and returning calls
 * Deativate on it.
 */
using RenvaTra.ProgrammableResource;
using UnityEngine;

public class PoolFireball : PRPool<Fireball>
{
    public override void OnReturnedToPool(Fireball pInstance)
    {
        pInstance.Deativate();
    }

    public override void OnFetchedFromPool(Fireball pInstance)
    {
        pInstance.Activate(this);
    }

    protected override void BeforePoolCreated() { }

    protected override void OnPoolCreated() { }

    protected override void OnPoolSizeChange() { }

    public void ReturnAllToPool()
    {
        // Walks backward because returning an entry can remove it from inUse; non-fireball entries
        // are logged and left in place.
        for(int i = poolHome.inUse.Count - 1; i >= 0; i--)
        {
            if(poolHome.inUse[i] is Fireball)
            {
                ReturnToPool(poolHome.inUse[i] as Fireball);
            }
            else
            {
                Debug.LogWarning(string.Format("Pool contains non fireball object: {0}", poolHome.inUse[i].name));
            }
        }
    }
}
