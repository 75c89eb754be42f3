/*
 * Drives the show through engine frames and asserts what each job leaves behind: the scene shown,
 * the fade, the lights, positions and animation states. Each test starts from a reset engine and a
 * fresh show with automatic changes off, after 2.1 seconds of frames. Parallel runs are disabled
 * because the engine's objects, time, input and the console are shared static state.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of the show, as example/ builds it, with the rules the job rests on.</summary>
public class ShowTests
{
    private Show show;

    /// <summary>
    /// xUnit builds a new instance for each test, so this reset isolates the tests from one
    /// another.
    /// </summary>
    public ShowTests()
    {
        Engine.Reset();
        this.show = Show.Build(false);
        Show.Run(2.1f);
    }

    private SceneController Controller => this.show.SceneController;

    private Transform Head => this.Controller.VrPlayer.transform;

    private static void Press(KeyCode key) => Engine.Frame(Show.FrameSecs, key);

    /// <summary>
    /// Each step is one Space frame followed by 205 frames, which the tests treat as long enough
    /// for a whole change.
    /// </summary>
    private static void Next(int scenes = 1)
    {
        for (int scene = 0; scene < scenes; scene++)
        {
            Press(KeyCode.Space);
            Show.Run(4.1f);
        }
    }

    [Fact]
    public void StartShowsTheFirstSceneUnderAFadeIn()
    {
        // Rebuilt so the very first frame can be checked, before the constructor's 2.1 seconds
        // pass.
        Engine.Reset();
        this.show = Show.Build(false);
        Show.Run(Show.FrameSecs);
        Assert.Equal("Welcome", this.show.Shown);
        Assert.Equal(1.0f, this.show.Fade);
        Assert.False(Cursor.visible);
        Show.Run(this.Controller.FadeInOutLength + 0.1f);
        Assert.False(this.Controller.FadePanel.activeSelf);
    }

    [Fact]
    public void SpaceFadesOutToTheNextSceneSkipsNoneAndWraps()
    {
        Press(KeyCode.Space);
        Show.Run(1.0f);
        Assert.Equal("Welcome", this.show.Shown);
        Assert.InRange(this.show.Fade, 0.4f, 0.6f);
        Next();
        Assert.Equal("Dummies", this.show.Shown);
        // From Dummies, two more changes pass Credits and wrap around to Welcome.
        Next(2);
        Assert.Equal("Welcome", this.show.Shown);
    }

    [Fact]
    public void RReturnsToTheFirstSceneButNotDuringAFade()
    {
        Press(KeyCode.Space);
        Show.Run(1.0f);
        // R pressed one second into a change is ignored, so Dummies still arrives.
        Press(KeyCode.R);
        Show.Run(4.0f);
        Assert.Equal("Dummies", this.show.Shown);
        Press(KeyCode.R);
        Show.Run(4.1f);
        Assert.Equal("Welcome", this.show.Shown);
    }

    [Fact]
    public void HoldingFRunsTimeTwentyFiveTimesFaster()
    {
        Engine.Hold(KeyCode.F, true);
        Press(KeyCode.Space);
        Assert.Equal(25, Time.timeScale);
        // 0.26 seconds is 13 frames, each 0.02 × 25 = 0.5 scaled seconds, so 6.5 seconds of show
        // time pass.
        Show.Run(4.0f / 25 + 0.1f);
        Assert.Equal("Dummies", this.show.Shown);
        Engine.Hold(KeyCode.F, false);
        Show.Run(Show.FrameSecs);
        Assert.Equal(1, Time.timeScale);
    }

    [Fact]
    public void EscapeShowsTheCursorAndQuits()
    {
        Press(KeyCode.Escape);
        Assert.True(Cursor.visible);
        Assert.True(Engine.HasQuit);
    }

    [Fact]
    public void EachSceneSetsPlayerTeleportHintAndAmbientLight()
    {
        Color ambient = RenderSettings.ambientLight;
        StringWriter log = new();
        // Debug.Log writes to the console, so capturing the console catches the hint.
        Console.SetOut(log);
        Assert.False(this.Controller.TeleportController.activeSelf);
        Next();
        Assert.Equal(this.Controller.Scenes[1].StartPosition, this.Head.position);
        Assert.True(this.Controller.TeleportController.activeSelf);
        Assert.Contains("Teleport hint", log.ToString());
        Next();
        Assert.Equal(Color.black, RenderSettings.ambientLight);
        Next();
        Assert.Equal(ambient, RenderSettings.ambientLight);
    }

    [Fact]
    public void HeadInTheZoneStartsOneNextScene()
    {
        Vector3 zone = this.show.ChangeSceneController.transform.position;
        // A 1-unit x offset exceeds the 0.65 reach between the head box and the zone box, so no
        // fade starts.
        this.Head.position = zone + new Vector3(1, 0, 0);
        Show.Run(1.0f);
        Assert.Equal(0.0f, this.show.Fade);
        this.Head.position = zone;
        Show.Run(4.1f);
        Assert.Equal("Dummies", this.show.Shown);
    }

    [Fact]
    public void TimerChangesTheSceneAndRestartsOnAKeyChange()
    {
        Engine.Reset();
        this.show = Show.Build(true);
        // The key change restarts the timer: no fade has begun 4.2 seconds later, but one has
        // begun within the next second.
        Show.Run(4.9f);
        Press(KeyCode.Space);
        Show.Run(4.2f);
        Assert.Equal(0.0f, this.show.Fade);
        Show.Run(1.0f);
        Assert.NotEqual(0.0f, this.show.Fade);
    }

    [Fact]
    public void DummyGroupWavesWhileTheHeadIsNearThenFinishesItsLoop()
    {
        Next();
        SceneDefinition dummies = this.Controller.Scenes[1];
        Animator animator = dummies.gameObject.GetComponent<Animator>();
        this.Head.position = dummies.transform.position;
        Show.Run(0.5f);
        // Wave began about when the head arrived and loops in 2 seconds. At 1.5 seconds the group
        // is still waving; by 2.1 it has finished the loop and gone idle.
        this.Head.position = dummies.StartPosition;
        Show.Run(1.0f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Wave"));
        Show.Run(0.6f);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
    }

    [Fact]
    public void SpotlightTurnsTowardItsTargetOverTime()
    {
        Transform spotlight = this.show.Spotlight.transform;
        this.Head.position = new Vector3(4, 1.7f, 4);
        Vector3 wanted = (this.Head.position - spotlight.position).normalized;
        Show.Run(Show.FrameSecs);
        // One frame in, the spotlight's forward is still far from the normalized (4, -2.3, 4).
        // Eight seconds later it is within 0.01.
        Assert.InRange((spotlight.forward - wanted).magnitude, 0.5f, 1.5f);
        Show.Run(8.0f);
        Assert.InRange((spotlight.forward - wanted).magnitude, 0.0f, 0.01f);
    }

    [Fact]
    public void CreditsScrollToTheirEndAndRestartWhenShownAgain()
    {
        ScrollCredits credits = this.show.Credits;
        float rest = credits.transform.localPosition.y;
        Next(2);
        // The scroll has passed its rest height but is less than halfway to the end y of 8. Three
        // changes later Credits shows again and the scroll starts over.
        Assert.InRange(credits.transform.localPosition.y, rest + 0.1f, credits.EndPoint.y / 2);
        Show.Run(credits.TimeInSecs);
        Assert.Equal(credits.EndPoint, credits.transform.localPosition);
        Next(3);
        Assert.InRange(credits.transform.localPosition.y, rest + 0.1f, credits.EndPoint.y / 2);
    }
}
