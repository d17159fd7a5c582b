using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A new run in a new save folder per test, driven by the example's typed commands.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string m_Folder = Directory.CreateTempSubdirectory().FullName;

    protected GameTest()
    {
        Program.Start(m_Folder);
    }

    public void Dispose()
    {
        Host.Reset();
        Directory.Delete(m_Folder, true);
    }

    protected static void Run(params string[] commands)
    {
        foreach (string command in commands)
        {
            Program.Run(command);
        }
    }

    protected static T Find<T>() where T : Object
    {
        return Object.FindObjectOfType<T>();
    }

    protected static int Scene { get { return SceneManager.GetActiveScene().buildIndex; } }

    protected string Saved(string file)
    {
        return File.ReadAllText(Path.Combine(m_Folder, file));
    }
}

public class Jobs : GameTest
{
    [Fact]
    public void TitleScreen()
    {
        Run("frames 1", "click SetMusicVolume 0.8", "click LoadLevel 5", "pause", "frames 2");
        Assert.Contains("open", Program.State());
        Assert.Contains("music 0.80", Program.State());
        Assert.Contains("\"MusicVolume\":0.8", Saved("Settings.json"));
        Assert.Equal(0, Scene);
        Run("click ToggleStars False", "click Link https://example.org");
        Assert.Contains("stars: falling off, glows shown 0/4", Program.State());
        Assert.Equal("https://example.org", Application.openedURL);
        Run("click LoadLatestLevel", "frames 1");
        Assert.Equal(1, Scene);
        Run("click Quit");
        Assert.True(Application.quitRequested);
    }
}
