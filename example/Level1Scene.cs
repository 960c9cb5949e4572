// The shooter's level: camera with its flip and a star field, the player ship, the bullet factory,
// the enemy group with its enemy and boss prefabs, and the wall spawner.
using UnityEngine;

public static partial class Scenes
{
    /// <summary>
    /// Gives the object from Host.Prefab the same scale on all three axes, so Prefab("Bullet", 4)
    /// gives a scale of (4, 4, 4).
    /// </summary>
    static GameObject Prefab(string name, float size)
    {
        GameObject go = Host.Prefab(name);
        go.transform.localScale = new Vector3(size, size, size);
        return go;
    }

    /// <summary>A renderer drawn with BaseMaterial and the named PNG.</summary>
    static void Skin(GameObject go, string file, Color color)
    {
        go.AddComponent<Renderer>();
        BaseMaterial material = go.AddComponent<BaseMaterial>();
        material.materialFile = file;
        material.color = color;
    }

    /// <summary>
    /// Builds one Enemy-tagged prefab: its EnemyBehaviour takes the move pattern, health and
    /// explosion prefab, its Shoot fires red bullets, and a child Sprite carries the renderer.
    /// Level1 calls this once for the enemy and once for the boss.
    /// </summary>
    static GameObject Enemy(string name, float size, int movePattern, int health, GameObject explosion)
    {
        GameObject enemy = Prefab(name, size);
        enemy.tag = "Enemy";
        EnemyBehaviour behaviour = enemy.AddComponent<EnemyBehaviour>();
        behaviour.movePattern = movePattern;
        behaviour.health = health;
        behaviour.explodePrefab = explosion;
        Shoot shoot = enemy.AddComponent<Shoot>();
        // The negative velocity is the opposite sign of the player's 300.
        shoot.ShootVelocity = -100;
        shoot.color = Color.red;
        enemy.AddComponent<Collider>();
        Obj("Sprite", enemy.transform).AddComponent<Renderer>();
        return enemy;
    }

    public static void Level1()
    {
        GameObject cam = MainCamera();
        CameraRotate rotate = cam.AddComponent<CameraRotate>();
        // The star field is a child of the camera at z 700. Because the camera starts at z -500,
        // the stars sit at z 200 in the world.
        GameObject stars = Obj("Stars", cam.transform, new Vector3(0, 0, 700), new Vector3(1, 1, 1));
        stars.AddComponent<StarRotate>();
        // Each of the four stars has its renderers in the order Glow, then Core.
        for (int i = 0; i < 4; i++)
        {
            Star star = Obj("Star" + i, stars.transform).AddComponent<Star>();
            star.renderers = new[] { Obj("Glow", star.transform).AddComponent<Renderer>(), Obj("Core", star.transform).AddComponent<Renderer>() };
        }

        GameObject player = Obj("Player", null, new Vector3(-80, 0, 0), new Vector3(10, 10, 10));
        player.tag = "Player";
        player.AddComponent<CharacterController>();
        player.AddComponent<SidePlayer>();
        // TopDownPlayer starts disabled, so SidePlayer is the movement script that runs at first.
        player.AddComponent<TopDownPlayer>().enabled = false;
        Shoot shoot = player.AddComponent<Shoot>();
        shoot.ShootDelay = 0.25f;
        shoot.ShootVelocity = 300;
        shoot.color = Color.green;
        player.AddComponent<PlayerStats>().style = new GUIStyle();
        Skin(player, "ship.png", Color.white);

        // This is a template for the factory rather than a live bullet.
        GameObject bullet = Prefab("Bullet", 4);
        bullet.AddComponent<Bullet>();
        bullet.AddComponent<Collider>().isTrigger = true;
        Skin(bullet, "bullet", Color.white);
        GameObject factory = Obj("BulletFactory", null);
        factory.AddComponent<BulletFactory>().bulletPrefab = bullet;

        GameObject explosion = Prefab("Explosion", 1);
        explosion.AddComponent<Explode>();
        explosion.AddComponent<Renderer>();
        GameObject enemies = Obj("Enemies", null);
        EnemySpawn spawn = enemies.AddComponent<EnemySpawn>();
        // The enemy has size 10, move pattern 0 and health 3. The boss has size 20, move pattern 1
        // and health 20, and both share one explosion prefab.
        spawn.enemyPrefab = Enemy("Enemy", 10, 0, 3, explosion);
        spawn.bossPrefab = Enemy("Boss", 20, 1, 20, explosion);

        GameObject wall = Prefab("Wall", 16);
        wall.AddComponent<Wall>();
        wall.AddComponent<Collider>();
        Skin(wall, "wall", Color.white);
        Obj("Walls", null).AddComponent<WallSpawn>().wallPrefab = wall;

        // These links are set last because the player, enemy group and factory must exist before
        // the camera can point at them.
        rotate.TargetPlayer = player;
        rotate.Enemies = enemies;
        rotate.Bullets = factory;
        Wake("Player", "Main Camera", "Enemy(Clone)");
    }

    /// <summary>Level1 with the camera flipping by itself.</summary>
    public static void Level1Auto()
    {
        Level1();
        // This runs after Level1 has already called Wake, so the flag is set on a camera whose
        // objects are active.
        GameObject.Find("Main Camera").GetComponent<CameraRotate>().isAutoRotate = true;
    }
}
