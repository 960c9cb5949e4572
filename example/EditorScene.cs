// The Editor scene: LevelEditor with its block and player prefabs, and the camera it drives.
using UnityEngine;

public static partial class Scenes
{
    public static void Editor()
    {
        CameraFollow follow = MainCamera().AddComponent<CameraFollow>();
        follow.isEditor = true;
        GameObject block = Host.Prefab("Block");
        block.AddComponent<Renderer>();
        block.AddComponent<Collider>();
        GameObject player = Host.Prefab("Player");
        player.transform.localScale = new Vector3(32, 32, 32);
        player.AddComponent<CharacterController>();
        player.AddComponent<Player>();
        player.AddComponent<Squish>();
        GameObject sprite = Obj("Sprite", player.transform);
        sprite.AddComponent<SpriteAnimation>().animations = new SpriteAnimation.Clip[0];
        sprite.AddComponent<Renderer>();
        LevelEditor editor = Obj("LevelEditor", null).AddComponent<LevelEditor>();
        editor.prefabBaseObject = block;
        editor.prefabPlayer = player;
        Wake("Player(Clone)", "Main Camera");
    }
}
