// Plain stand-in for the Unity editor's asset calls (UnityEditor). The project's assets are kept
// in memory by their path under Assets/, where Resources.Load finds them.
using System.IO;
using UnityEngine;

namespace UnityEditor
{
    public static class AssetDatabase
    {
        public static void CreateAsset(Object asset, string path)
        {
            asset.name = Path.GetFileNameWithoutExtension(path);
            Engine.assets[path] = asset;
        }

        /// <summary>The stand-in's assets are written as they are made: nothing is left to save.</summary>
        public static void SaveAssets() { }
    }

    public static class EditorUtility
    {
        /// <summary>Nothing to mark: the stand-in saves nothing later.</summary>
        public static void SetDirty(Object target) { }
    }

    public static class PrefabUtility
    {
        /// <summary>Keeps a copy of the object, outside the scene, as the prefab at that path.</summary>
        public static GameObject SaveAsPrefabAsset(GameObject instanceRoot, string assetPath)
        {
            GameObject prefab = GameObject.Copy(instanceRoot, false, Path.GetFileNameWithoutExtension(assetPath));
            Engine.assets[assetPath] = prefab;
            return prefab;
        }
    }
}
