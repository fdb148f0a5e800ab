/*
 * Tests play the game through Game.Run with comma-separated commands, then check the loaded scene,
 * PlayerPrefs and object states. The Application object list, the quit flag and PlayerPrefs are
 * static and shared by every test, so the constructor clears them and restarts the menu before
 * each test. Pixel positions assume the level camera at (0, 0, -10) looking along +z, so screen x
 * 322 and 478 aim at the two pieces.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Numerics = System.Numerics;

public class GameTests
{
    /// <summary>
    /// Clicks the screen centre and then lets one extra frame run; callers put it before a command
    /// list, which is why it ends in a comma.
    /// </summary>
    const string Open = "press 400 300, release, wait 1, ";
    /// <summary>
    /// With scale tan(30°)/600 ≈ 0.00096, x 322 gives a ray slope of -156 × 0.00096 ≈ -0.15, which
    /// reaches x = -1.5 after 10 units, at Piece1. x 478 likewise reaches 1.5, at Piece2.
    /// </summary>
    const string Solve = "press 322 300, move 10 0 10, release, press 478 300, move -5 0 10, release, wait 10";

    public GameTests()
    {
        Application.objects.Clear();
        Application.quit = false;
        PlayerPrefs.DeleteAll();
        Game.Start();
    }

    static string Play(string commands)
    {
        StringWriter output = new();
        // Commas become line breaks, so each part is one command line and frames run between them.
        Game.Run(new StringReader(commands.Replace(", ", "\n")), output);
        return output.ToString();
    }

    /// <summary>
    /// Gives the numbers of the cubes whose material name contains "Valid", so "12" means cubes 1
    /// and 2 are lit.
    /// </summary>
    static string Lit() => string.Concat(Enumerable.Range(1, 4).Where(i => GameObject.Find("Level" + i).GetComponent<Renderer>().material.name.Contains("Valid")));

    static Transform Piece(int number) => GameObject.Find("Piece" + number).transform;

    static Numerics.Vector3 Axis(string drag)
    {
        Numerics.Quaternion before = Piece(2).rotation;
        Play("press 478 300, " + drag + ", release, wait 10");
        // The turn is after × inverse(before), and its x, y, z part points along the rotation
        // axis. This is normalised, or left zero when the piece did not turn, so a Y of 1 means a
        // turn about +y.
        Numerics.Quaternion turn = (Numerics.Quaternion)Piece(2).rotation * Numerics.Quaternion.Inverse(before);
        Numerics.Vector3 axis = new Numerics.Vector3(turn.X, turn.Y, turn.Z);
        return axis == Numerics.Vector3.Zero ? axis : Numerics.Vector3.Normalize(axis);
    }

    [Fact]
    public void PlayShowsNormalAndTestWhichOpenTheSelectionInTheirMode()
    {
        Quaternion teapot = GameObject.Find("tea_pot").transform.rotation;
        Play("click Play");
        Assert.True(Quaternion.Angle(teapot, GameObject.Find("tea_pot").transform.rotation) > 0);
        Play("click Normal");
        Assert.Equal(0, PlayerPrefs.GetInt("test"));
        Play("key Escape, click Test");
        Assert.Equal(1, PlayerPrefs.GetInt("test"));
        Assert.Equal("SelectionLevel", Application.loadedLevelName);
    }

    [Fact]
    public void TheVolumeIsSavedAndKeptWhenTheMenuLoadsAgain()
    {
        Play("click Sound, slider 0.3, click Normal, wait 1, key Escape, wait 1");
        Assert.Equal(0.3f, GameObject.Find("Main Camera").GetComponent<AudioSource>().volume);
        Assert.Equal(0.3f, PlayerPrefs.GetFloat("sound"));
    }

    [Fact]
    public void ResetProfileForgetsProgressAndExitEndsTheRun()
    {
        PlayerPrefs.SetInt("Level2", 1);
        Assert.Equal("", Play("click ResetProfile, click Exit, show"));
        Assert.False(PlayerPrefs.HasKey("Level2"));
    }

    [Fact]
    public void TheSelectionLightsOpenLevelsShowsBestTimesAndOpensOnlyALitLevel()
    {
        PlayerPrefs.SetString("Level1Time", "0:07");
        Play("click Normal, wait 1, move 5 0 6, press 400 300, release");
        Assert.Equal("1", Lit());
        Assert.Equal("Best Time : 0:07", GameObject.Find("Level1/BestTime").GetComponent<TextMesh>().text);
        Assert.Equal("SelectionLevel", Application.loadedLevelName);
        PlayerPrefs.SetInt("Level2", 1);
        Play("key Escape, click Test, wait 1");
        Assert.Equal("1234", Lit());
        Play("key Escape, click Normal, wait 1");
        Assert.Equal("12", Lit());
        Play("press 400 300");
        Assert.Equal("Level1", Application.loadedLevelName);
    }

    [Fact]
    public void EachDifficultyAllowsItsDrags()
    {
        Play("click Test, wait 1, " + Open);
        // Each Axis call drags Piece2 and then waits 10 frames, and these checks read the sign and
        // axis of the turn the difficulty allows.
        Assert.Equal(1, Axis("move -5 0 10").Y, 3);
        Assert.Equal(Numerics.Vector3.Zero, Axis("move 0 10 10 LeftControl"));
        Play("click ReturnMenu, click Test, wait 1, move 5 0 6, " + Open);
        Assert.Equal(1, Axis("move 0 10 10 LeftControl").X, 3);
        Assert.Equal(-1, Axis("move 0 10 10 LeftAlt").Z, 3);
        Axis("move 10 10 10 LeftShift");
        Assert.Equal(1.5f, Piece(2).position.x);
        Play("click ReturnMenu, click Test, wait 1, move 5 0 12, " + Open);
        Axis("move 15 0 10");
        Axis("move 10 10 10 LeftShift");
        Assert.True(Piece(2).position.x > 2 && Piece(2).position.y > 0.5f);
        Play(Solve);
        // This Solve comes after extra drags, so the Victory Time text must not appear.
        Assert.Null(GameObject.Find("Victory/Time"));
    }

    [Fact]
    public void SolvingShowsTheTimeAndInNormalModeOpensTheNextLevelAndKeepsTheBestTime()
    {
        Play("click Normal, wait 1, " + Open + Solve);
        Assert.Equal("Time : 0 : 00", GameObject.Find("Victory/Time").GetComponent<Text>().text);
        Assert.Equal(1, PlayerPrefs.GetInt("Level2"));
        float angle = Quaternion.Angle(Piece(1).rotation, Quaternion.identity);
        Play("wait 100");
        // The angle must drop below half within 100 more frames.
        Assert.True(Quaternion.Angle(Piece(1).rotation, Quaternion.identity) < angle / 2);
        Play("click ReturnSelect, wait 1");
        Assert.Equal("12", Lit());
        Play("press 400 300, release, wait 100, " + Solve + ", click ReturnMenu");
        Assert.Equal("0:00", PlayerPrefs.GetString("Level1Time"));
        Play("click ResetProfile, click Test, wait 1, " + Open + Solve);
        Assert.NotNull(GameObject.Find("Victory/Time"));
        Assert.False(PlayerPrefs.HasKey("Level2") || PlayerPrefs.HasKey("Level1Time"));
    }
}
