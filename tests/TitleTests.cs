/*
 * Drives the title scene with simulated key presses and frame steps, then checks the sounds
 * played, bullet motion, scenes loaded and which menu objects exist.
 */
using UnityEngine;
using Xunit;

public class TitleTests : Play
{
    [Fact]
    public void SpacePlaysDeathScattersBulletsAndLoadsLevel1AfterThreeSeconds()
    {
        Start("Title");
        Press(1, KeyCode.Space);
        Assert.Equal(new[] { "Death" }, Host.Sounds);
        Assert.NotEqual(Vector3.zero, Script<Bullet>("Bullet0").Velocity);
        // A second Space press must not replay Death: Sounds still holds one entry at the end.
        Press(1, KeyCode.Space);
        Frames(147);
        // Level1 is absent after these 147 frames and present after one more, so the load happens
        // on exactly the next frame.
        Assert.Equal(new[] { "Title" }, Host.Loaded);
        Frames(1);
        Assert.Equal(new[] { "Death" }, Host.Sounds);
        Assert.Equal(new[] { "Title", "Level1" }, Host.Loaded);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void RightShowsCreditsAndHidesHowToPlay()
    {
        Start("Title");
        Press(1, KeyCode.RightArrow);
        Assert.NotNull(GameObject.Find("Credits"));
        Assert.Null(GameObject.Find("HowToPlay"));
    }
}
