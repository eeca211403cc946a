/*
 * Checks the bonus and its recharge timer, free spins from scatters, progress saved and read back,
 * and the services started on launch.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static Play;

public class ProgressTests
{
    [Fact]
    public void BonusPaysWhenReadyThenCountsDownItsPeriod()
    {
        Fresh();
        Do("bonus");
        // The first bonus pays 250, so 1000 becomes 1250.
        Assert.Equal(new[] { "1250", "250" }, new[] { Text("credits"), Text("paid") });
        Assert.Matches("^BONUS 0[12]:[0-5][0-9]$", Text("bonus"));
        Assert.Contains("bonus levels: 3", Shown);
        // A second press during the countdown pays nothing.
        Do("bonus");
        Assert.Equal("1250", Text("credits"));
        // Moving the last time back by one recharge period makes the bonus ready by the next
        // second.
        SlotsPreferences.Instance.LastTime -= SlotsPreferences.Instance.RechargePeriod;
        Do("wait 1");
        Assert.Equal("BONUS READY", Text("bonus"));
        // The second bonus pays 500, more than the first.
        Do("bonus");
        Assert.Equal("1750", Text("credits"));
    }

    [Fact]
    public void ThreeScattersGiveTenFreeSpinsThatWinThreeTimes()
    {
        Fresh(10);
        Do("betmax");
        Do("wait 4");
        Do("spin");
        Do("wait 1");
        Assert.Equal("9 Free Spins Left", Text("free_spins"));
        float credits = SlotsPreferences.Instance.Credits;
        Do("wait 3");
        // The spin button is gone while the free spins run.
        Assert.Null(Scene.find("spin"));
        Do("wait 60");
        Assert.NotNull(Scene.find("spin"));
        float paid = float.Parse(Text("paid"));
        Assert.True(paid > 0);
        // The total paid is shown as a third times three; for example, 30 paid shows Win 10 x3.
        Assert.Equal("Win " + paid / 3 + " x3", Text("free_spins_win"));
        Assert.Equal(credits + paid + "", Text("credits"));
    }

    [Fact]
    public void ProgressSavedOnLosingFocusIsThereFromTheNextRunsFirstFrame()
    {
        Fresh();
        Do("audio");
        Do("spin");
        Do("wait 3");
        Host.Focus(false);
        Restart();
        Assert.Equal("1049", Text("credits"));
        Assert.Contains("sound: off", Shown);
        Assert.Equal(("Guest", 1), (SlotsPreferences.Instance.User, SlotsPreferences.Instance.SpinCount));
    }

    [Fact]
    public void AFreshPreferencesReadsTheSaveAndKeepsItsValuesOverAnUnreadableOne()
    {
        Fresh();
        SlotsPreferences.Instance.MiniGameOrder = new[] { 3, 1, 2, 5, 4 };
        SlotsPreferences.Instance.saveExternalData();
        SlotsPreferences read = new SlotsPreferences();
        Assert.Equal(new[] { 3, 1, 2, 5, 4 }, read.MiniGameOrder);
        // Sound set to loud makes the whole file unreadable, so Credits keeps 1000 instead of
        // taking 5.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "slots.json"), "{\"Credits\": 5, \"Sound\": \"loud\"}");
        read.tryReadExternalData();
        Assert.Equal(1000, read.Credits);
    }

    [Fact]
    public void StartLoadsAdsAndSignsInAPlayerSavedAsSignedIn()
    {
        Fresh();
        Assert.True(MySingleton<AndroidAdMobController>.Instance.adsLoaded);
        Assert.False(MySingleton<playgames.GameManager>.Instance.authenticated);
        // Sign-in runs only when the saved preferences say the player had signed in.
        Fresh(before: prefs => prefs.HasLogInGplus = true);
        Assert.True(MySingleton<playgames.GameManager>.Instance.authenticated);
    }
}
