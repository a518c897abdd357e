/*
 * Runs the in-game offer to buy the next flag tier. PreloadRoutine loads or finds the game and
 * level scenes. Begin then freezes gameplay, counts the flags the player has and would have with
 * one more tier, and shows the offer over the running-game view. Buying hands control to
 * StateStoreTryBuy. On success lives are refilled, and then either a flag is placed and play
 * resumes into returnToState, or a fresh instance of this state opens with updated counts. The
 * back button resumes gameplay and changes to returnToState.
 */
using RenvaTra.Applications;
using RenvaTra.InCommon.StateMachines;
using RenvaTra.MultiTouch;
using System.Collections;
using UnityEngine;

public class StateAskBuyFlags : StateGUIBase
{
    private string levelName;

    private ApplicationState returnToState;
    /// <summary>
    /// When true, a purchase also places a flag and leaves this state. Otherwise the state reopens.
    /// </summary>
    private bool returnOnBuy;

    private GameDesign gameDesign;
    private LevelRoot levelRoot;
    private GameRoot gameRoot;

    private PurchasableItem nextFlagsTier;
    private int flagsOnTierBeforePurchase;

    private ViewAskBuyFlags viewAskBuyFlags;
    private ViewGameRunning viewGameRunning;

    public StateAskBuyFlags(string levelName, ApplicationState returnToState, bool returnOnBuy)
    {
        this.levelName = levelName;

        this.returnToState = returnToState;
        this.returnOnBuy = returnOnBuy;
    }

    #region Load

    public override IEnumerable PreloadRoutine()
    {
        yield return base.PreloadRoutine();

        // Begin uses gameRoot and levelRoot, so both scene loads must finish first.
        yield return LoadOrGetScene<GameRoot>("SceneGame", true, (x) => { gameRoot = x; });
        yield return LoadOrGetScene<LevelRoot>(levelName, true, (x) => { levelRoot = x; });
    }

    #endregion

    #region View & State

    public override void Begin()
    {
        base.Begin();

        Pause();

        gameDesign = moduleGlobal.database.GetFirstAttribute<GameDesign>();

        viewAskBuyFlags = moduleGUI.viewManager.GetView<ViewAskBuyFlags>();
        viewGameRunning = moduleGUI.viewManager.GetView<ViewGameRunning>();

        viewAskBuyFlags.buttonBack.onReleaseInside = (finger) => { ReturnToState(); };
        viewAskBuyFlags.buttonIncreaseMax.onReleaseInside = (finger) => { TryBuyNextFlagsTier(); };

        nextFlagsTier = UnibillUtility.GetNextFlagsTier();
        viewAskBuyFlags.textMaxFlagCost.text = UnibillUtility.ItemToPrice(nextFlagsTier);

        int currentFlags = 0;
        int maxFlags = 0;
        
        int flagTier = UnibillUtility.OwnedFlagTiers();

        // The start point never counts. A checkpoint counts toward currentFlags if its required
        // tier is owned, and toward maxFlags if it needs at most one more tier. Example: with one
        // tier owned and checkpoints requiring tiers 0, 1, 2 and 3, currentFlags is 2, maxFlags is
        // 3 and the offer shows +1.
        for (int i = 0; i < levelRoot.checkpoints.Length; ++i)
        {
            if (levelRoot.checkpoints[i] == levelRoot.playerStartPoint)
            {
                continue;
            }

            int requiresFlagTier = levelRoot.checkpoints[i].requiresFlagTier;
            if (requiresFlagTier <= flagTier)
            {
                ++currentFlags;
            }
            if (requiresFlagTier <= flagTier + 1)
            {
                ++maxFlags;
            }
        }

        viewAskBuyFlags.textFlagsCurrent.SetRange(currentFlags, maxFlags);
        viewAskBuyFlags.textFlagsMax.SetRange(currentFlags, maxFlags);

        // A null next tier means every tier is owned. The buy button group is hidden and the maxed
        // animation loops instead.
        if (nextFlagsTier == null)
        {
            viewAskBuyFlags.textIncreaseNumber.text = string.Empty;
            viewAskBuyFlags.textShowIncreasedNumber.text = string.Empty;
            viewAskBuyFlags.animationInLoop.animationStateName = viewAskBuyFlags.animationMaxedLoop;

            viewAskBuyFlags.groupBuyButton.SetActive(false);
        }
        else
        {
            viewAskBuyFlags.groupBuyButton.SetActive(true);
        }

        viewAskBuyFlags.sequenceAdLoop.Play();

        int currentFlagTier = UnibillUtility.OwnedFlagTiers() + 1;       // This will throw if beyond max flags. 
        flagsOnTierBeforePurchase = gameDesign.flagsForTier[currentFlagTier - 1];
        int increaseByNum = maxFlags - currentFlags;
        
        // The increase label shows only when a further tier exists in flagsForTier. Otherwise it
        // is blanked.
        if (currentFlagTier < gameDesign.flagsForTier.Length)
        {
            viewAskBuyFlags.textIncreaseNumber.text = string.Format("+{0}", increaseByNum);
            viewAskBuyFlags.textShowIncreasedNumber.text = string.Format("+{0}", increaseByNum);
        }
        else
        {
            viewAskBuyFlags.textIncreaseNumber.text = string.Empty;
            viewAskBuyFlags.textShowIncreasedNumber.text = string.Empty;
        }

        viewAskBuyFlags.textFlagsCurrent.text.text = currentFlags.ToString();
        viewAskBuyFlags.textFlagsMax.text.text = currentFlags.ToString();

        moduleGUI.viewManager.SetShowingViews(viewGameRunning, viewAskBuyFlags, moduleGUI.viewManager.GetView<ViewPointer>());
    }

