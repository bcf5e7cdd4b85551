/*
 * Plays the game scene through the host from scripted input and then checks the output log, the
 * named controls and static game state. Each script line is a time in seconds and a command: quit,
 * show, focus, pause, screen or a click. Scene.Start loads the scene and runs it to the script's
 * quit, and Scene.Run continues that session with times still counted from the start.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>The game scene's jobs, driven through the host with scripted input.</summary>
public class GameTests
{
    /// <summary>
    /// A click at 2 s on (512, 260), the front screen's New Game button.
    /// </summary>
    static readonly string[] NewGame = Scene.Click(2, 512, 260);

    [Fact]
    public void StartShowsTheFrontScreenWithMusicAdvertAndAKeptUserId()
    {
        string output = Scene.Start("game", "0.5 quit");
        Assert.True(game.isFree);
        Assert.InRange(Scene.Control("Fade_Overlay").GetAlpha(), 0.4f, 0.6f);
        Assert.NotNull(Scene.Control("FullVersion_Button"));
        // The free edition offers the full version and has no Extras button, which is why
        // ExtrasScreenLinksAndBack calls GotoExtrasScreen directly.
        Assert.Null(Scene.Control("Extras_Button"));
        Assert.Matches(@"RevMob\.ShowFullscreen\(\)|ChartBoost\.ShowAdvert\(""FrontEnd""\)", output);
        Scene.Run("3 quit");
        Assert.Equal(0f, Scene.Control("Fade_Overlay").GetAlpha());
        Assert.Equal("FrontMusic", SoundManager.The().PlayingBackground.clip.name);
        string user = Analytics.GetUserId();
        Assert.StartsWith("user_", user);
        Assert.Contains(Analytics.GetTestGroup(), new[] { "_A", "_B" });

        // A second start reads the saved PlayerPrefs and keeps the user.
        PlayerLoop.Reset();
        PlayerPrefs.Reload();
        Host.Load("game");
        Scene.Run("1 quit");
        Assert.Equal(user, Analytics.GetUserId());
    }

    [Fact]
    public void FrontScreenButtons()
    {
        Scene.Start("game", Scene.Click(1.5f, 512, 40).Concat(Scene.Click(2, 512, 169)).Append("2.5 quit").ToArray());
        Assert.Contains("ChartBoost.ShowMoreApps()", Scene.Output.ToString());
        Assert.Contains("OpenURL: http://links.example/game_ios", Scene.Output.ToString());

        // The round's controls are not there 0.5 s after the click but are there by 2.5 s, with
        // New Game logged and the hospital music playing.
        Scene.Run(Scene.Click(3, 512, 260).Append("3.5 quit").ToArray());
        Assert.Null(Scene.Control("Button_B_Press"));
        Scene.Run("5.5 quit");
        Assert.Contains("Analytics.LogEvent(New Game", Scene.Output.ToString());
        Assert.NotNull(Scene.Control("Button_B_Press"));
        Assert.Equal("HospitalMusic", SoundManager.The().PlayingBackground.clip.name);
    }

    [Fact]
    public void HospitalRoundScoresPressesOnTheBeat()
    {
        // game.txt holds recorded presses on the beat, and 50 s of them keep the player alive past
        // the 30 s mark.
        string output = Scene.Start("game", Scene.Sample("game.txt", 0, 50));
        Assert.DoesNotContain("Died", output);
        Assert.Contains("SurvivedSeconds_30", output);
        Assert.NotNull(Scene.Control("Button_A_Moving"));
        // Life stays near full, so the lights overlay stays nearly clear.
        Assert.InRange(Scene.Control("Lights_Overlay").GetAlpha(), 0f, 0.2f);
    }

    [Fact]
    public void MissedBeatsKillAndTheDiedPopupShowsTheTime()
    {
        // Without presses the player dies by 25 s. The popup is still hidden then and is shown by
        // 35 s.
        string output = Scene.Start("game", NewGame.Append("25 show").ToArray());
        Assert.Contains("Died", output);
        Assert.Null(Scene.Control("Died_Top_Image"));
        Scene.Run("35 quit");
        Assert.NotNull(Scene.Control("Died_Top_Image"));
        // The time is padded with leading spaces and ends in one space, and the pattern allows 10
        // up to just under 20 seconds.
        Assert.Matches(@"^ +1\d\.\d+ seconds $", ((UIControl_Text)Scene.Control("Score_Text")).GetText());
    }

    [Theory]
    [InlineData("focus false")]
    [InlineData("pause true")]
    public void LosingFocusOrPausingMidRoundCountsAsDeath(string message)
    {
        string output = Scene.Start("game", NewGame.Append("8 " + message).Append("8.1 quit").ToArray());
        Assert.Contains("Died", output);
    }

    [Fact]
    public void SurvivedPopupShowsTheZenPercentage()
    {
        Scene.Start("game", Scene.Sample("game.txt", 0, 20));
        // Past 356 s the round calls this; the free edition's trial ends every round before then.
        game.MainScreen.Survived();
        string output = Scene.Run("35 quit");
        Assert.Contains("Survived", output);
        Assert.NotNull(Scene.Control("Survived_Top_Image"));
        Assert.Matches(@"^ +\d+\.\d+ %$", ((UIControl_Text)Scene.Control("Score_Text")).GetText());
    }

    [Fact]
    public void RetryPopupRetriesExitsAndUpsells()
    {
        // Dying at 8 s through lost focus, the retry popup has shown one of the two adverts by 16
        // s.
        Scene.Start("game", NewGame.Append("8 focus false").Append("16 quit").ToArray());
        Assert.Matches(@"RevMob\.ShowPopup\(\)|ChartBoost\.ShowAdvert\(""Retry_Popup""\)", Scene.Output.ToString());
        // On the retry popup, (512, 246) opens the upsell link, (512, 353) retries and (512, 138)
        // goes back to the front screen.
        Scene.Run(Scene.Click(17, 512, 246).Append("17.5 quit").ToArray());
        Assert.Contains("OpenURL: http://links.example/game_ios", Scene.Output.ToString());

        Scene.Run(Scene.Click(18, 512, 353).Append("20 quit").ToArray());
        Assert.Contains("Retry:RequestNewGame", Scene.Output.ToString());
        Assert.Null(Scene.Control("Died_Top_Image"));
        Assert.NotNull(Scene.Control("Button_B_Press"));

        Scene.Run("21 focus false", "30 quit");
        Scene.Run(Scene.Click(31, 512, 138).Append("32 quit").ToArray());
        Assert.Contains("Retry:GoToFrontScreen", Scene.Output.ToString());
        Assert.NotNull(Scene.Control("NewGame_Button"));
    }

    [Fact]
    public void TrialCutsTheRoundEvenWithTheCheatOnAndTheEyesCloseOnTheWay()
    {
        Scene.Start("game", "1 quit");
        // With CHEAT on there are no presses and yet no death by 82 s. The eyelids are there at 75
        // s and gone by 82 s, leaving black and the tunnel light. By 115 s the trial ends the
        // round with its own popup and no score.
        game.The.CHEAT = true;
        try
        {
            Scene.Run(NewGame.Append("75 quit").ToArray());
            Assert.NotNull(Scene.Control("Top_EyeLid"));
            Scene.Run("82 quit");
            Assert.Null(Scene.Control("Top_EyeLid"));
            Assert.NotNull(Scene.Control("Blank_Black"));
            Assert.NotNull(Scene.Control("Tunnel_Light"));
            Assert.DoesNotContain("Died", Scene.Output.ToString());
            Scene.Run("115 quit");
        }
        finally { game.The.CHEAT = false; }
        Assert.Contains("Died", Scene.Output.ToString());
        Assert.NotNull(Scene.Control("Trial_Top_Image"));
        Assert.Null(Scene.Control("Score_Text"));
    }

    [Fact]
    public void ExtrasScreenLinksAndBack()
    {
        Scene.Start("game", "1 quit");
        game.The.GotoExtrasScreen();
        // Clicks at (512, 454), (512, 374) and (512, 294) open the song, the wallpaper and more
        // games. (512, 214) at 4.5 s goes back; the front screen is not yet shown at 5 s but is by
        // 6 s.
        Scene.Run(Scene.Click(2.5f, 512, 454).Concat(Scene.Click(3, 512, 374)).Concat(Scene.Click(3.5f, 512, 294)).Append("4 quit").ToArray());
        string output = Scene.Output.ToString();
        Assert.Contains("OpenURL: http://content.example/content/song.mp3", output);
        Assert.Contains("OpenURL: http://content.example/content/wallpaper.jpg", output);
        Assert.Contains("Analytics.LogEvent(Extras_MoreGames", output);
        Scene.Run(Scene.Click(4.5f, 512, 214).Append("5 quit").ToArray());
        Assert.Null(Scene.Control("NewGame_Button"));
        Scene.Run("6 quit");
        Assert.NotNull(Scene.Control("NewGame_Button"));
    }

    [Fact]
    public void ScreenSizeChangeLaysTheRoundOutAgain()
    {
        // At 6 s the window becomes 800 by 600 mid round. The background takes the full new width,
        // and the right sidebar sits at x 680, checked to two decimals.
        Scene.Start("game", NewGame.Append("6 screen 800 600").Append("6.1 quit").ToArray());
        Assert.Equal(680, Scene.Control("SideBar_Right").GetDimensions().x, 2);
        Assert.Equal(800, Scene.Control("Lights_Background").GetDimensions().width);
    }

    [Fact]
    public void DebugMenuOpensAfterThreeCornerTapsAndTogglesItsOptions()
    {
        // Three taps on (10, 10) open the debug menu, so after two of them it is still closed at
        // 1.8 s.
        var taps = Scene.Click(1, 10, 10).Concat(Scene.Click(1.5f, 10, 10));
        Scene.Start("game", taps.Append("1.8 show").ToArray());
        Assert.DoesNotContain("Close Menu", Scene.Output.ToString());
        Scene.Run(Scene.Click(2, 10, 10).Append("2.5 quit").ToArray());
        try
        {
            // ClickGui presses a debug menu button by its label at the given time. Each toggle's
            // label shows its state, OFF before the press.
            Scene.ClickGui(3, "Cheat OFF");
            Scene.ClickGui(4, "FPS OFF");
            Scene.ClickGui(5, "Screen Res OFF");
            Scene.ClickGui(6, "Profiler OFF");
            Scene.ClickGui(7, "Log OFF");
            Scene.Output.GetStringBuilder().Clear();
            string shown = Scene.Run("8 show");
            Assert.True(game.The.CHEAT);
            Assert.Contains("gui Label (x:10, y:10, width:100, height:30)", shown);
            Assert.Contains("\"Resolution 1024x768\"", shown);
            Assert.Contains("ZALLAFENProfiler information", shown);
            Assert.True(float.Parse(Regex.Match(shown, @"Main loop (\S+)").Groups[1].Value) > 0);
            Assert.Contains("\"LOG\"", shown);
            Assert.Contains("\"Cheat ON\"", shown);

            Scene.ClickGui(9, "ResetPlyrPrefs");
            Scene.Output.GetStringBuilder().Clear();
            shown = Scene.Run("10 show");
            Assert.DoesNotContain("Close Menu", shown);
            Assert.DoesNotContain("gui Label (x:10, y:10", shown);

            // Prefixing "1" to each event adds ten seconds here: 1, 1.5 and 2 become 11, 11.5 and
            // 12, reopening the menu before Close Menu at 13 s.
            Scene.Run(taps.Concat(Scene.Click(2, 10, 10)).Select(e => "1" + e).Append("13 quit").ToArray());
            Scene.ClickGui(13, "Close Menu");
            Scene.Output.GetStringBuilder().Clear();
            Assert.DoesNotContain("Close Menu", Scene.Run("14 show"));
        }
        finally
        {
            // These flags are static and the menu turned them on, so later tests would inherit
            // them.
            game.The.CHEAT = false;
            Priralin.Profiler.enabled = false;
            Priralin.Log.enabled = false;
        }
    }
}
