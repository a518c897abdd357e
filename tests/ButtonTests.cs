/*
 * Tests the data privacy button and the direction search of SelectableButton over the buttons
 * built by Scenes.Menu. Dispose clears DATA_PRIVACY_URL so that an address set by one test cannot
 * reach the next. Press captures the console output while the button gets the given number of
 * mouse presses, followed by one regain of application focus.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using Xunit;
using Direction = SelectableButton.Direction;

public class ButtonTests : IDisposable
{
    public ButtonTests()
    {
        Host.Reset();
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("DATA_PRIVACY_URL", null);
    }

    static string Press(GameObject button, int times)
    {
        return Play.Output(() =>
        {
            for (int i = 0; i < times; i++)
            {
                button.SendMessage("OnMouseDown");
            }
            button.SendMessage("OnApplicationFocus", true);
        });
    }

    [Fact]
    public void PrivacyButtonOpensTheAddressThenChecksTheOptOutOnFocus()
    {
        GameObject button = Host.Make("DataPrivacyButton");
        button.AddComponent<DataPrivacyButtonTK2D>();

        string withoutAddress = Press(button, 2);
        // Splitting on a text gives one more part than it has occurrences, so two presses must log
        // the warning exactly twice.
        Assert.Equal(2, withoutAddress.Split("Warning: Failed to get data privacy url").Length - 1);
        Assert.DoesNotContain("opt-out", withoutAddress);

        Environment.SetEnvironmentVariable("DATA_PRIVACY_URL", "http://localhost/privacy");
        string withAddress = Press(button, 2);
        Assert.Equal(2, withAddress.Split("Application.OpenURL: http://localhost/privacy").Length - 1);
        Assert.Contains("opt-out status", withAddress);
        // A focus message with no press before it logs no opt-out check.
        Assert.DoesNotContain("opt-out", Press(button, 0));
    }

    [Fact]
    public void MenuFindsTheNearestButtonInLineAndFallsBackOnlyWhereThereIsNone()
    {
        SelectableButton[] buttons = Scenes.Menu();
        SelectableButton extra = buttons[6];
        foreach (SelectableButton button in buttons)
        {
            button.SetNeighboursFrom(buttons, extra, null, null, null);
        }

        Assert.Same(buttons[1], buttons[0].GetButtonInDirection(Direction.Right));
        Assert.Same(buttons[3], buttons[0].GetButtonInDirection(Direction.Up));
        Assert.Same(buttons[4], buttons[5].GetButtonInDirection(Direction.Left));
        Assert.Same(buttons[2], buttons[5].GetButtonInDirection(Direction.Down));
        // buttons[4] has no button above it, so the fallback buttons[6] comes back; Left of
        // buttons[0] and Down of buttons[2] also find nothing yet give null, so the one fallback
        // passed does not serve those directions.
        Assert.Same(extra, buttons[4].GetButtonInDirection(Direction.Up));
        Assert.Null(buttons[0].GetButtonInDirection(Direction.Left));
        Assert.Null(buttons[2].GetButtonInDirection(Direction.Down));
    }

    [Fact]
    public void SearchPassesOverUnselectableButtonsAndGivesUpInARing()
    {
        SelectableButton[] buttons = Scenes.Menu();
        foreach (SelectableButton button in buttons)
        {
            button.SetNeighboursFrom(buttons, null, null, null, null);
        }
        Host.Set(buttons[1], "currentlySelectable", false);
        Assert.Same(buttons[2], buttons[0].GetButtonInDirection(Direction.Right));

        // buttons[2] is now unselectable and points right back to buttons[1], so a search from
        // buttons[0] would go round between them; it must end with null instead of looping.
        Host.Set(buttons[2], "currentlySelectable", false);
        Host.Set(buttons[2], "neighbourRight", buttons[1]);
        Assert.Null(buttons[0].GetButtonInDirection(Direction.Right));
    }
}
