// Stand-in for the Unity engine: UnityEngine.Resources, assets built into the player.
// Loading (placeholders named after the asset) comes with the later issue that runs the game.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            throw new NotImplementedException("Resources.Load(\"" + path + "\")");
        }

        public static void UnloadAsset(Object assetToUnload)
        {
        }

        // Nothing is held in memory apart from the objects themselves: the operation is done at once.
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
