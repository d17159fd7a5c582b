/*
 * Checks single rules behind the play sessions in Jobs: time formatting, repair of loaded save
 * files, level unlocking, camera framing, death limits, jet choice, jump direction and restarting
 * from a menu. Each test shares GameTest's fresh folder and program, and several write save files
 * and start the program again so loading runs on exactly that content. Some call program methods
 * such as TimeToString or PlayerEffects.Jet directly instead of using typed commands.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules and branches the jobs rest on.
/// </summary>
public class Rules : GameTest
{
    [Fact]
    public void TimeToStringPadsZerosAndRoundsMinutes()
    {
        GameMenu menu = Menu;
        Assert.Equal("7.00s", menu.TimeToString(7f));
        Assert.Equal("7.50s", menu.TimeToString(7.5f));
        Assert.Equal("7.25s", menu.TimeToString(7.25f));
        Assert.Equal("2:05", menu.TimeToString(125.4f));
        Assert.Equal("2:00", menu.TimeToString(119.6f));
        Assert.Equal("1:10", menu.TimeToString(70f));
    }

    [Fact]
    public void SaveLoadRepairsWhatItLoads()
    {
        string data = Path.Combine(m_Folder, "GameData.json");
        // Level 0 and one-item arrays are repaired to level 1 and 55 entries, keeping the loaded
        // first entry and filling the rest with false and 300.
        File.WriteAllText(data, "{\"Level\":0,\"Secrets\":[true],\"BestTimes\":[10]}");
        Program.Start(m_Folder);
        Assert.Equal(1, Data.Level);
        Assert.True(Data.Secrets[0] && !Data.Secrets[54] && Data.Secrets.Length == 55);
        Assert.True(Data.BestTimes[0] == 10f && Data.BestTimes[54] == 300f && Data.BestTimes.Length == 55);
        // Sixty '1' characters joined by commas and replaced make 60 true entries; level 99 falls
        // back to 1 and the array is cut to 55.
        File.WriteAllText(data, "{\"Level\":99,\"Secrets\":[" + string.Join(",", new string('1', 60).ToCharArray()).Replace("1", "true") + "]}");
        Program.Start(m_Folder);
        Assert.Equal(1, Data.Level);
        Assert.Equal(55, Data.Secrets.Length);
        Assert.True(Data.Secrets[54]);
        // Unreadable game data gives defaults, and a settings file holding an array is rewritten
        // with defaults, stars on.
        File.WriteAllText(data, "not json");
        File.WriteAllText(Path.Combine(m_Folder, "Settings.json"), "[]");
        Program.Start(m_Folder);
        Assert.Equal(1, Data.Level);
        Assert.Equal(300f, Data.BestTimes[7]);
        Assert.Contains("\"Stars\":true", Saved("Settings.json"));
    }

    [Fact]
    public void LevelLoadsOnlyWhenUnlockedAndInTheBuild()
    {
        // Level 58 is unlocked, yet LoadLevel 57 stays on the title, and LoadLatestLevel falls
        // back to scene 1.
        SaveLoad.GameData data = SaveLoad.instance.gameData;
        data.Level = 58;
        SaveLoad.instance.gameData = data;
        Run("click LoadLevel 57", "frames 1");
        Assert.Equal(0, Scene);
        Run("click LoadLatestLevel", "frames 1");
        Assert.Equal(1, Scene);
        // With level 3 unlocked the latest level is scene 3; with 0 it falls back to scene 1
        // again.
        data.Level = 3;
        SaveLoad.instance.gameData = data;
        Run("click LoadLevel 0", "frames 1", "click LoadLatestLevel", "frames 1");
        Assert.Equal(3, Scene);
        data.Level = 0;
        SaveLoad.instance.gameData = data;
        Run("click LoadLatestLevel", "frames 1");
        Assert.Equal(1, Scene);
    }

    [Fact]
    public void ViewCheckWaitsTwoSecondsAfterPlayStarts()
    {
        // 150 title frames come first so the delay is measured from the skip: 30 frames after
        // teleporting away only the player is framed, 100 later all four are.
        Run("frames 150", "click LoadLatestLevel", "frames 1", "skip");
        Teleport(80f, 1.5f);
        Run("frames 30");
        Assert.Equal(1f, Time.timeScale);
        Assert.Single(Camera.focusArray);
        Run("frames 100");
        Assert.Equal(4, Camera.focusArray.Count);
    }

    [Fact]
    public void LastPlatformIsFramedEvenInView()
    {
        Level();
        // With two platforms done, the last is framed even near the player at x 28, and alone it
        // takes the full 0.35 in y rather than a third.
        ActivatePlatform(0);
        ActivatePlatform(1);
        Teleport(28f, 1.5f);
        Run("frames 110");
        Assert.Equal(2, Camera.focusArray.Count);
        Assert.Equal(0.35f, Camera.focusArray[1].influence.y, 4);
    }

    [Fact]
    public void RespawnUsesThePlayersBoxAgainstTheWidenedLimits()
    {
        Level();
        (float x, float y, bool dies)[] cases = { (101.4f, 5f, false), (-21.6f, 5f, true), (40f, 31.4f, false), (40f, -11.6f, true) };
        foreach ((float x, float y, bool dies) in cases)
        {
            Run("restart", "frames 1", "frames 20");
            Teleport(x, y);
            Run("frames 1");
            Assert.Equal(dies, !Player.GetComponent<SpriteRenderer>().enabled);
        }
    }

    [Fact]
    public void JetFollowsInputAndFacing()
    {
        Level();
        PlayerEffects effects = Player.GetComponent<PlayerEffects>();
        // Horizontal input 1 fires the left jet at angle 0 and the right jet at 180; at -90 it
        // uses the down jet, while vertical 1 and -1 use the left and right jets.
        effects.Jet(1f, 0f, true);
        Assert.True(Jet("m_LeftJet"));
        Player.transform.angle = 180f;
        effects.Jet(1f, 0f, false);
        Assert.True(Jet("m_RightJet") && !Jet("m_LeftJet"));
        Player.transform.angle = -90f;
        effects.Jet(1f, 0f, true);
        effects.Jet(1f, 0f, true);
        Assert.True(Jet("m_DownJet") && !Jet("m_RightJet"));
        effects.Jet(0f, 1f, true);
        Assert.True(Jet("m_LeftJet") && !Jet("m_DownJet"));
        effects.Jet(0f, -1f, true);
        Assert.True(Jet("m_RightJet") && !Jet("m_LeftJet"));
        // Once Jump has fired, horizontal input shows only the jump jet.
        effects.Jump();
        effects.Jet(1f, 0f, true);
        Assert.True(Jet("m_JumpJet") && !Jet("m_LeftJet") && !Jet("m_RightJet"));
    }

    [Fact]
    public void JumpJetStopsInTheAirSoAirControlJets()
    {
        Level();
        Run("jump", "frames 1", "release", "frames 20", "move 1 0", "frames 5");
        Assert.False(Player.grounded);
        Assert.True(Jet("m_LeftJet") && !Jet("m_JumpJet"));
        Assert.True(Sound("m_MoveSource").isPlaying);
    }

    [Fact]
    public void StarsSavedOffHideTheFallingStarsAtWake()
    {
        File.WriteAllText(Path.Combine(m_Folder, "Settings.json"), "{\"EffectsVolume\":0.4,\"MusicVolume\":0.4,\"Stars\":false}");
        Program.Start(m_Folder);
        Assert.Contains("stars: falling 0/4", Program.State());
        Level();
        Assert.Contains("stars: falling 0/4", Program.State());
    }

    [Fact]
    public void DisabledPlayerInTheAirFiresNoJetOrSound()
    {
        Level();
        Teleport(0f, 8f);
        SceneData.instance.DisablePlayer();
        int moves = Sound("m_MoveSource").played.Count;
        Run("move 1 0", "frames 5");
        Assert.Equal(moves, Sound("m_MoveSource").played.Count);
        Assert.False(Jet("m_LeftJet"));
    }

    [Fact]
    public void JumpDirectionDependsOnTheContact()
    {
        Level();
        (float x, float y, float angle)[] cases = { (0f, 1.5f, 20f), (0f, 1.5f, 30f), (8.05f, 6f, 0f), (7.8f, 6f, 0f) };
        float[] velocityX = new float[cases.Length];
        for (int i = 0; i < cases.Length; i++)
        {
            // Twenty frames before each case let the previous jump land.
            Run("frames 20");
            Teleport(cases[i].x, cases[i].y, cases[i].angle);
            Run("frames 1", "jump", "frames 1", "release");
            Assert.True(Player.body2D.velocity.y > 5f);
            velocityX[i] = Player.body2D.velocity.x;
        }
        // Standing leans toward the facing, grounded jumps along the normal, a wall pushes away,
        // an attached jump goes straight up.
        Assert.True(velocityX[0] < -2f);
        Assert.Equal(0f, velocityX[1], 1);
        Assert.True(velocityX[2] < -5f);
        Assert.Equal(0f, velocityX[3], 1);
    }

    [Fact]
    public void RestartWithAMenuOpenStepsBack()
    {
        Level();
        SceneData scene = SceneData.instance;
        // Restart with the level list or pause menu open steps back to the pause menu, keeping the
        // same SceneData instead of reloading.
        Run("pause", "frames 1", "open LevelSelect", "click SelectLevel");
        Assert.Contains("menu open LevelSelectMenu, selected Level 1", Program.State());
        Run("restart", "frames 1");
        Assert.Same(scene, SceneData.instance);
        Assert.Contains("menu open Paused, selected Resume", Program.State());
        Run("open Settings", "click LastMenu", "restart", "frames 1");
        Assert.Same(scene, SceneData.instance);
        Assert.Contains("menu open Paused, selected Resume", Program.State());
    }
}
