using Sequences;
using UnityEngine;

public class ViewAskBuyFlags : View
{
    public DefaultButton buttonBack;
    public DefaultButton buttonIncreaseMax;

    public GameObject groupBuyButton;

    public TextMesh textMaxFlagCost;
    public TextMesh textIncreaseNumber;
    public TextMesh textShowIncreasedNumber;

    public TextCounter textFlagsCurrent;
    public TextCounter textFlagsMax;

    public AnimationLoop animationInLoop;
    /// <summary>
    /// This is a plain state name, unlike animationInLoop, whose animationStateName is read.
    /// </summary>
    public string animationMaxedLoop;

    public SequencePlayer sequenceAdLoop;
    public SequencePlayer sequenceJuice;
}
