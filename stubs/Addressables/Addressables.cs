// Stand-in for Unity Addressables (headless, nothing downloaded): a load finishes on a later frame with a blank asset of the asked type; a catalog load always succeeds.
using System;
using System.IO;
using System.Reflection;
using UnityEngine.AddressableAssets.ResourceLocators;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace UnityEngine.AddressableAssets
{
    public static class Addressables
    {
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            // Any non-empty key succeeds in this stub, giving a new blank asset on a later frame;
            // in Addressables, a key that no loaded catalog knows makes the operation fail.
            return new AsyncOperationHandle<TObject>(new AsyncOperation<TObject>(() => (TObject)BlankAsset(typeof(TObject), key)));
        }

        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, bool autoReleaseHandle = true, string providerSuffix = null)
        {
            // The catalog is never read, so any path succeeds here, unlike Addressables, where a
            // catalog that cannot be loaded fails the operation.
            return new AsyncOperationHandle<IResourceLocator>(new AsyncOperation<IResourceLocator>(() => new ResourceLocator(catalogPath)));
        }

        // A prefab is an asset game object (outside the scene) holding the asked component; other engine objects are new instances.
        private static object BlankAsset(Type type, object key)
        {
            string text = key?.ToString();
            if (string.IsNullOrEmpty(text))
                throw new ArgumentException("Addressables: invalid key '" + text + "' for " + type.Name);
            string name = Path.GetFileNameWithoutExtension(text);

            if (type == typeof(GameObject))
                return new GameObject(name, true);
            if (typeof(Component).IsAssignableFrom(type))
            {
                GameObject go = new GameObject(name, true);
                return type == typeof(Transform) ? go.transform : go.AddComponent(type);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject so = ScriptableObject.CreateInstance(type);
                so.name = name;
                return so;
            }
            object made = Create(type);
            if (made is Object unityObject) unityObject.name = name;
            return made;
        }

        // The parameterless constructor, or else the shortest one with blank arguments (sizes 1).
        private static object Create(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            if (type.IsAbstract || type.IsInterface) return null;
            ConstructorInfo best = null;
            foreach (ConstructorInfo c in type.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                if (best == null || c.GetParameters().Length < best.GetParameters().Length) best = c;
            if (best == null) return null;
            ParameterInfo[] ps = best.GetParameters();
            object[] args = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                Type p = ps[i].ParameterType;
                args[i] = p == typeof(int) ? 1 : p == typeof(string) ? "" : p.IsValueType ? Activator.CreateInstance(p) : null;
            }
            return best.Invoke(args);
        }
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        string LocatorId { get; }
    }

    internal sealed class ResourceLocator : IResourceLocator
    {
        public ResourceLocator(string id) { LocatorId = id; }

        public string LocatorId { get; }
    }
}