    public override void End()
    {
        base.End();
        viewAskBuyFlags.sequenceAdLoop.SampleEnd();
        viewAskBuyFlags.sequenceAdLoop.Stop();
    }

    #endregion

    private void TryBuyNextFlagsTier()
    {
        if (nextFlagsTier != null)
        {
            // Callbacks are cleared before leaving, so further taps during the transition do
            // nothing. ReturnHere is passed as both of the last two callbacks, so either of those
            // outcomes reopens this state.
            ClearButtonCallbacks();

            if (viewAskBuyFlags.sequenceAdLoop.isPlaying)
            {
                viewAskBuyFlags.sequenceAdLoop.SampleEnd();
                viewAskBuyFlags.sequenceAdLoop.Stop();
            }

            ChangeState(new StateStoreTryBuy("StateAskBuyFlags", nextFlagsTier, OnBuyMaxFlags, ReturnHere, ReturnHere));
        }
    }

    private void OnBuyMaxFlags()
    {
        // Stopped first if it is already running, then played again with the completion callback
        // below.
        if ( viewAskBuyFlags.sequenceJuice.isPlaying )
        {
            viewAskBuyFlags.sequenceJuice.Stop();
        }

        viewAskBuyFlags.groupBuyButton.SetActive(false);

        // With returnOnBuy, the flag is placed and gameplay resumes once the juice sequence ends.
        // Otherwise lives are refilled and the state restarts, so Begin recounts flags with the
        // new tier.
        if (returnOnBuy)
        {
            viewAskBuyFlags.sequenceJuice.Play(() =>
            {
                PlaceFlag();

                RestoreLivesToMax();

                ReturnToState();
            });
        }
        else
        {
            viewAskBuyFlags.sequenceJuice.Play(() =>
            {
                RestoreLivesToMax();
                
                ReturnHere();
            });
        }
    }

    private void ReturnHere()
    {
        // A new instance runs Begin again and recounts flags with the newly owned tier.
        ChangeState(new StateAskBuyFlags(levelName, returnToState, returnOnBuy));
    }

    private void ClearButtonCallbacks()
    {
        // To avoid the button spamming
        viewAskBuyFlags.buttonIncreaseMax.onReleaseInside = (finger) => { };
        viewAskBuyFlags.buttonBack.onReleaseInside = (finger) => { };
    }

    private void PlaceFlag()
    {
        // Places a flag only while used pool flags are below the design maximum. The flag goes at
        // the player's last grounded position.
        if (session.gameSession.usedPoolFlags < gameDesign.GetMaxFlags())
        {
            ++session.gameSession.usedPoolFlags;

            levelRoot.PlaceCheckpointsAtPosition(gameRoot.player.lastGroundedPos, gameRoot.player.currentCheckpoint, gameRoot.player, false, true);
        }
    }

    // Fill all the lives up till Max Lives
    private void RestoreLivesToMax()
    {
        // The label first shows current lives clamped at 0 and padded to two digits (3 shows as
        // 03). The increase animation then runs for the missing maxLives minus extraLives lives.
        int maxLives = moduleGlobal.database.GetFirstAttribute<GameDesign>().GetMaxLives();

        viewGameRunning.livesText.text = Mathf.Max(0, session.gameSession.extraLives).ToString("d2");

        viewGameRunning.PlayIncreaseLives(session.gameSession, maxLives, (maxLives - session.gameSession.extraLives));
    }

    #region Return

    private void ReturnToState()
    {
        // Callbacks are cleared so the back and buy buttons can't fire again while the view
        // transitions out.
        ClearButtonCallbacks();
        Resume();
    }

    #region Pause & Play

    private void Pause()
    {
        // If sheTime is already paused, the whole freeze is skipped, music included.
        if (session.sheTime.paused)
        { 
            return;
        }

        gameRoot.player.Pause();

        foreach (var spikeball in levelRoot.spikeBalls)
        {
            spikeball.Pause();
        }

        gameRoot.worldGUICamera.enabled = false;

        // Only in-use pool items of the matching fireball type are paused.
        foreach (var fireball in gameRoot.poolFireball.poolHome.inUse)
        {
            if (fireball is Fireball)
            {
                (fireball as Fireball).Pause();
            }
        }

        foreach (var fireball in gameRoot.poolFireballLarge.poolHome.inUse)
        {
            if (fireball is FireballLarge)
            {
                (fireball as FireballLarge).Pause();
            }
        }

        // Pausing the shared time provider stops its clock, so stopwatches built on it stop
        // advancing.
        session.sheTime.paused = true;

        Debug.Log("StateAskBuyFlags::Pause::musicPlayer.Pause()");

        session.musicPlayer.Pause();
    }

    private void Resume()
    {
        // All restoring happens in the transition-out callback, so gameplay stays frozen until the
        // view has left, and the state changes only then.
        viewAskBuyFlags.TransitionOut(() =>
        {
            gameRoot.player.Resume();

            foreach (var spikeball in levelRoot.spikeBalls)
            {
                spikeball.Resume();
            }

            gameRoot.worldGUICamera.enabled = true;
            
            foreach (var fireball in gameRoot.poolFireball.poolHome.inUse)
            {
                if (fireball is Fireball)
                {
                    (fireball as Fireball).StartOrResume();
                }
            }

            foreach (var fireball in gameRoot.poolFireballLarge.poolHome.inUse)
            {
                if (fireball is FireballLarge)
                {
                    (fireball as FireballLarge).StartOrResume();
                }
            }

            session.sheTime.paused = false;

            Debug.Log("StateAskBuyFlags::Resume::musicPlayer.Play()");
            session.musicPlayer.Play();

            ChangeState(returnToState);
        });
    }
    #endregion
    #endregion
}
