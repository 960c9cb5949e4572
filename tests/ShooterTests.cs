/*
 * Drives the shooter example's Level1, Level1Auto and Splash scenes through the Play helpers,
 * checking ship movement in both camera views, bullets, enemy waves, walls, stars, scoring, HUD
 * text and scene loads. Space turns the camera between a side view and a top-down view, and many
 * checks follow an object across such a turn with Flip. Bullets are read as children of
 * BulletFactory and enemies and walls as children of the Enemies and Walls groups, so these tests
 * depend on those parents. Timings are given as frame counts passed to Frames, and sound checks
 * count names in Host.Sounds over the whole test.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class ShooterTests : Play
{
    static GameObject Go(string name) { return GameObject.Find(name); }
    static Vector3 Pos(string name) { return Go(name).transform.position; }
    static Bullet[] Bullets() { return Go("BulletFactory").GetComponentsInChildren<Bullet>(); }
    static int Count(string sound) { return Host.Sounds.Count(s => s == sound); }
    /// <summary>
    /// Press takes two frames and the extra 16 are enough, as the camera-turn test shows, for the
    /// turn to finish and the listeners to switch.
    /// </summary>
    static void Flip() { Press(1, KeyCode.Space); Frames(16); }

    static GameObject[] Kids(string name)
    {
        Transform t = Go(name).transform;
        // Only direct children are returned, so nested objects such as a wall's parts are not
        // counted.
        return Enumerable.Range(0, t.GetChildCount()).Select(i => t.GetChild(i).gameObject).ToArray();
    }

    static void NextWave()
    {
        foreach (GameObject k in Kids("Enemies")) Object.Destroy(k);
        Frames(52);
    }

    [Fact]
    public void SideViewArrowsMoveTheClampedShipThatFiresRightWithLaser()
    {
        Start("Level1");
        Press(10, KeyCode.UpArrow);
        // Ten frames of Up raise the ship 4.8 per frame, from y 0 to 48, at x -80.
        Assert.Equal(new Vector3(-80, 48, 0), Pos("Player"));
        Press(40, KeyCode.RightArrow, KeyCode.DownArrow);
        // Forty frames down and right stop at the clamp corner (60, -120).
        Assert.Equal(new Vector3(60, -120, 0), Pos("Player"));
        Assert.Equal(4, Count("Laser"));
        // In side view every shot travels at +300 along x.
        Assert.All(Bullets(), b => Assert.Equal(new Vector3(300, 0, 0), b.Velocity));
    }

    [Fact]
    public void TopDownArrowsMoveTheClampedShipInTheXZPlane()
    {
        Start("Level1");
        Flip();
        Press(10, KeyCode.UpArrow, KeyCode.LeftArrow);
        // In top-down view the ship moves in x and z with y held at 0.
        Assert.Equal(new Vector3(-32, 0, 48), Pos("Player"));
        Press(60, KeyCode.DownArrow, KeyCode.RightArrow);
        Assert.Equal(new Vector3(-120, 0, -120), Pos("Player"));
        // Bullets still go along +x and keep the ship's z of -120.
        Assert.Contains(Bullets(), b => b.Velocity == new Vector3(300, 0, 0) && b.transform.position.z == -120);
    }

    [Fact]
    public void SpaceTurnsTheCameraInAThirdOfASecondThenTellsTheListeners()
    {
        Start("Level1");
        Transform cam = Go("Main Camera").transform;
        Press(1, KeyCode.Space);
        Frames(14);
        // Fourteen frames into the turn, neither mode's control is on yet.
        Assert.False(Script<TopDownPlayer>("Player").enabled);
        Press(1, KeyCode.Space);
        Frames(5);
        // The second Space during the turn is ignored: five frames later the camera has finished
        // at (0, 500, 0) looking straight down.
        Assert.Equal(new Vector3(0, 500, 0), cam.position);
        Assert.Equal(new Vector3(0, -1, 0), cam.forward);
        Assert.True(Script<TopDownPlayer>("Player").enabled);
        Assert.False(Script<SidePlayer>("Player").enabled);
        Assert.Equal(1, Script<BulletFactory>("BulletFactory").currentMode);
        // When the turn ends, the player scripts swap, BulletFactory.currentMode becomes 1 and the
        // Enemies group turns to face down.
        Assert.Equal(new Vector3(0, -1, 0), Go("Enemies").transform.forward);
        Flip();
        // Turning back restores the side camera at z -500, mode 0 and the Enemies group's forward
        // along +z.
        Assert.Equal(new Vector3(0, 0, -500), cam.position);
        Assert.True(Script<SidePlayer>("Player").enabled);
        Assert.Equal(0, Script<BulletFactory>("BulletFactory").currentMode);
        Assert.Equal(new Vector3(0, 0, 1), Go("Enemies").transform.forward);
    }

    [Fact]
    public void BulletsMovePulseLockToThePlayersPlaneAndGoPast250()
    {
        Start("Level1");
        Frames(13);
        // After 13 frames exactly one bullet exists, the first auto-shot.
        Bullet b = Bullets().Single();
        Frames(10);
        // Ten frames later it has moved 60 units from x -80 to -20.
        Assert.Equal(new Vector3(-20, 0, 0), b.transform.position);
        // Its scale pulses above 4.
        Assert.InRange(b.transform.localScale.x, 4.01f, 5);
        Frames(46);
        Assert.True(b);
        Frames(1);
        // It survives 46 more frames and is gone on the next one, once it has passed 250.
        Assert.False(b);
        for (int i = 0; i < 200 && !Bullets().Any(x => x.Velocity.x < 0); i++) Frames(1);
        Frames(5);
        Bullet e = Bullets().First(x => x.Velocity.x < 0);
        Assert.NotEqual(0, e.Velocity.z);
        // An enemy shot moving in z keeps position z 0 in side view, and after a Flip it sits at y
        // 0 with a nonzero z instead, staying on the ship's plane.
        Assert.Equal(0, e.transform.position.z);
        Flip();
        Assert.Equal(0, e.transform.position.y);
        Assert.NotEqual(0, e.transform.position.z);
    }

    [Fact]
    public void AnEmptyEnemyGroupGetsTheNextWaveAfterASecond()
    {
        Start("Level1");
        Frames(50);
        Assert.Empty(Kids("Enemies"));
        Frames(1);
        // The first wave arrives on frame 51 with a single enemy.
        Assert.Equal("Enemy(Clone)", Kids("Enemies").Single().name);
        Object.Destroy(Kids("Enemies")[0]);
        Frames(51);
        Assert.Empty(Kids("Enemies"));
        Frames(1);
        // Emptying the group makes the next wave, with two enemies, arrive 52 frames later.
        Assert.Equal(2, Kids("Enemies").Length);
    }

    [Fact]
    public void TheThirdHitExplodesAnEnemyThenItsKillReachesThePlayer()
    {
        Start("Level1");
        Frames(200);
        // After 200 frames the ship moves up into the enemy's line of fire.
        Press(8, KeyCode.UpArrow);
        EnemyBehaviour e = Script<EnemyBehaviour>("Enemy(Clone)");
        for (int i = 0; i < 200 && e.health > 0; i++) Frames(1);
        // By the time health reaches 0, two Coin sounds have played and the enemy script is turned
        // off.
        Assert.Equal(2, Count("Coin"));
        Assert.False(e.enabled);
        Frames(10);
        Assert.Equal(2, Count("Explode"));
        // The kill then spawns two Explode children, each with a sound, before the enemy is
        // destroyed.
        Assert.Equal(2, e.gameObject.GetComponentsInChildren<Explode>().Length);
        Frames(30);
        Assert.False(e);
        // The kill gives 100 score at full health.
        Assert.Equal(100, Script<PlayerStats>("Player").score);
    }

    [Fact]
    public void WallWavesComeEvery20SecondsAsBluePlayerWallBlocks16Apart()
    {
        Start("Level1");
        Frames(990);
        // No walls by frame 990; by 1010 a wave of 3 to 7 walls has arrived.
        Assert.Empty(Kids("Walls"));
        Frames(20);
        GameObject[] walls = Kids("Walls");
        Assert.InRange(walls.Length, 3, 7);
        Assert.All(walls, w => Assert.Equal("PlayerWall", w.tag));
        Assert.All(walls, w => Assert.Equal(Color.blue, w.renderer.material.color));
        // Player walls are blue and placed between x -50 and -11.
        Assert.All(walls, w => Assert.InRange(w.transform.position.x, -50, -11));
        Flip();
        float[] z = walls.Select(w => w.transform.position.z).ToArray();
        // After a Flip, each wall's z is 16 more than the one before, in child order.
        Assert.All(z.Skip(1), (v, i) => Assert.Equal(z[i] + 16, v));
    }

    [Fact]
    public void TheHudShowsStatsAndGameOverKeepsTheBestAndRestarts()
    {
        Start("Level1");
        Frames(200);
        Press(8, KeyCode.UpArrow);
        Frames(90);
        GameObject p = Go("Player");
        PlayerStats s = p.GetComponent<PlayerStats>();
        Assert.Equal("health", Host.Gui[0].text);
        // Gui[0] is the health label, followed by the value 10, then the score and best labels
        // with their values.
        Assert.Equal(new[] { "10", "SCORE ", "100", "BEST ", "0" }, Host.Gui.Skip(1).Select(g => g.text));
        while (s.health > 1)
        {
            p.SendMessage("OnHit");
            // The 151 frames let each hit's cooldown run out, so every OnHit costs health.
            Frames(151);
        }
        int hits = Count("Hit");
        p.SendMessage("OnHit");
        Assert.Equal(hits + 1, Count("Hit"));
        Assert.Equal("Death", Host.Sounds.Last());
        // The fatal hit plays Hit, then Death, and fires a ring of 24 bullets at speed 50.
        Assert.Equal(24, Bullets().Count(b => Mathf.Abs(b.Velocity.magnitude - 50) < 0.01f));
        Assert.False(Script<SidePlayer>("Player").enabled);
        Frames(1);
        Assert.NotNull(Drawn("GAME OVER\n\nScore : " + s.score + "\n\nPress Space to Restart"));
        // The game-over text shows the score, which is saved as HighScore.
        Assert.Equal(s.score, PlayerPrefs.GetInt("HighScore"));
        Press(1, KeyCode.Space);
        // Space reloads Level1; Host.Loaded now holds the first load and the reload.
        Assert.Equal(new[] { "Level1", "Level1" }, Host.Loaded);
        Frames(1);
        // After the reload, the best value at the end of the HUD shows the saved score.
        Assert.Equal(s.score.ToString(), Host.Gui.Last().text);
    }

    [Fact]
    public void StarsScrollWrapAndSpinPulseOrRecolourByTheirMode()
    {
        Start("Level1");
        Frames(1);
        Star[] stars = Go("Stars").GetComponentsInChildren<Star>();
        // The mode field is private, so it is read by reflection; bit 1 means spin, bit 2 means
        // pulse and bit 4 means recolour.
        FieldInfo mode = typeof(Star).GetField("mode", BindingFlags.NonPublic | BindingFlags.Instance);
        string seen = "";
        for (int f = 0; f < 200; f++)
        {
            var before = stars.Select(s => (x: s.transform.localPosition.x, r: s.transform.localRotation, k: s.transform.localScale.x, c: s.renderers[0].material.color)).ToArray();
            Frames(1);
            for (int i = 0; i < stars.Length; i++)
            {
                Transform t = stars[i].transform;
                Color c = stars[i].renderers[0].material.color;
                int m = (int)mode.GetValue(stars[i]);
                Assert.Equal(0.5f, c.a);
                // An x that grew can only mean a wrap, and it must land exactly at 150.
                if (t.localPosition.x > before[i].x)
                {
                    Assert.Equal(150, t.localPosition.x);
                    seen += "w";
                    continue;
                }
                Assert.True(t.localPosition.x < before[i].x);
                Assert.Equal((m & 1) != 0, !t.localRotation.Equals(before[i].r));
                Assert.Equal((m & 2) != 0, t.localScale.x != before[i].k);
                if (!c.Equals(before[i].c)) seen += m & 4;
            }
        }
        Assert.Contains("w", seen);
        Assert.Contains("4", seen);
        Assert.DoesNotContain("0", seen);
        Press(1, KeyCode.Space);
        Frames(6);
        Assert.Equal(37.8f, Go("Stars").transform.localEulerAngles.z, 2);
        // Six frames into a turn, the Stars' z angle and the camera's x angle are both 37.8, so
        // the stars tilt with the camera.
        Assert.Equal(37.8f, Go("Main Camera").transform.localEulerAngles.x, 2);
    }

    [Fact]
    public void BaseMaterialPutsItsTextureOnACopyAndKeepsItsColour()
    {
        Start("Level1");
        Frames(14);
        BaseMaterial ship = Script<BaseMaterial>("Player");
        Material m = ship.renderer.material;
        Assert.Equal("BaseMaterial", m.name);
        // The renderer gets a copy of the loaded material, keeping its name.
        Assert.NotSame(Resources.Load("BaseMaterial", typeof(Material)), m);
        Assert.Equal("ship", m.mainTexture.name);
        // The ship's copy keeps white and the bullet's keeps green while each takes its own
        // texture.
        Assert.Equal(Color.white, m.color);
        Material b = Bullets()[0].renderer.material;
        Assert.Equal("bullet", b.mainTexture.name);
        Assert.Equal(Color.green, b.color);
        ship.materialFile = "edited";
        Frames(1);
        // An edited materialFile is reset to "ship" on the next frame.
        Assert.Equal("ship", ship.materialFile);
        GameObject blank = new GameObject("Blank");
        blank.AddComponent<Renderer>();
        blank.AddComponent<BaseMaterial>().materialFile = "missing.png";
        Frames(2);
        // The .png extension is stripped from materialFile, and a missing texture logs no error.
        Assert.Equal("missing", blank.GetComponent<BaseMaterial>().materialFile);
        Assert.Empty(Host.Errors);
    }

    [Fact]
    public void FadeOutFadesAfterItsDelayAndLoadLevelAfterLoadsOnTime()
    {
        Start("Splash");
        GUITexture tex = Script<GUITexture>("Splash");
        Frames(50);
        Assert.Equal(1, tex.color.a);
        Frames(26);
        // Alpha stays at 1 for 50 frames, is near 0.5 at 76 and reaches 0 by 150.
        Assert.InRange(tex.color.a, 0.4f, 0.6f);
        Frames(74);
        Assert.Equal(0, tex.color.a);
        Assert.Equal("Splash", Host.Loaded.Last());
        Frames(1);
        // Splash is still the latest load at frame 150; Title loads on frame 151.
        Assert.Equal("Title", Host.Loaded.Last());
    }

    [Fact]
    public void AutomaticFlipsComeWhenSetAndStopAtGameOver()
    {
        Start("Level1Auto");
        BulletFactory factory = Script<BulletFactory>("BulletFactory");
        string modes = "";
        for (int f = 0; f < 700; f++)
        {
            Frames(1);
            // A mode digit is appended only when it changes, so the string records the sequence of
            // flips.
            if (!modes.EndsWith(factory.currentMode.ToString())) modes += factory.currentMode;
        }
        Assert.StartsWith("0101", modes);
        Script<PlayerStats>("Player").health = 1;
        while (Script<PlayerStats>("Player").health > 0)
        {
            Go("Player").SendMessage("OnHit");
            Frames(1);
        }
        int mode = factory.currentMode;
        Frames(400);
        // After game over, 400 frames pass with no flip and CameraRotate is off.
        Assert.Equal(mode, factory.currentMode);
        Assert.False(Script<CameraRotate>("Main Camera").enabled);
    }

    [Fact]
    public void OnlyCrossTeamBulletsHitAndVanish()
    {
        Start("Level1");
        Frames(52);
        GameObject p = Go("Player"), e = Go("Enemy(Clone)"), prefab = Script<WallSpawn>("Walls").wallPrefab;
        GameObject[] walls = { (GameObject)Object.Instantiate(prefab), (GameObject)Object.Instantiate(prefab) };
        walls[0].tag = "PlayerWall";
        walls[1].tag = "EnemyWall";
        walls[0].transform.position = new Vector3(-40, 60, 0);
        walls[1].transform.position = new Vector3(40, -60, 0);
        Frames(1);
        // Each pair is the target position and the shooter; null stands for a bullet with no team.
        var shots = new (GameObject at, GameObject from)[] { (e, p), (e, e), (e, null), (p, e), (p, p), (walls[0], e), (walls[0], p), (walls[1], p), (walls[1], e) };
        foreach (var s in shots) p.GetComponent<Shoot>().OnShoot(s.at.transform.position, Vector3.zero, 0, 1, s.from);
        // The last nine children are the nine bullets just fired.
        Bullet[] fired = Bullets().Skip(Bullets().Length - shots.Length).ToArray();
        Frames(1);
        // A bullet vanishes only when it hits the other team: a player shot hits an enemy or an
        // enemy wall, and an enemy shot hits the player or a player wall.
        Assert.Equal(new[] { false, true, true, false, true, false, true, false, true }, fired.Select(b => (bool)b));
        Assert.Equal(2, e.GetComponent<EnemyBehaviour>().health);
        Assert.Equal(9, p.GetComponent<PlayerStats>().health);
        // Each wall loses one point from 20.
        Assert.All(walls, w => Assert.Equal(19, w.GetComponent<Wall>().health));
        Assert.Equal(new[] { "Coin", "Hit", "WallHit" }, Host.Sounds.Where(x => x != "Laser").OrderBy(x => x));
    }

    [Fact]
    public void WavesHoldOneToFourEnemiesAndBossesWithEscortsByLevel()
    {
        Start("Level1");
        Frames(51);
        string seen = "";
        for (int level = 1; level <= 25; level++)
        {
            // Level 1 needs no clear, since its wave arrived during the 51 frames before the loop.
            if (level > 1) NextWave();
            GameObject[] k = Kids("Enemies");
            seen += k.Count(x => x.name == "Boss(Clone)") + "" + k.Count(x => x.name == "Enemy(Clone)") + " ";
        }
        // Each entry is the boss count then the enemy count: levels cycle through 1 to 4 enemies,
        // every fifth level brings a boss with one more escort each time, and level 25 brings two
        // bosses.
        Assert.Equal("01 02 03 04 10 01 02 03 04 11 01 02 03 04 12 01 02 03 04 13 01 02 03 04 20 ", seen);
        Frames(1);
        Shoot[] bosses = Kids("Enemies").Select(x => x.GetComponent<Shoot>()).ToArray();
        // The two bosses get different shot speeds and delays.
        Assert.Equal(new[] { -125f, -105f }, bosses.Select(b => b.ShootVelocity));
        Assert.Equal(0.475f, bosses[0].ShootDelay, 4);
        Assert.Equal(0.495f, bosses[1].ShootDelay, 4);
    }

    [Fact]
    public void EnemiesFlyToTheirTargetsFireFromRealPosAndFollowThePlane()
    {
        Start("Level1");
        Frames(51);
        EnemyBehaviour e = Script<EnemyBehaviour>("Enemy(Clone)");
        Frames(100);
        Assert.DoesNotContain(Bullets(), b => b.Velocity.x < 0);
        Frames(1);
        Bullet shot = Bullets().Single(b => b.Velocity.x < 0);
        // The shot starts within 1 unit of realPos, not of the transform.
        Assert.InRange(Vector3.Distance(shot.transform.position, e.realPos), 0, 1);
        Assert.Equal(2, e.GetComponent<Shoot>().ShootDelay);
        Flip();
        Assert.Equal(0, e.transform.position.y);
        Assert.NotEqual(0, e.realPos.y);
        // After a Flip the enemy's transform is flattened to y 0 while realPos keeps its height,
        // and its render object turns to 270.
        Assert.Equal(270, e.renderObject.transform.localEulerAngles.z, 2);
        Press(10, KeyCode.LeftArrow);
        Flip();
        // The enemy's z follows the ship's top-down moves, reaching 48 after ten frames of Left.
        Assert.Equal(48, e.transform.position.z, 3);
        Assert.Equal(0, e.renderObject.transform.localEulerAngles.z);
        Frames(110);
        Assert.InRange(e.realPos.x, 80, 100);
        for (int i = 0; i < 400 && e.GetComponent<Shoot>().ShootDelay == 2; i++) Frames(1);
        // Once the enemy reaches x 80 to 100, its shot delay drops from 2 to 0.5.
        Assert.Equal(0.5f, e.GetComponent<Shoot>().ShootDelay);
    }

    [Fact]
    public void BossExplodes25TimesAndItsKillScoresAsType1()
    {
        Start("Level1");
        Frames(51);
        // Four cleared waves bring the level-5 boss.
        for (int i = 0; i < 4; i++) NextWave();
        EnemyBehaviour boss = Script<EnemyBehaviour>("Boss(Clone)");
        PlayerStats s = Script<PlayerStats>("Player");
        Frames(1);
        while (boss.health > 0) boss.SendMessage("OnHit");
        int score = s.score;
        Frames(150);
        Assert.Equal(25, Count("Explode"));
        Assert.False(boss);
        Assert.Equal(score + 400 + (10 - s.health) * 10, s.score);
    }

    [Fact]
    public void After60SecondsWavesMayBeHostileAndHitsFadeAndBreakWalls()
    {
        Start("Level1");
        // Past 60 seconds, up to four waves are tried until an enemy wall appears.
        Frames(2990);
        Assert.DoesNotContain(Kids("Walls"), w => w.tag == "EnemyWall");
        GameObject[] hostile = new GameObject[0];
        for (int wave = 0; wave < 4 && hostile.Length == 0; wave++)
        {
            Frames(wave == 0 ? 20 : 1000);
            hostile = Kids("Walls").Where(w => w.tag == "EnemyWall").ToArray();
        }
        Assert.NotEmpty(hostile);
        Assert.All(hostile, w => Assert.InRange(w.transform.position.x, 11, 50));
        // Enemy walls sit between x 11 and 50 in purple, each y 16 above the previous one.
        Assert.All(hostile, w => Assert.Equal(new Color(0.52f, 0, 0.7f), w.GetComponent<Wall>().color));
        float[] y = hostile.Select(w => w.transform.position.y).ToArray();
        Assert.All(y.Skip(1), (v, i) => Assert.Equal(y[i] + 16, v));
        GameObject wall = hostile[0];
        int wallHits = Count("WallHit");
        for (int i = 0; i < 11; i++) wall.SendMessage("OnHit");
        // Eleven hits fade the wall to alpha 0.9, each one playing WallHit.
        Assert.Equal(0.9f, wall.renderer.material.color.a, 4);
        Assert.Equal(wallHits + 11, Count("WallHit"));
        for (int i = 0; i < 9; i++) wall.SendMessage("OnHit");
        Frames(1);
        // Twenty hits in total destroy it by the next frame.
        Assert.False(wall);
        wallHits = Count("WallHit");
        Kids("Walls").First(w => w.tag == "PlayerWall").SendMessage("OnHit");
        // Hitting a player wall plays no WallHit.
        Assert.Equal(wallHits, Count("WallHit"));
    }

    [Fact]
    public void HitsCostHealthWithShakeAndCooldownButNotWhileTurning()
    {
        Start("Level1");
        Frames(1);
        GameObject p = Go("Player");
        PlayerStats s = p.GetComponent<PlayerStats>();
        Transform cam = Go("Main Camera").transform;
        p.SendMessage("OnHit");
        p.SendMessage("OnHit");
        // The second OnHit within the cooldown costs nothing.
        Assert.Equal(9, s.health);
        Assert.NotEqual(new Vector3(0, 0, -500), cam.position);
        // A hit shakes the camera and disables CameraRotate until the shake ends six frames later.
        Assert.False(cam.GetComponent<CameraRotate>().enabled);
        Frames(6);
        Assert.Equal(new Vector3(0, 0, -500), cam.position);
        Assert.True(cam.GetComponent<CameraRotate>().enabled);
        Assert.Equal(0, p.renderer.material.color.a);
        Frames(150);
        // The ship blinks, at alpha 0 six frames in, and is fully visible after 150 more frames.
        Assert.Equal(1, p.renderer.material.color.a);
        Press(1, KeyCode.Space);
        p.SendMessage("OnHit");
        // A hit during a camera turn costs nothing; 17 frames later, when the turn has ended, one
        // does.
        Assert.Equal(9, s.health);
        Frames(17);
        p.SendMessage("OnHit");
        Assert.Equal(8, s.health);
        p.SendMessage("OnKill", 1);
        Assert.Equal(420, s.score);
    }
}
