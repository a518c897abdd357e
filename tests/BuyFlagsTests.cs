/*
 * Drives the buy-flags dialog of a level through the application state machine, and also checks
 * the fireball pool, state preloading and nested chain-reaction routines. Each test builds a fresh
 * Level1 scene with the tier list given to Scenes.BuyFlags. OpenDialog buys tiers with payment
 * allowed, refuses payment again, then switches to StateAskBuyFlags; that switch goes through
 * ApplicationLoadState, and the dialog is current only after six frames. View reads the dialog's
 * view from the GUI module, and returnState is where the dialog hands control back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RenvaTra.Applications;
using RenvaTra.ChainReactions;
using RenvaTra.InCommon.StateMachines;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class BuyFlagsTests
{
    readonly SheMain main;
    readonly ApplicationState returnState = new ApplicationState();

    public BuyFlagsTests()
    {
        Host.Reset();
        main = Scenes.BuyFlags("Level1", new[] { 0, 1, 2, 2, 3 });
    }

    ViewAskBuyFlags View()
    {
        return main.moduleGUI.viewManager.GetView<ViewAskBuyFlags>();
    }

    /// <summary>Opens the dialog with the store holding the tiers bought, and lets the load state load its scenes.</summary>
    void OpenDialog(int tiersBought)
    {
        // Payment is allowed only while these tiers are bought, so any later buy is refused unless
        // a test allows it again.
        Unibiller.acceptPayment = true;
        for (int i = 0; i < tiersBought; i++)
        {
            Unibiller.initiatePurchase(UnibillUtility.GetNextFlagsTier());
        }
        Unibiller.acceptPayment = false;

        main.stateMachine.ChangeState(new StateAskBuyFlags("Level1", returnState, true));
        Assert.IsType<ApplicationLoadState>(main.stateMachine.currentState);
        Host.Frames(6);
        Assert.IsType<StateAskBuyFlags>(main.stateMachine.currentState);
    }

    [Fact]
    public void DialogCountsTheFlagsOfTheNextTierAndComesBackUnpaid()
    {
        OpenDialog(1);
        // With one tier bought, the dialog offers the next one: its price, two more flags, and a
        // counter running from 2 to 4.
        Assert.Equal("$1.99", View().textMaxFlagCost.text);
        Assert.Equal("+2", View().textIncreaseNumber.text);
        Assert.Equal(2, View().textFlagsCurrent.from);
        Assert.Equal(4, View().textFlagsCurrent.to);
        Assert.True(main.session.sheTime.paused);
        Assert.Equal(0, Object.FindObjectOfType<SpikeBall>().GetComponent<Animator>().speed);
        Assert.False(Object.FindObjectOfType<GameRoot>().worldGUICamera.enabled);

        IState dialog = main.stateMachine.currentState;
        // Payment is refused here, so the press replaces the dialog with a new StateAskBuyFlags
        // instead of returning, and the buy button stays shown.
        View().buttonIncreaseMax.gameObject.SendMessage("OnMouseUpAsButton");
        Assert.IsType<StateAskBuyFlags>(main.stateMachine.currentState);
        Assert.NotSame(dialog, main.stateMachine.currentState);
        Assert.True(View().groupBuyButton.activeSelf);

        // Back restores the return state and undoes each pause the dialog set up: game time, the
        // spike ball's animator and the world GUI camera.
        View().buttonBack.gameObject.SendMessage("OnMouseUpAsButton");
        Assert.Same(returnState, main.stateMachine.currentState);
        Assert.False(main.session.sheTime.paused);
        Assert.Equal(1, Object.FindObjectOfType<SpikeBall>().GetComponent<Animator>().speed);
        Assert.True(Object.FindObjectOfType<GameRoot>().worldGUICamera.enabled);
    }

    [Fact]
    public void EveryTierBoughtHidesTheBuyButtonAndLoopsTheMaxedAnimation()
    {
        OpenDialog(3);
        Assert.False(View().groupBuyButton.activeSelf);
        Assert.Equal("MaxedLoop", View().animationInLoop.animationStateName);
        Assert.Equal(string.Empty, View().textIncreaseNumber.text);
    }

    [Fact]
    public void PaidPurchasePlacesAFlagWhereTheHeroLastStoodAndFillsTheLives()
    {
        OpenDialog(0);
        PlayerController player = Object.FindObjectOfType<GameRoot>().player;
        Unibiller.acceptPayment = true;
        View().buttonIncreaseMax.gameObject.SendMessage("OnMouseUpAsButton");
        Host.Frames(30);

        Assert.Same(returnState, main.stateMachine.currentState);
        // The bought flag becomes the checkpoint at lastGroundedPos, one pool flag is used, and
        // the lives read 5, shown with two digits as 05.
        Assert.Equal("Flag(Clone)", player.NameOfCurrentCheckpoint);
        Assert.Equal(player.lastGroundedPos, player.currentCheckpoint.transform.position);
        Assert.Equal(1, main.session.gameSession.usedPoolFlags);
        Assert.Equal(5, main.session.gameSession.extraLives);
        Assert.Equal("05", main.moduleGUI.viewManager.GetView<ViewGameRunning>().livesText.text);
    }

    [Fact]
    public void PoolGrowsPastItsSizeAndTakesItsFireballsBack()
    {
        PoolFireball pool = null;
        Host.Load("ScenePool", () => { pool = Scenes.Pool<Fireball>(3); });
        List<Fireball> fetched = new List<Fireball>();
        for (int i = 0; i < 5; i++)
        {
            fetched.Add(pool.FetchFromPool());
        }
        // The pool was built for three fireballs yet hands out five, each active; after
        // ReturnAllToPool all five are kept as available.
        Assert.Equal(5, pool.poolHome.inUse.Count);
        Assert.All(fetched, x => Assert.True(x.gameObject.activeSelf));

        pool.ReturnToPool(fetched[0]);
        Assert.Equal(4, pool.poolHome.inUse.Count);
        Assert.False(fetched[0].gameObject.activeSelf);

        pool.ReturnAllToPool();
        Assert.Empty(pool.poolHome.inUse);
        Assert.Equal(5, pool.poolHome.available.Count);
    }

    class LoadingState : ApplicationState
    {
        public bool endless;

        /// <summary>
        /// Keeps yielding null for as long as endless is set; otherwise the first value is
        /// LoadOperationMessage.Preload.
        /// </summary>
        public override IEnumerable PreloadRoutine()
        {
            while (endless)
            {
                yield return null;
            }
            yield return LoadOperationMessage.Preload;
        }
    }

    [Fact]
    public void StateMachineEntersAPreloadedStateDirectlyAndRefusesAnEndlessLoad()
    {
        ApplicationStateMachine machine = new ApplicationStateMachine();
        LoadingState loading = new LoadingState();
        machine.ChangeState(loading);
        // A state not yet preloaded is first wrapped in ApplicationLoadState, and two updates
        // carry the load through to the state itself.
        Assert.IsType<ApplicationLoadState>(machine.currentState);
        machine.Update();
        machine.Update();
        Assert.Same(loading, machine.currentState);

        LoadingState preloaded = new LoadingState { hasBeenPreloaded = true };
        machine.ChangeState(preloaded);
        Assert.Same(preloaded, machine.currentState);

        // The throw comes out of ChangeState itself, so an endless preload is caught within that
        // call rather than on a later Update.
        Exception error = Assert.Throws<Exception>(() => machine.ChangeState(new LoadingState { endless = true }));
        Assert.Equal("Infinite Load Error", error.Message);
    }

    static IEnumerable Inner()
    {
        yield return 2;
        yield return 3;
    }

    static IEnumerator Outer()
    {
        yield return 1;
        // Outer yields both an IEnumerable and an IEnumerator of the same routine, and the chain
        // runs each in place, so 2 and 3 come out twice between 1 and 4.
        yield return Inner();
        yield return Inner().GetEnumerator();
        yield return 4;
    }

    [Fact]
    public void RoutineRunsYieldedRoutinesNested()
    {
        List<object> yielded = new List<object>();
        ChainReaction chain = new ChainReaction();
        chain.Add(new EnumeratorChainReactionEvent(Outer(), yielded.Add));
        while (chain.Count > 0)
        {
            chain.Update();
        }
        Assert.Equal(new object[] { 1, 2, 3, 2, 3, 4 }, yielded);
    }
}
