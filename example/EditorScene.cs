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
        Walker(player);
        LevelEditor editor = Obj("LevelEditor", null).AddComponent<LevelEditor>();
        editor.prefabBaseObject = block;
        editor.prefabPlayer = player;
        Wake("Player(Clone)", "Main Camera");
    }
}
