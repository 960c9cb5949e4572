/*
 * Drives the platform example's Yard and Platform scenes frame by frame through the Play helpers
 * and checks the resulting positions, textures, sounds, particle records and component states.
 * Each test starts a scene, feeds keys through Host.Hold or Press, advances with Frames, and then
 * reads objects back by name with GameObject.Find, so every name used here must exist in the scene
 * when the check runs. Host.Sounds and Host.Particles keep growing over a test's frames, so counts
 * and sequences are compared against everything recorded so far in that test.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Each test gets a fresh Host and registered scenes from Play's constructor; Play also turns off
/// parallel test runs for the assembly, so the static Host state is not shared between running
/// tests.
/// </summary>
public class PlatformTests : Play
{
    /// <summary>
    /// GameObject.Find returns null for a missing or destroyed object, so T and Put throw on such a
    /// name while Go lets a test assert null.
    /// </summary>
    static GameObject Go(string name) { return GameObject.Find(name); }
    static Transform T(string name) { return Go(name).transform; }
    /// <summary>
    /// Z is forced to 0, so a placed object lands on the plane the scenes play in whatever its old
    /// depth was.
    /// </summary>
    static void Put(string name, float x, float y) { T(name).position = new Vector3(x, y, 0); }
    static void Hold(int frames, params KeyCode[] keys) { Host.Hold(keys); Frames(frames); }
    /// <summary>
    /// Samples after every frame, not once at the end, so a jump's apex is caught; with zero frames
    /// the -99 start value comes back. Passing x true tracks the horizontal coordinate instead, as
    /// the sideways platform test does.
    /// </summary>
    static float Peak(int frames, string name = "Player", bool x = false)
    {
        float top = -99;
        for (int i = 0; i < frames; i++) { Frames(1); top = System.Math.Max(top, x ? T(name).position.x : T(name).position.y); }
        return top;
    }
    /// <summary>
    /// Particle records begin with the emitter's name, so a prefix match counts every burst from
    /// one emitter.
    /// </summary>
    static int Count(List<string> list, string prefix) { return list.Count(s => s.StartsWith(prefix)); }

    [Fact]
    public void PlayerWalksWithSpriteAnimationJumpsAndSquishes()
    {
        Start("Yard");
        Renderer sprite = Go("Sprite").renderer;
        HashSet<string> shown = new HashSet<string>();
        for (int i = 0; i < 12; i++) { Hold(1, KeyCode.RightArrow); shown.Add(sprite.material.mainTexture.name); }
        Assert.Equal(57.6f, T("Player").position.x, 3);
        Assert.Superset(new HashSet<string> { "walk0", "walk1" }, shown);
        Hold(1, KeyCode.LeftArrow);
        Assert.True(T("Player").localScale.x < 0);
        // Hold with no keys releases the arrow, so the stand texture must show on the first frame
        // without input.
        Hold(1);
        Assert.Equal("stand", sprite.material.mainTexture.name);
        Press(1, KeyCode.UpArrow);
        Assert.Equal(new[] { "Jump" }, Host.Sounds);
        // Just after the jump the sprite is stretched taller and narrower while the player is
        // already above y 6.
        Assert.True(T("Player").position.y > 6 && sprite.transform.localScale.y > 1 && sprite.transform.localScale.x < 1);
        Frames(40);
        // Forty frames are enough to land back at y 5 with the squash and stretch fully reset to
        // unit scale.
        Assert.Equal(5, T("Player").position.y, 3);
        Assert.Equal(new Vector3(1, 1, 1), sprite.transform.localScale);
    }

    [Fact]
    public void PlayerJumpsHigherWhileUpIsHeldTwiceInTheAirAndACeilingEndsTheJump()
    {
        Start("Yard");
        // One idle frame first, so the held jump starts from a settled grounded state.
        Frames(1);
        Host.Hold(KeyCode.UpArrow);
        float held = Peak(40);
        // Releasing, then 20 frames, lets the player land before the tapped jump is compared.
        Host.Hold();
        Frames(20);
        Press(1, KeyCode.UpArrow);
        float tapped = Peak(40);
        // Holding Up must gain more than 5 units of height over a tap, and even a tap must clear
        // 10.
        Assert.True(held > tapped + 5 && tapped > 10);
        Press(1, KeyCode.UpArrow);
        Frames(10);
        float y = T("Player").position.y;
        Press(1, KeyCode.UpArrow);
        // Ten frames into the jump, a second press still raises the player, which shows one extra
        // jump in the air.
        Assert.True(T("Player").position.y > y);
        Frames(5);
        Press(1, KeyCode.UpArrow);
        Assert.Equal(4, Host.Sounds.Count);
        Frames(60);
        // Twenty-five frames to the right take the player under a ceiling before the next jump.
        Hold(25, KeyCode.RightArrow);
        Press(1, KeyCode.UpArrow);
        // The ceiling caps the apex at 10 (with a small tolerance) and squashes the sprite wider
        // than 1.
        Assert.True(Peak(8) <= 10.001f && Go("Sprite").transform.localScale.x > 1);
        Press(1, KeyCode.UpArrow);
        // Hitting the ceiling does not use up the air jump: the fifth sound comes from a press in
        // the air, and the player is still below the ceiling.
        Assert.Equal(5, Host.Sounds.Count);
        Assert.True(T("Player").position.y < 10);
    }

    [Fact]
    public void PlayerPushesSidewaysOnlyAndIsSwitchedByEnableAndMode()
    {
        Start("Yard");
        Hold(12, KeyCode.LeftArrow);
        Rigidbody box = Go("PushBox").rigidbody;
        Assert.Equal("Push", Go("PushBox").tag);
        Frames(10);
        float x = T("PushBox").position.x;
        // Twelve held frames plus ten coasting frames must shove the box past x -60.2.
        Assert.True(x < -60.2f);
        // The box's velocity is cleared so that any later change in its x can only come from the
        // player landing on it.
        box.velocity = Vector3.zero;
        Put("Player", -60, 40);
        Hold(60);
        // Dropped onto the box from y 40, the player rests at y 15 and the box's x is unchanged,
        // so pushing acts sideways only.
        Assert.Equal(15, T("Player").position.y, 3);
        Assert.Equal(x, T("PushBox").position.x);
        Go("Player").SendMessage("EnablePlayer", false);
        Hold(3, KeyCode.RightArrow);
        Assert.Equal(-60, T("Player").position.x, 3);
        Go("Player").SendMessage("EnablePlayer", true);
        // Mode 1 blocks walking just as EnablePlayer(false) does.
        Go("Player").SendMessage("OnPlayerModeChanged", 1);
        Hold(3, KeyCode.RightArrow);
        Assert.Equal(-60, T("Player").position.x, 3);
        // The cast keeps the call on the object-argument overload: a bare literal 0 converts
        // implicitly to SendMessageOptions and would bind to that overload instead.
        Go("Player").SendMessage("OnPlayerModeChanged", (object)0);
        Hold(3, KeyCode.RightArrow);
        // Three frames at 4.8 per frame take the player from -60 to -45.6.
        Assert.Equal(-45.6f, T("Player").position.x, 3);
    }

    [Fact]
    public void PlayerControllerWalksFacingAgainstMotionAndJumpsWithTrailBurst()
    {
        Start("Platform");
        Press(10, KeyCode.RightArrow);
        Assert.Equal(0.96f, T("Player").position.x, 3);
        // Moving right makes both the player and its trail negative in x scale, the reverse of the
        // Yard player.
        Assert.True(T("Player").localScale.x < 0 && T("Trail").localScale.x < 0);
        Press(1, KeyCode.Space);
        Assert.Equal(new[] { "Jump" }, Host.Sounds);
        // The jump fires one recorded burst of 100 particles, size 2 and energy 2.
        Assert.Equal(new[] { "Trail x100 size 2 energy 2" }, Host.Particles);
        ParticleEmitter trail = Go("Trail").particleEmitter;
        // After the burst the emitter is back to its steady settings of 10 per emission, size 1
        // and energy 1.
        Assert.Equal(new[] { 10f, 10, 1, 1 }, new[] { trail.minEmission, trail.maxEmission, trail.maxSize, trail.maxEnergy });
        Assert.Equal(-1, T("Player").position.z);
        Assert.True(T("Player").position.y > 0.7f);
        Frames(50);
        // After landing, the player is back on the floor at y 0.5 and z 0, so the z of -1 only
        // lasts while airborne.
        Assert.Equal(new Vector3(0.96f, 0.5f, 0), T("Player").position);
    }

    [Fact]
    public void PlayerControllerRunsAfterASecondJumpsOnlyAfterReleaseHighJumpsAndStopsAtCeilings()
    {
        Start("Platform");
        Hold(2, KeyCode.RightArrow);
        float x = T("Player").position.x;
        Frames(1);
        Assert.Equal(x + 0.096f, T("Player").position.x, 3);
        Frames(55);
        x = T("Player").position.x;
        Frames(1);
        // After about a second of walking, the per-frame step rises from 0.096 to 0.12, which is
        // the run speed.
        Assert.Equal(x + 0.12f, T("Player").position.x, 3);
        Hold(80, KeyCode.Space);
        // Holding Space for 80 frames yields only one Jump, so a new jump needs the key released
        // first; the Coin sound comes from a pickup on the way.
        Assert.Equal(new[] { "Coin", "Jump" }, Host.Sounds);
        Go("Player").SendMessage("OnEnterHighJump");
        // The release frame is what lets the next held Space start a jump.
        Host.Hold();
        Frames(1);
        Host.Hold(KeyCode.Space);
        // Inside the high-jump zone the apex passes 6 and the HighJump sound replaces Jump.
        Assert.True(Peak(40) > 6);
        Assert.Equal("HighJump", Host.Sounds.Last());
        Go("Player").SendMessage("OnExitHighJump");
        Hold(50);
        Press(1, KeyCode.Space);
        Assert.Equal("Jump", Host.Sounds.Last());
        Hold(40);
        Put("Player", -5, 0.5f);
        Press(1, KeyCode.Space);
        // From (-5, 0.5) the jump stops exactly at 1.1, where a ceiling ends it.
        Assert.Equal(1.1f, Peak(30), 3);
        Go("Player").SendMessage("PauseController", true);
        Hold(5, KeyCode.RightArrow);
        // PauseController and EnableUserInput(false) both stop walking, each checked with five
        // frames of held input.
        Assert.Equal(-5, T("Player").position.x);
        Go("Player").SendMessage("PauseController", false);
        Go("Player").SendMessage("EnableUserInput", false);
        Hold(5, KeyCode.RightArrow);
        Assert.Equal(-5, T("Player").position.x);
        Go("Player").SendMessage("EnableUserInput", true);
        Hold(5, KeyCode.LeftArrow);
        Assert.True(T("Player").position.x < -5 && T("Player").localScale.x > 0);
    }

    [Fact]
    public void CameraFollowsWithOffsetAndHillsScrollByItsShift()
    {
        Start("Platform");
        Hold(40, KeyCode.RightArrow);
        // The camera trails two units ahead of the player in x, and the hills move at half the
        // camera's x, which makes the parallax.
        Assert.Equal(T("Player").position.x + 2, T("Main Camera").position.x, 3);
        Assert.Equal(T("Main Camera").position.x * 0.5f, T("Hills").position.x, 3);
    }

    [Fact]
    public void CameraClampsToItsLimitsAndLocksOnFaster()
    {
        Start("Platform");
        Hold(1, KeyCode.RightArrow);
        // One frame after a 0.096 step the camera is at 0.192, not at player + 2, so it eases
        // toward its target until LockOnTarget.
        Assert.Equal(0.192f, T("Main Camera").position.x, 3);
        Camera.main.SendMessage("LockOnTarget");
        Hold(1, KeyCode.RightArrow);
        Assert.Equal(T("Player").position.x + 2, T("Main Camera").position.x, 3);
        Hold(20, KeyCode.LeftArrow);
        // Twenty frames left push the target below 0, but the camera is clamped at 0.
        Assert.Equal(0, T("Main Camera").position.x);
        Put("Player", 48, 3.5f);
        Hold(2);
        // With the player at 48 the camera would aim for 50 but stops at its upper limit of 45.
        Assert.Equal(45, T("Main Camera").position.x);
    }

    [Fact]
    public void SpikeKillsBlinksAndRespawnsAtCheckpointWithCameraLockedOn()
    {
        Start("Platform");
        Hold(96, KeyCode.RightArrow);
        // Ninety-six frames to the right pass the checkpoint (one Checkpoint burst) and reach the
        // spike (Death).
        Assert.Equal(new[] { "Coin", "Death" }, Host.Sounds);
        Assert.Equal(1, Count(Host.Particles, "Checkpoint"));
        Assert.Equal(1, Count(Host.Particles, "DeathEffect(Clone)"));
        Assert.False(Script<PlayerController>("Player").enabled);
        float x = T("Player").position.x;
        HashSet<bool> shown = new HashSet<bool>();
        for (int i = 0; i < 30; i++) { Hold(1); shown.Add(Go("Player").renderer.enabled); }
        // Over the 30 frames of dying, the renderer is both shown and hidden, which is the blink,
        // while the player stays in place.
        Assert.Equal(2, shown.Count);
        Assert.Equal(x, T("Player").position.x);
        Frames(45);
        Assert.Equal(new Vector3(8, 0.5f, 0), T("Player").position);
        // The respawn uses the checkpoint at x 8, and the camera snaps straight to 8 + 2 instead
        // of easing.
        Assert.Equal(10, T("Main Camera").position.x, 3);
        Assert.True(Script<PlayerController>("Player").enabled && Go("Player").renderer.enabled);
        Assert.Null(Go("DeathEffect(Clone)"));
    }

    [Fact]
    public void FallingKillsOnceWhileDyingAndCheckpointSetsOnce()
    {
        Start("Platform");
        Put("Player", 33.2f, 0);
        Frames(45);
        Assert.Equal(1, Count(Host.Particles, "DeathEffect(Clone)"));
        // A fall death puts the effect 2.5 units above the player.
        Assert.Equal(2.5f, T("DeathEffect(Clone)").position.y - T("Player").position.y, 3);
        Put("Player", 11, 0.5f);
        Frames(75);
        // The player is moved into place again while still dying, yet only one Death sound plays,
        // so death cannot trigger twice.
        Assert.Equal(new[] { "Death" }, Host.Sounds);
        // No checkpoint was reached in this test, so the respawn is at the start position.
        Assert.Equal(new Vector3(0, 0.5f, 0), T("Player").position);
        Put("Player", 8, 0.5f);
        Frames(2);
        Put("Player", 6, 0.5f);
        Frames(2);
        Put("Player", 8, 0.5f);
        Frames(2);
        // Crossing x 8 three times sets the checkpoint once.
        Assert.Equal(1, Count(Host.Particles, "Checkpoint"));
    }

    [Fact]
    public void FallingPlatformShowsColourFallsVanishesAndComesBackOnReset()
    {
        Start("Platform");
        Renderer look = Go("FallingTrigger").renderer;
        Frames(1);
        Assert.Equal(new Color(0.8f, 0.8f, 0.8f), look.material.color);
        Put("Player", 26.5f, 2);
        Frames(14);
        // Standing on the trigger for 14 frames turns it red while the platform still holds at
        // 1.25.
        Assert.Equal(Color.red, look.material.color);
        Assert.Equal(1.25f, T("FallingPlatform").position.y);
        Frames(5);
        float y = T("FallingPlatform").position.y;
        Frames(1);
        // Once falling, the platform drops 0.14 per frame.
        Assert.Equal(y - 0.14f, T("FallingPlatform").position.y, 3);
        Frames(80);
        Assert.Null(Go("FallingPlatform"));
        Frames(60);
        // Sixty frames after being destroyed, the platform is back at its start with the grey
        // colour and the renderer on.
        Assert.Equal(new Vector3(26.5f, 1.25f, 0), T("FallingPlatform").position);
        Assert.Equal(new Color(0.8f, 0.8f, 0.8f), look.material.color);
        Assert.True(look.enabled);
    }

    [Fact]
    public void MovingPlatformCarriesThePlayerAndTheBoxOnItsTrigger()
    {
        Start("Platform");
        Put("Player", 31, 2);
        Frames(2);
        // The box already sitting on the platform's trigger is parented to it, keeping its y
        // offset (measured next) for the carry checks.
        Assert.Equal(T("Platform"), T("PushBox").parent);
        float box = T("PushBox").position.y - T("Platform").position.y;
        Put("Player", 31, 2);
        Frames(2);
        Assert.Equal(T("Platform"), T("Player").parent);
        Frames(10);
        // Both riders keep their offsets, the player one unit above, while the platform peaks at
        // 3.5 and then comes back down below 3.
        Assert.Equal(T("Platform").position.y + 1, T("Player").position.y, 2);
        Assert.Equal(T("Platform").position.y + box, T("PushBox").position.y, 3);
        Assert.Equal(3.5f, Peak(40, "Platform"), 3);
        Frames(10);
        Assert.True(T("Platform").position.y < 3);
        Assert.Equal(T("Platform").position.y + 1, T("Player").position.y, 2);
        Put("Player", 32.8f, T("Platform").position.y + 1);
        // Near the edge at x 32.8 the player stays parented on each of three frames.
        for (int i = 0; i < 3; i++) { Frames(1); Assert.Equal(T("Platform"), T("Player").parent); }
    }

    [Fact]
    public void MovingPlatformCollidesOnlyBelowThePlayerMovesSidewaysAndTheTriggerLetsGo()
    {
        Start("Platform");
        // Type 1 switches the platform to sideways travel.
        Script<MovingPlatform>("Platform").type = 1;
        Put("Player", 31, 2);
        Frames(2);
        Put("Player", 31, -0.2f);
        Frames(2);
        // With the player below the platform its collider is off, so the player can pass up
        // through it, while the box stays parented.
        Assert.False(Go("Platform").collider.enabled);
        Assert.Equal(T("Platform"), T("PushBox").parent);
        Put("Player", 20, 1.5f);
        Assert.Equal(34, Peak(60, "Platform", true), 3);
        // Moving the player away lets the platform reach x 34, turns its collider back on, and
        // keeps its y at 0.5 during sideways travel.
        Assert.True(Go("Platform").collider.enabled);
        Assert.Equal(0.5f, T("Platform").position.y);
        Put("PushBox", 40, 3.25f);
        Frames(1);
        // One frame after leaving the trigger, the box is no longer parented.
        Assert.Null(T("PushBox").parent);
    }

    [Fact]
    public void AppleBobsIsCollectedOnlyByThePlayerAndGoesAway()
    {
        Start("Platform");
        Frames(20);
        // The apple bobs: y 1.15 at 20 frames, below 1 by 40 frames.
        Assert.Equal(1.15f, T("Apple").position.y, 3);
        Frames(20);
        Assert.True(T("Apple").position.y < 1);
        Press(1, KeyCode.RightArrow);
        Press(1, KeyCode.LeftControl);
        Frames(10);
        // A thrown scythe does not collect the apple; only walking into it does, which plays Coin
        // and records a 10-particle burst.
        Assert.True(Go("Apple").renderer.enabled);
        Hold(40, KeyCode.RightArrow);
        Assert.Equal(new[] { "Throw", "Coin" }, Host.Sounds);
        Assert.Equal(new[] { "Apple x10 size 1 energy 1" }, Host.Particles);
        // A collected apple first hides its renderer and collider, then is destroyed 25 frames
        // later.
        Assert.False(Go("Apple").renderer.enabled || Go("Apple").collider.enabled);
        Frames(25);
        Assert.Null(Go("Apple"));
    }

    [Fact]
    public void CarriesThePickupBoxAboveTheHeadAndThrowsIt()
    {
        Start("Platform");
        Press(1, KeyCode.C);
        Assert.Equal(T("Player"), T("PickupBox").parent);
        // Picked up with C, the box becomes kinematic and sits 1.2 above the player's origin, so
        // it follows the walk.
        Assert.Equal(new Vector3(0, 1.2f, 0), T("PickupBox").localPosition);
        Assert.True(Go("PickupBox").rigidbody.isKinematic);
        Press(5, KeyCode.RightArrow);
        Assert.Equal(T("Player").position.x, T("PickupBox").position.x, 3);
        Press(1, KeyCode.C);
        Assert.Equal(T("Level"), T("PickupBox").parent);
        Frames(40);
        // Pressing C again returns the box to Level, and it comes to rest at (-3.5, 0.2).
        Assert.Equal(new Vector3(-3.5f, 0.2f, 0), T("PickupBox").position);
        Assert.Equal("Push", Go("PushBox").tag);
        // Carrying and throwing the pickup box leave the push box's tag and constraints unchanged.
        Assert.Equal(RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation, Go("PushBox").rigidbody.constraints);
    }

    [Fact]
    public void ScytheFliesTheWayThePlayerFacesSticksInGroundAndTheNextThrowDropsIt()
    {
        Start("Platform");
        Press(1, KeyCode.RightArrow);
        Press(1, KeyCode.LeftControl);
        Assert.Equal(new[] { "Throw" }, Host.Sounds);
        GameObject first = Go("Bullet");
        // Facing right, the scythe spawns at y 0.7.
        Assert.Equal(0.7f, first.transform.position.y, 3);
        Frames(30);
        float x = first.transform.position.x;
        Frames(5);
        // By frame 30 it has stuck between x 13.5 and 14.5 and stays still for the next five
        // frames.
        Assert.True(x > 13.5f && x < 14.5f && x == first.transform.position.x);
        Assert.Equal(T("Level"), first.transform.parent);
        // A stuck scythe is a solid, kinematic child of Level, so it can be stood on.
        Assert.False(first.collider.isTrigger || !first.rigidbody.isKinematic);
        Press(1, KeyCode.LeftControl);
        Frames(20);
        Assert.Equal(4, first.transform.position.z, 3);
        // The next throw drops the first scythe: it moves back to z 4 and sinks below y -0.1
        // without moving sideways.
        Assert.True(first.transform.position.y < -0.1f && first.transform.position.x == x);
    }

    [Fact]
    public void ScytheDropsOnLateOrOtherHitsAndTenAreKept()
    {
        Start("Platform");
        Press(1, KeyCode.LeftControl);
        GameObject late = Go("Bullet");
        Frames(45);
        // With no arrow pressed, the scythe flies left, drops past x -24 after flying too long,
        // and is left unparented.
        Assert.True(late.transform.position.x < -24 && late.transform.position.y < 0.7f && late.transform.parent == null);
        Start("Platform");
        Put("Player", 20, 1.5f);
        Press(1, KeyCode.RightArrow);
        Press(1, KeyCode.LeftControl);
        GameObject other = Go("Bullet");
        Frames(20);
        // Thrown from x 20, the scythe hits something before x 26 and drops.
        Assert.True(other.transform.position.x < 26 && other.transform.position.y < 1.5f);
        for (int i = 0; i < 9; i++) Press(1, KeyCode.LeftControl);
        Assert.True(other);
        Press(1, KeyCode.LeftControl);
        // Destroyed Unity objects compare false: after nine more throws the first scythe still
        // exists, and the tenth throw removes it.
        Assert.False(other);
    }

    [Fact]
    public void SoundLibraryPlaysByNameAndRaisesPitchWrapping()
    {
        Start("Platform");
        Camera.main.SendMessage("PlaySound", "Coin");
        Camera.main.SendMessage("PlaySound", "Nothing");
        // An unknown sound name plays nothing.
        Assert.Equal(new[] { "Coin" }, Host.Sounds);
        List<float> pitch = new List<float>();
        for (int i = 0; i < 6; i++)
        {
            Camera.main.SendMessage("PlaySoundWithIncreasingPitch", "Jump");
            pitch.Add(Go("Jump").GetComponent<AudioSource>().pitch);
        }
        // Each call raises the pitch by 0.05; past 1.2 it wraps to 0.8. Values are rounded because
        // the repeated adds drift.
        Assert.Equal(new[] { 1.05f, 1.1f, 1.15f, 1.2f, 0.8f, 0.85f }, pitch.Select(p => (float)System.Math.Round(p, 3)));
        // Seven sounds: the Coin plus the six pitched Jumps.
        Assert.Equal(7, Host.Sounds.Count);
        Assert.Empty(Host.Errors);
    }
}
