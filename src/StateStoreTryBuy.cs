/*
 * A state that buys one store item. Begin subscribes to the store's three purchase outcomes, logs
 * the attempt with its source, and starts the purchase. Whichever outcome comes first unsubscribes
 * all three handlers and then calls its matching action, so a later answer from the store reaches
 * none of them.
 */
using System;
using UnityEngine;

/// <summary>
/// Asks the store for the item. Each outcome stops listening to the store and runs its action.
/// </summary>
public class StateStoreTryBuy : StateGUIBase
{
    /// <summary>
    /// Labels the attempt in the log.
    /// </summary>
    private string source;
    private PurchasableItem item;

    private Action onSuccess;
    private Action onCancelled;
    private Action onFailed;

    public StateStoreTryBuy(string source, PurchasableItem item, Action onSuccess, Action onCancelled, Action onFailed)
    {
        this.source = source;
        this.item = item;

        this.onSuccess = onSuccess;
        this.onCancelled = onCancelled;
        this.onFailed = onFailed;
    }

    public override void Begin()
    {
        base.Begin();

        // Listens first: the store may answer inside the call.
        Unibiller.onPurchaseComplete += OnPurchaseComplete;
        Unibiller.onPurchaseCancelled += OnPurchaseCancelled;
        Unibiller.onPurchaseFailed += OnPurchaseFailed;

        Debug.Log(string.Format("{0}: buying {1}", source, item.Id));
        Unibiller.initiatePurchase(item);
    }

    private void StopListening()
    {
        Unibiller.onPurchaseComplete -= OnPurchaseComplete;
        Unibiller.onPurchaseCancelled -= OnPurchaseCancelled;
        Unibiller.onPurchaseFailed -= OnPurchaseFailed;
    }

    private void OnPurchaseComplete(PurchasableItem purchased)
    {
        // Unsubscribe before the action runs, so a purchase the action starts does not call back
        // into this state.
        StopListening();
        onSuccess();
    }

    private void OnPurchaseCancelled(PurchasableItem purchased)
    {
        StopListening();
        onCancelled();
    }

    private void OnPurchaseFailed(PurchasableItem purchased)
    {
        StopListening();
        onFailed();
    }
}
