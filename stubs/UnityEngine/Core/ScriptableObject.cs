// Stand-in for Unity's UnityEngine.ScriptableObject (headless): a data object outside the scene; Awake/OnEnable on creation.
using System;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
            Engine.ScriptableObjectCreated(so);
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            Type t = Engine.FindType(className);
            return t != null ? CreateInstance(t) : null;
        }

        /// <summary>
        /// Empty here; in the Unity editor this marks the object as changed.
        /// </summary>
        public void SetDirty() { }
    }
}
