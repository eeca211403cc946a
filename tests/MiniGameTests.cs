/*
 * Starts with four spins already made, so the next spin is the fifth and opens a mini game; the
 * tests then check the order of the games, their prizes and how a game is cancelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;
using static Play;

public class MiniGameTests
{
    // the fifth spin brings the first mini game
    private static void openMiniGame()
    {
        Fresh(before: prefs => prefs.SpinCount = 4);
        Do("spin");
        Do("wait 5");
        Assert.Contains("[minigame]", Shown);
    }

    [Fact]
    public void TheScheduledSpinOpensTheNextOfFiveShuffledGames()
    {
        openMiniGame();
        // MiniGameOrder holds 1 to 5 in a shuffled order, and its first entry names the game
        // shown.
        int[] order = SlotsPreferences.Instance.MiniGameOrder;
        Assert.Equal(new[] { 1, 2, 3, 4, 5 }, order.OrderBy(game => game));
        Assert.Equal("Mini game " + order[0] + ": pick a box", Text("title"));
        string credits = Text("credits");
        // A spin while the mini game is open costs nothing.
        Do("spin");
        Assert.Equal(credits, Text("credits"));
    }

    [Fact]
    public void APickWinsNothingOrLosesNeverBelowZeroAndTheReelsPlayOn()
    {
        HashSet<int> outcomes = new HashSet<int>();
        for (int box = 1; box <= 4; box++)
        {
            openMiniGame();
            // Ten credits let a negative prize show the floor at zero.
            SlotsPreferences.Instance.Credits = 10;
            Do("pick" + box);
            float prize = float.Parse(Scene.ui.miniGameObject.GetComponent<minigame.MiniGameObjects>().items[box - 1].text);
            Do("wait 5");
            // For example, a prize of -25 leaves max(0, -15) = 0 credits, and a prize of 5 leaves
            // 15.
            Assert.Equal(Math.Max(0, 10 + prize) + "", Text("credits"));
            if (prize > 0)
            {
                Assert.Equal(prize + "", Text("paid"));
            }
            Assert.DoesNotContain("[minigame]", Shown);
            Assert.False(Scene.ui.dialogShown);
            outcomes.Add(Math.Sign(prize));
        }
        // Over the four boxes, with the same seed each time, prizes above, at and below zero all
        // appear.
        Assert.Equal(3, outcomes.Count);
    }

    [Fact]
    public void CloseOrBackCancelsTheMiniGame()
    {
        foreach (string command in new[] { "close", "back" })
        {
            openMiniGame();
            string credits = Text("credits");
            Do(command);
            Assert.DoesNotContain("[minigame]", Shown);
            // The next spin costs 1, so the reels play again after cancelling.
            Do("spin");
            Assert.Equal(float.Parse(credits) - 1 + "", Text("credits"));
        }
    }
}
