// Stand-in for Unity's UnityEngine.Resources (headless): Load hands out blank assets of the asked type (or what the table registered for the path).
using System;
using System.Collections.Generic;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> s_Loaded = new Dictionary<string, Object>();

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            string key = path + "|" + systemTypeInstance.FullName;
            if (s_Loaded.TryGetValue(key, out Object cached) && cached) return cached;
            // A path with nothing registered still yields a new blank asset, while Unity's
            // Resources.Load returns null when no asset exists at the path.
            Object asset = ResourceTable.Make(path, systemTypeInstance);
            s_Loaded[key] = asset;
            return asset;
        }

        /// <summary>
        /// Always empty here, while Unity returns every asset found in the folder.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object => new T[0];
        public static Object[] LoadAll(string path) => new Object[0];

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest r = new ResourceRequest { asset = Load(path, type) };
            int frame = Time.frameCount + 1;
            Engine.AddFrameTask(() =>
            {
                if (Time.frameCount < frame) return false;
                r.Complete();
                return true;
            });
            return r;
        }

        /// <summary>
        /// Does nothing here, while Unity unloads the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Complete();
            return op;
        }

        internal static void ResetState() => s_Loaded.Clear();
    }
}

namespace UnityEngine.StandIn
{
    /// <summary>What Resources.Load returns for a path: a registered factory, else a blank asset of the asked type
    /// (a GameObject outside the scene when the asked type is Object or GameObject).</summary>
    public static class ResourceTable
    {
        private static readonly Dictionary<string, Func<Object>> s_Factories = new Dictionary<string, Func<Object>>();

        public static void Register(string path, Func<Object> factory) => s_Factories[path] = factory;

        public static void Clear() => s_Factories.Clear();

        internal static Object Make(string path, Type type)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (s_Factories.TryGetValue(path, out Func<Object> f))
            {
                Object made = f();
                if (made != null && !type.IsInstanceOfType(made) && made is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
                return made;
            }
            if (type == typeof(Object) || type == typeof(GameObject)) return new GameObject(name, true);
            return Scenes.BlankObject(type, name, null, true);
        }
    }
}
