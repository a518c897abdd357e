using System;
using RenvaTra.InCommon;
using RenvaTra.ProgrammableResource;

[Serializable]
public class GameDesign : PRScriptableObject
{
    /// <summary>
    /// How many flags may be placed, by the number of flag tiers owned: one entry more than there
    /// are tiers.
    /// </summary>
    public int[] flagsForTier = new int[0];

    public int maxLives;

    public int GetMaxFlags()
    {
        return flagsForTier[UnibillUtility.OwnedFlagTiers()];
    }

    public int GetMaxLives()
    {
        return maxLives;
    }

    public override string GenerateButtonTitle()
    {
        return "Generate";
    }

    public override void OnGenerate(OperationResultHandler pHandler)
    {
    }
}
