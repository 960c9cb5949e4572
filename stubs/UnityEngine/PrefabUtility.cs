// Stand-in for the Unity editor's prefab saving: the editor's asset database is kept in memory, where
// Resources.LoadAssetAtPath finds it. Not Unity's code; written from what the scripts call.
using UnityEngine;

namespace UnityEditor
{
    public static class PrefabUtility
    {
        /// <summary>Saves a copy of the object tree, held outside the scene, as the asset at the path.</summary>
        public static Object CreatePrefab(string path, GameObject go)
        {
            GameObject prefab = Engine.Clone(go, true);
            prefab.name = go.name;
            Resources.editorAssets[path] = prefab;
            return prefab;
        }
    }
}
