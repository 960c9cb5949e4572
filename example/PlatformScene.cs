// The platformer level of 002_part, played with PlayerController, and a small yard for 001_part's Player.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>A box with a renderer and a collider, solid or a trigger.</summary>
    static GameObject Block(string name, Transform parent, Vector3 position, Vector3 scale, bool trigger)
    {
        // Position and scale are local to the parent, or world values when there is no parent.
        // With trigger true the box overlaps other objects instead of blocking them.
        GameObject go = Obj(name, parent, position, scale);
        go.AddComponent<Renderer>();
        go.AddComponent<Collider>().isTrigger = trigger;
        return go;
    }

    public static void Platform()
    {
        GameObject cam = MainCamera();
        // The camera looks from z -500, two units up, and CameraFollow keeps it between x 0 and
        // 45.
        cam.transform.position = new Vector3(0, 2, -500);
        CameraFollow follow = cam.AddComponent<CameraFollow>();
        follow.MinX = 0;
        follow.MaxX = 45;
        follow.FollowOffset = 2;
        Obj("Hills", null, new Vector3(0, 2, 10), new Vector3(60, 10, 1)).AddComponent<ScrollingLayer>().speed = 0.5f;

        Transform level = Obj("Level", null).transform;
        // The DeathHandler sits on the Level root, and its effect prefab is filled in before it is
        // woken.
        DeathHandler death = level.gameObject.AddComponent<DeathHandler>();
        death.DeathEffect = Host.Prefab("DeathEffect");
        death.DeathEffect.AddComponent<DeathEffect>();
        death.DeathEffect.AddComponent<ParticleEmitter>();
        // A block's position is its centre. The first ground block spans x -25 to 14 and y -2 to
        // 0, so its top is at y 0. The next block at x -25.5 is a wall from y -2 to 6 at the left
        // end.
        Block("Ground", level, new Vector3(-5.5f, -1, 0), new Vector3(39, 2, 4), false);
        Block("Ground", level, new Vector3(-25.5f, 2, 0), new Vector3(1, 8, 4), false);
        Block("Ground", level, new Vector3(-5, 1.85f, 0), new Vector3(2, 0.5f, 4), false);
        Block("Ground", level, new Vector3(19, -0.5f, 0), new Vector3(10, 3, 4), false);
        Block("Ground", level, new Vector3(42, 1.5f, 0), new Vector3(16, 3, 4), false);

        // With a scale of 1, a centre at y 0.5 leaves the player's bottom level with the ground's
        // top at y 0.
        GameObject player = Obj("Player", level, new Vector3(0, 0.5f, 0), new Vector3(1, 1, 1));
        death.TargetPlayer = player;
        player.AddComponent<CharacterController>();
        player.AddComponent<Renderer>();
        PlayerController controller = player.AddComponent<PlayerController>();
        player.AddComponent<PlayerAnimation>();
        // The scythe is a prefab given to ShootProjectile. Its trigger collider with a kinematic
        // body lets it detect hits while moving only under script control.
        GameObject scythe = Host.Prefab("Scythe");
        scythe.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        scythe.AddComponent<Scythe>();
        scythe.AddComponent<Renderer>();
        scythe.AddComponent<Collider>().isTrigger = true;
        scythe.AddComponent<Rigidbody>().isKinematic = true;
        player.AddComponent<ShootProjectile>().bullet = scythe;
        GameObject trail = Obj("Trail", player.transform);
        trail.AddComponent<ParticleEmitter>();
        // The trail's emitter is a child of the player, so it follows the player. The controller
        // gets the PlayerParticle on that child.
        controller.trailEffect = trail.AddComponent<PlayerParticle>();
        follow.FollowTarget = player;

        GameObject checkpoint = Block("Checkpoint", level, new Vector3(8, 0.5f, 0), new Vector3(0.5f, 1, 4), true);
        // The checkpoint's own emitter is the effect its SpawnTrigger plays.
        checkpoint.AddComponent<SpawnTrigger>().effect = checkpoint.AddComponent<ParticleEmitter>();
        // The spike is half a unit tall, resting on the ground from y 0 to 0.5.
        Block("Spike", level, new Vector3(11, 0.25f, 0), new Vector3(1, 0.5f, 4), true).AddComponent<SpikeObject>();
        GameObject apple = Block("Apple", level, new Vector3(4, 0.75f, 0), new Vector3(0.5f, 0.5f, 4), true);
        apple.AddComponent<Apple>();
        apple.AddComponent<ParticleEmitter>();

        // The falling platform is solid but kinematic, so it stays in place until a script moves
        // it. Its red child trigger is what starts the fall.
        GameObject falling = Obj("FallingPlatform", level, new Vector3(26.5f, 1.25f, 0), new Vector3(3, 0.5f, 4));
        falling.AddComponent<Collider>();
        falling.AddComponent<Rigidbody>().isKinematic = true;
        // The trigger's scale is local, so (1, 2, 1) under the platform's (3, 0.5, 4) gives the
        // same width and twice the height.
        GameObject fallTrigger = Block("FallingTrigger", falling.transform, Vector3.zero, new Vector3(1, 2, 1), true);
        fallTrigger.renderer.material.color = Color.red;
        fallTrigger.AddComponent<FallingTrigger>();

        Transform platform = Block("Platform", level, new Vector3(31, 0.5f, 0), new Vector3(3, 1, 4), false).transform;
        platform.gameObject.AddComponent<MovingPlatform>();
        // The box's centre at y 1.25 with a half-height of 0.25 sets its bottom on the moving
        // platform's top at y 1.0.
        GameObject push = Block("PushBox", level, new Vector3(32, 1.25f, 0), new Vector3(0.5f, 0.5f, 1), false);
        push.AddComponent<PushObject>();
        // The Feet trigger under the push box carries PlatformTrigger.
        Block("Feet", push.transform, new Vector3(0, -0.6f, 0), new Vector3(0.8f, 0.4f, 1), true).AddComponent<PlatformTrigger>();
        Block("PickupBox", level, new Vector3(-9, 0.2f, 0), new Vector3(1, 0.4f, 1), false).AddComponent<PickupObject>();
        Wake("Player", "Main Camera", "Apple", "Bullet", "FallingPlatform", "Platform", "PickupBox");
    }

    /// <summary>001_part's Player (walking, jumping, squishing sprite) on wide ground, a ceiling to the right, a push box to the left.</summary>
    public static void PlayerYard()
    {
        MainCamera();
        // The ground is 2000 wide and 100 tall, centred at y -50, so its top is at y 0. The
        // ceiling spans x 100 to 200 and y 15 to 25.
        Block("Ground", null, new Vector3(0, -50, 0), new Vector3(2000, 100, 100), false);
        Block("Ceiling", null, new Vector3(150, 20, 0), new Vector3(100, 10, 100), false);
        Block("PushBox", null, new Vector3(-60, 5, 0), new Vector3(10, 10, 10), false).AddComponent<PushObject>();
        // The player is 10 tall and centred at y 5, so it starts standing on the ground. The push
        // box at x -60 rests on the ground in the same way.
        Walker(Obj("Player", null, new Vector3(0, 5, 0), new Vector3(10, 10, 10)));
        Wake("Player", "Sprite", "PushBox");
    }

    /// <summary>001_part's Player on the object, with Squish and a stand/walk SpriteAnimation on a Sprite child.</summary>
    static void Walker(GameObject player)
    {
        player.AddComponent<CharacterController>();
        player.AddComponent<Player>();
        GameObject sprite = Obj("Sprite", player.transform);
        sprite.AddComponent<Renderer>();
        sprite.AddComponent<Squish>();
        SpriteAnimation anim = sprite.AddComponent<SpriteAnimation>();
        // The 1x1 frame textures carry names so that printing the texture name shows which frame
        // is on. At a frame rate of 10, "walk" switches frame every 0.1 s: a timer of 0.15 gives
        // (int)1.5 % 2 = 1, which is walk1.
        anim.animations = new[] {
            new SpriteAnimation.Clip { name = "stand", frames = new[] { new Texture2D(1, 1) { name = "stand" } } },
            new SpriteAnimation.Clip { name = "walk", frames = new[] { new Texture2D(1, 1) { name = "walk0" }, new Texture2D(1, 1) { name = "walk1" } } } };
    }
}
