/*
 * Each test begins with Fresh, presses buttons through Do and reads Text and Shown to check the
 * sound toggle, the paytable panel, the menu, the no-credits message, the exit dialog and ad
 * points.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using static Play;

public class DialogTests
{
    [Fact]
    public void SoundOffSilencesEverySoundAndOnBringsTheAmbienceBack()
    {
        Fresh();
        Do("audio");
        // One press turns sound off; the button then shows audio_on and a spin plays nothing.
        Assert.Contains("audio(audio_on)", Shown);
        Do("spin");
        Assert.Contains("sound: off | playing:  |", Shown);
        Do("audio");
        Assert.Contains("audio(audio_off)", Shown);
        Assert.Contains("sound: on | playing: ambience", Shown);
    }

    [Fact]
    public void PaytableSlidesInAndOutOnItsButtonAnotherButtonOrBack()
    {
        Fresh();
        Do("paytable");
        Assert.Contains("[paytable_panel] at x 0.00", Shown);
        Assert.Contains("paytable(back_to_game)", Shown);
        // Each of these closes the panel, which is then reopened for the next round.
        foreach (string command in new[] { "paytable", "betone", "back" })
        {
            Do(command);
            Assert.DoesNotContain("[paytable_panel]", Shown);
            Do("paytable");
        }
        // The betone press that closed the panel still raised the bet from 1 to 2.
        Assert.Equal("2", Text("bet"));
    }

    [Fact]
    public void MenuDialogHoldsTheButtonsUntilBackClosesIt()
    {
        Fresh();
        Do("leader");
        // A spin under the open menu is ignored; once back closes the menu, a spin takes the bet
        // of 1.
        Do("spin");
        Assert.Contains("[menu]", Shown);
        Assert.Equal("1000", Text("credits"));
        Do("back");
        Do("spin");
        Assert.DoesNotContain("[menu]", Shown);
        Assert.Equal("999", Text("credits"));
    }

    [Fact]
    public void NoCreditsOpensTheMenuAndAMessageThatClosesAfterTwoSeconds()
    {
        Fresh(before: prefs => prefs.Credits = 0);
        foreach (string button in new[] { "spin", "betone", "betmax" })
        {
            // With no credits, each of the three buttons opens the menu and the message instead of
            // playing.
            Do(button);
            Assert.Contains("[menu]", Shown);
            Assert.Contains("[message] at x 0.00: title: No credits!", Shown);
            Do("wait 1.5");
            Assert.DoesNotContain("[message]", Shown);
            Do("back");
        }
    }

    [Fact]
    public void BackOpensTheExitDialogWhoseNoGivesTheButtonsBackAndYesQuits()
    {
        Fresh();
        Do("back");
        Assert.Contains("[exit]", Shown);
        Do("no");
        Do("spin");
        Assert.DoesNotContain("[exit]", Shown);
        // The spin after no takes its bet, so the buttons work again.
        Assert.Equal("999", Text("credits"));
        Do("back");
        Assert.False(Application.quitRequested);
        Do("yes");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void AdPointsAddCreditsShowAMessageAndCountUpInTheMenu()
    {
        Fresh();
        Do("leader");
        MySingleton<UnityAdsExample>.Instance.PointsCallback(120);
        Do("wait 1");
        // Credits become 1000 + 120, and the menu counter climbs 120 / 20 = 6 a frame before it
        // ends on exactly 120.
        Assert.Equal(new[] { "1120", "120" }, new[] { Text("credits"), Text("winnings") });
        Assert.Contains("[message] at x 0.00: title: 120 | text: credits have been added to your account", Shown);
        Do("wait 1");
        Assert.DoesNotContain("[message]", Shown);
    }
}
