/*
 * Exercises the game's support classes directly: SoundManager's background fades, MusicPlayer, the
 * timed and random image players, the state machine, the text reader and the upsell trial time.
 * The last test starts the host as a separate dotnet process six times over one PlayerPrefs file.
 * Static flags are restored in finally blocks because they outlive a test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameLibraryTests
{
    public GameLibraryTests() { Scene.Fresh(); }

    [Fact]
    public void SoundManagerFadesTracksInAndOutAndRampsTheVolume()
    {
        var sound = SoundManager.The();
        sound.BackgroundNames = new[] { "Music/HospitalMusic", "Music/FrontMusic" };
        var source = sound.PlayingBackground;
        sound.ClearBackGround();
        // Traced here, the volume starts at 0 and is 0.5 after 1 s toward the target 1. The clip
        // takes its file's name, FrontMusic.
        sound.PlayBackground((int)SoundManager.BG_Tracks.Front_Sadness, 2f, 1f, true);
        Assert.Equal("FrontMusic", source.clip.name);
        Assert.True(source.isPlaying && source.loop);
        Assert.Equal(0f, source.volume);
        sound.UpdateSoundManager(1f);
        Assert.Equal(0.5f, source.volume, 3);
        // The same track again mid fade-in: the volume goes on from 0.5 up to 1.
        sound.PlayBackground((int)SoundManager.BG_Tracks.Front_Sadness, 2f, 1f, true);
        for (int i = 0; i < 3; i++) sound.UpdateSoundManager(1.1f);
        Assert.Equal(1f, source.volume);

        // Another track: the current one fades out, then track 0 fades in over 0.5 s.
        sound.PlayBackground(0, 1f, 0.8f, true);
        // Fading out from 1 goes at 1 per second: the volume is 0.5 after 0.5 s, and by 1.1 s the
        // clip has switched.
        sound.UpdateSoundManager(0.5f);
        Assert.Equal("FrontMusic", source.clip.name);
        Assert.Equal(0.5f, source.volume, 3);
        sound.UpdateSoundManager(0.6f);
        Assert.Equal("HospitalMusic", source.clip.name);
        sound.UpdateSoundManager(0.25f);
        Assert.Equal(0.4f, source.volume, 3);
        sound.UpdateSoundManager(0.3f);
        Assert.Equal(0.8f, source.volume, 3);

        // The volume drops from 0.8 by 0.1 for each 0.1 s step: 0.7 after one step, and it stops
        // at the 0.2 target within ten more.
        sound.ChangeVolume(0.2f, 1f);
        sound.UpdateSoundManager(0.1f);
        Assert.Equal(0.7f, source.volume, 3);
        for (int i = 0; i < 10; i++) sound.UpdateSoundManager(0.1f);
        Assert.Equal(0.2f, source.volume, 3);
        // Asking for the playing track mid fade-out cancels the change of track.
        sound.PlayBackground(1, 1f, 0.8f, true);
        sound.UpdateSoundManager(0.5f);
        sound.PlayBackground(0, 1f, 0.2f, true);
        sound.UpdateSoundManager(1f);
        Assert.Equal("HospitalMusic", source.clip.name);
        Assert.Equal(0.2f, source.volume, 3);

        game.SOUND_OFF = true;
        try
        {
            sound.ClearBackGround();
            sound.PlayBackground(1, 2f, 1f, true);
            Assert.False(source.isPlaying);
        }
        finally { game.SOUND_OFF = false; }
    }

    [Fact]
    public void MusicPlayerPlaysAndStops()
    {
        var source = MusicPlayer.The().gameObject.GetComponent<AudioSource>();
        Assert.True(MusicPlayer.Play("Music/FrontMusic", true));
        Assert.True(source.isPlaying && source.loop);
        // A path with no file returns false, stops what was playing and logs the path.
        Assert.False(MusicPlayer.Play("Music/Missing"));
        Assert.False(source.isPlaying);
        Assert.Contains("Error loading music Music/Missing", Scene.Output.ToString());
        Assert.True(MusicPlayer.Play("Music/HospitalMusic"));
        Assert.True(MusicPlayer.Stop());
        Assert.False(source.isPlaying);
    }

    /// <summary>
    /// Counts the ButtonType_ImageTimer messages by which the image player reports that its
    /// pictures have ended.
    /// </summary>
    class Owner : Messenger
    {
        public int Done;
        public override void ButtonClicked(int button, Messenger clicker)
        {
            if (button == ButtonType_ImageTimer) Done++;
        }
    }

    [Fact]
    public void ImagePlayerPlaysItsPicturesAndTellsItsOwner()
    {
        var owner = new Owner();
        var player = new ImagePlayer("Graphics/DeathPlayer", owner);
        player.Update(0.1f);
        // GUI.calls records each draw as a string, and clearing it first leaves only this OnGUI's
        // draws.
        GUI.calls.Clear();
        player.OnGUI();
        Assert.Contains(GUI.calls, c => c.Contains(") death1 "));
        player.Update(3f);
        GUI.calls.Clear();
        player.OnGUI();
        Assert.Contains(GUI.calls, c => c.Contains("_death2"));
        // In total the sequence ends after 6.0 s and by 6.2 s. The owner is told once, and nothing
        // is drawn afterwards.
        player.Update(2.9f);
        Assert.Equal(0, owner.Done);
        player.Update(0.2f);
        Assert.Equal(1, owner.Done);
        GUI.calls.Clear();
        player.OnGUI();
        Assert.Empty(GUI.calls);

        new ImagePlayer("Graphics/Missing", owner).Update(1f);
        Assert.Contains("Graphics/Missing/picinfonot found or not readable", Scene.Output.ToString());
    }

    [Fact]
    public void SubliminalImagesFlashByChance()
    {
        // RandChance 1 starts a flash on the first Update. With MinTime and MaxTime both 0.2, the
        // later 0.25 s step outlasts it.
        var player = new SubliminalImagePlayer("Graphics/SubImages", new Owner()) { RandChance = 1f, MinTime = 0.2f, MaxTime = 0.2f };
        GUI.calls.Clear();
        player.OnGUI();
        Assert.Empty(GUI.calls);
        player.Update(0.01f);
        player.OnGUI();
        // The expected rectangle is a 768 pixel square at x 128, centred on a 1024 by 768 screen
        // since (1024 - 768) / 2 = 128.
        Assert.Contains(GUI.calls, c => c.StartsWith("DrawTexture (x:128, y:0, width:768, height:768) sub"));
        player.Update(0.25f);
        player.RandChance = 0f;
        player.Update(1.1f);
        GUI.calls.Clear();
        player.OnGUI();
        Assert.Empty(GUI.calls);
    }

    [Fact]
    public void StateMachineEntersTheFirstStateThenSwitches()
    {
        var log = new System.Collections.Generic.List<string>();
        var machine = new SimpleStateMachine();
        machine.RegisterState(p => log.Add("start1 " + p), n => log.Add("end1 " + n), () => log.Add("update1"), 1);
        machine.RegisterState(p => log.Add("start2 " + p), null, null, 2);
        // The first Update enters the first registered state with -1 as the previous id, and the
        // second runs its update. After SetState(2), the end handler gets the next id 2 and the
        // start handler the previous id 1. State 2's null handlers cause no call.
        machine.Update();
        machine.Update();
        Assert.True(machine.SetState(2));
        Assert.False(machine.SetState(99));
        machine.Update();
        Assert.Equal(new[] { "start1 -1", "update1", "end1 2", "start2 1" }, log);
        Assert.Equal(2, machine.Find(2).GetStateId());
    }

    [Fact]
    public void TextAssetStreamReaderReadsAssetsAndResources()
    {
        Assert.Equal("a", TextAssetStreamReader.Create(new TextAsset("a\nb")).ReadLine());
        Assert.StartsWith("$ Game settings", TextAssetStreamReader.Create("Specific/Config").ReadLine());
        // A missing resource and a null asset both give null instead of a reader, and the missing
        // path is logged.
        Assert.Null(TextAssetStreamReader.Create("Specific/Missing"));
        Assert.Null(TextAssetStreamReader.Create((TextAsset)null));
        Assert.Contains("Failed loading TextAsset: Specific/Missing", Scene.Output.ToString());
    }

    [Fact]
    public void UnreachableUpsellConfigKeepsTheTrialAt100SecondsForBothGroups()
    {
        // The type's start draws the group and fetches the remote config from its fixed address.
        UpsellConfig.GetTrialTime();
        // The private static www field holds the pending request. PollUntil keeps calling
        // UpsellConfig.Update until that field is cleared.
        var request = typeof(UpsellConfig).GetField("www", BindingFlags.NonPublic | BindingFlags.Static);
        TestServer.PollUntil(() => request.GetValue(null) == null, UpsellConfig.Update);
        PlayerPrefs.SetInt("ABTestUser", 0);
        Assert.Equal(100f, UpsellConfig.GetTrialTime());
        PlayerPrefs.SetInt("ABTestUser", 1);
        Assert.Equal(100f, UpsellConfig.GetTrialTime());
    }

    static string RunHost(string prefs)
    {
        var script = prefs + ".script";
        // The script quits at 0.5 s, so each run only starts up, which is when the group is drawn
        // and saved.
        File.WriteAllText(script, "0.5 quit\n");
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + " game " + script) { RedirectStandardOutput = true };
        start.Environment["PLAYERPREFS_FILE"] = prefs;
        using var host = Process.Start(start);
        // Standard output is redirected, so it is read to the end before WaitForExit, which could
        // otherwise block once the pipe's buffer fills.
        host.StandardOutput.ReadToEnd();
        host.WaitForExit();
        File.Delete(script);
        return File.ReadAllLines(prefs).Single(l => l.Contains("ABTestUser"));
    }

    [Fact]
    public void UpsellGroupOnceDrawnStaysAcrossRuns()
    {
        var prefs = Path.Combine(Path.GetTempPath(), "PriralinTests.HostPrefs.txt");
        // Deleting first makes the first run draw a new group. File.Delete does nothing when the
        // file is absent.
        File.Delete(prefs);
        string first = RunHost(prefs);
        for (int i = 0; i < 5; i++) Assert.Equal(first, RunHost(prefs));
        File.Delete(prefs);
    }
}
