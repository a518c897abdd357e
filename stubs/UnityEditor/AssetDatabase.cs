// Stand-in for the Unity editor's asset database: assets live in memory at the paths they are
// created at.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public class SceneAsset : Object
    {
    }

    public static class AssetDatabase
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
        private static readonly Dictionary<string, string> guids = new Dictionary<string, string>();

        /// <summary>Registers the object at the path, replacing what stood there; it takes the file's name.</summary>
        public static void CreateAsset(Object asset, string path)
        {
            if (!assets.ContainsKey(path))
            {
                guids[Guid.NewGuid().ToString("N")] = path;
            }
            assets[path] = asset;
            asset.name = Path.GetFileNameWithoutExtension(path);
        }

        public static string GetAssetPath(Object asset)
        {
            return assets.Where(x => x.Value == asset).Select(x => x.Key).FirstOrDefault() ?? string.Empty;
        }

        /// <summary>The guids of the assets of the type in "t:Type", or of a type derived from it, in the folders and below, by path.</summary>
        public static string[] FindAssets(string filter, string[] searchInFolders)
        {
            string typeName = filter.Substring("t:".Length);
            return guids.Where(x => searchInFolders.Any(folder => x.Value.StartsWith(folder + "/")) && IsOfType(assets[x.Value].GetType(), typeName))
                .OrderBy(x => x.Value, StringComparer.Ordinal).Select(x => x.Key).ToArray();
        }

        private static bool IsOfType(Type type, string typeName)
        {
            return type != null && (type.Name == typeName || IsOfType(type.BaseType, typeName));
        }

        public static string GUIDToAssetPath(string guid)
        {
            return guids[guid];
        }

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object
        {
            Object asset;
            assets.TryGetValue(assetPath, out asset);
            return asset as T;
        }
    }
}
