/*
 * Checks the bet and line buttons on the running game, then passes chosen screens through the
 * reels and win helpers to check what lines and scatters pay.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class ReelsTests
{
    [Fact]
    public void StartShowsCreditsBetAndLineOne()
    {
        Fresh();
        Assert.Equal(new[] { "1000", "1", "1", "1" }, new[] { Text("credits"), Text("bet"), Text("lines"), Text("total_bet") });
        Assert.Contains("line numbers: 1 |", Shown);
    }

    [Fact]
    public void SpinTakesTheBetThenCountsTheLineWinIn()
    {
        Fresh();
        Do("spin");
        Assert.Equal("999", Text("credits"));
        // A second press while the reels turn is ignored, so credits stay at 999.
        Do("spin");
        Assert.Equal("999", Text("credits"));
        Assert.Contains("paylines shown: 1" + Environment.NewLine, Shown);
        // The first spin stops reel 2 at 13, so its rows show strip entries 13 to 15; getSymbolAt
        // takes half symbols, so 2 is the middle row, seven8.
        Assert.Equal("seven8", Scene.ui.reelObjects[2].GetComponent<Wheel>().getSymbolAt(2).GetComponent<SpriteRenderer>().sprite.name);
        Do("wait 3");
        // Three sevens at bet 1 pay 50, so 999 + 50 = 1049.
        Assert.Equal(new[] { "1049", "50" }, new[] { Text("credits"), Text("paid") });
    }

    [Fact]
    public void BetOneGoesUpToFiveOrWhatTheCreditsAllowThenBackToOne()
    {
        Fresh();
        Assert.Equal("2 3 4 5 1", string.Join(" ", Enumerable.Range(0, 5).Select(_ => After("betone", "bet"))));
        Do("no_lines");
        SlotsPreferences.Instance.Credits = 6;
        // With two lines and 6 credits, bet 2 costs 4 and bet 3 costs 6; bet 4 would cost 8, so
        // the bet wraps to 1.
        Assert.Equal("2/4 3/6 1/2", string.Join(" ", Enumerable.Range(0, 3).Select(_ => After("betone", "bet", "total_bet"))));
    }

    [Fact]
    public void BetMaxPlaysTwentyLinesAtTheHighestBetTheCreditsAllow()
    {
        Fresh(before: prefs => prefs.Credits = 60);
        // Twenty lines at bet 3 use all 60 credits; bet 4 would need 80.
        Do("betmax");
        Assert.Equal(new[] { "20", "3", "60", "0" }, new[] { Text("lines"), Text("bet"), Text("total_bet"), Text("credits") });
        Assert.Contains("line numbers: " + string.Join(" ", Enumerable.Range(1, 20)) + " |", Shown);
    }

    [Fact]
    public void LinesGoUpToTwentyAndBackShownThenClearedAfterTwoSeconds()
    {
        Fresh();
        Do("no_lines");
        Assert.Equal(new[] { "2", "2" }, new[] { Text("lines"), Text("total_bet") });
        Assert.Contains("line numbers: 1 2 | paylines shown: 1 2" + Environment.NewLine, Shown);
        Do("wait 1.5");
        Assert.Contains("paylines shown: " + Environment.NewLine, Shown);
        // Nineteen presses take the lines from 2 up to 20 and then wrap to 1; Skip(17) keeps the
        // last two results.
        Assert.Equal("20 1", string.Join(" ", Enumerable.Range(0, 19).Select(_ => After("no_lines", "lines")).ToList().Skip(17)));
    }

    private static string[][] reels(params string[] rows)
    {
        // Each string is a row of symbol numbers, top to bottom, turned into reels[reel][row]
        // names.
        return Enumerable.Range(0, 5).Select(reel => rows.Select(row => ResultChecker.Instance.getSymbolResultData(row[reel] - '0').name).ToArray()).ToArray();
    }
    private static float win(int lines, float betIndex, string[][] shown, out ArrayList wins, out ArrayList scatters)
    {
        return ResultChecker.Instance.processResult(lines, shown, betIndex, out wins, out scatters);
    }

    [Fact]
    public void LinesPayTheirSymbolTimesTheBet()
    {
        ArrayList wins, scatters;
        Assert.Equal(50, win(1, 0, reels("01234", "88812", "12345"), out wins, out scatters));
        ResultItem item = (ResultItem)wins[0];
        Assert.Equal((1, "seven8", "1,0 1,1 1,2"), (item.line, item.resultData.name, string.Join(" ", item.symbolsPositions.Cast<Vector2>().Select(p => p.x + "," + p.y))));
        Assert.Equal(5 * 500, win(1, 4, reels("01234", "88888", "12345"), out wins, out scatters));
        // The run breaks at reel 2 after two sevens, too few to pay.
        Assert.Equal(0, win(1, 0, reels("01234", "88182", "12345"), out wins, out scatters));
        Assert.Empty(wins);
    }

    [Fact]
    public void OnlyPlayedLinesPayAndScattersCountAnywhere()
    {
        ArrayList wins, scatters;
        Assert.Equal(0, win(1, 0, reels("00012", "12345", "23456"), out wins, out scatters));
        Assert.Equal(5, win(2, 0, reels("00012", "12345", "23456"), out wins, out scatters));
        // No line has three alike starting from reel 0: the scatter never pays on a line, and the
        // four top cherries miss reel 0.
        Assert.Equal(0, win(20, 0, reels("90000", "19993", "23456"), out wins, out scatters));
        Assert.Equal(4, scatters.Count);
    }
}
