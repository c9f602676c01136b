// Stand-in for Unity's Instantiate (headless): copies an object tree and its components' serialized fields, remapping references inside the tree.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.StandIn;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!original) throw new MissingReferenceException("The object you want to instantiate has been destroyed.");

            GameObject sourceGo = original as GameObject ?? (original as Component)?.gameObject;
            if (sourceGo == null)
            {
                // A non-GameObject original, such as a ScriptableObject, has every instance field
                // copied, private and non-serialized ones included, and reference fields still
                // point at the original's objects. Unity instead builds the copy from the object's
                // serialized data only.
                Object copy = (Object)RuntimeHelpers.GetUninitializedObject(original.GetType());
                Dictionary<object, object> none = new Dictionary<object, object>();
                CopyAllFields(original, copy, original.GetType(), typeof(object), none, 0, true);
                copy.m_InstanceID = new Object().GetInstanceID();
                copy.m_Destroyed = false;
                copy.m_DestroyPending = false;
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject so) Engine.ScriptableObjectCreated(so);
                return copy;
            }

            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject root = CloneTree(sourceGo, map);
            root.name = sourceGo.name + "(Clone)";
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
            {
                if (pair.Key is Component src && !(src is Transform)) CopyComponent(src, (Component)pair.Value, map);
            }

            Transform rt = root.transform;
            Transform st = sourceGo.transform;
            if (parent != null) rt.SetParent(parent, false);
            if (position.HasValue)
            {
                rt.position = position.Value;
                rt.rotation = rotation ?? Quaternion.identity;
            }
            else if (parent != null && worldSpace)
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
            }

            root.m_ActiveSelf = sourceGo.m_ActiveSelf;
            if (root.activeInHierarchy) Engine.OnActiveChanged(root, true);

            if (original is GameObject) return root;
            return (Object)map[original];
        }

        // Builds the copy inactive so that no script runs before every field is in place.
        private static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject go = new GameObject(src.name);
            go.m_ActiveSelf = false;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            Transform t = go.transform;
            if (src.transform is RectTransform srcRect)
            {
                go.AddComponent<RectTransform>().CopyRectFrom(srcRect);
                t = go.transform;
            }
            t.m_LocalPosition = src.transform.m_LocalPosition;
            t.m_LocalRotation = src.transform.m_LocalRotation;
            t.m_LocalScale = src.transform.m_LocalScale;
            map[src.transform] = t;

            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component copy = Engine.CreateComponent(go, c.GetType());
                go.m_Components.Add(copy);
                if (copy is Behaviour b) Engine.RegisterBehaviour(b);
                map[c] = copy;
            }
            foreach (Transform child in src.transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_Destroyed) continue;
                GameObject cc = CloneTree(child.m_GameObject, map);
                cc.m_ActiveSelf = child.m_GameObject.m_ActiveSelf;
                cc.transform.m_Parent = go.transform;
                go.transform.m_Children.Add(cc.transform);
            }
            return go;
        }

        private static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb && dst is Behaviour db) db.m_Enabled = sb.m_Enabled;
            Type stop = src is MonoBehaviour ? typeof(MonoBehaviour) : src is Behaviour ? typeof(Behaviour) : typeof(Component);
            CopyAllFields(src, dst, src.GetType(), stop, map, 0, false);
        }

        private static void CopyAllFields(object src, object dst, Type type, Type stop, Dictionary<object, object> map, int depth, bool everything)
        {
            for (Type t = type; t != null && t != stop && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == s_EngineAssembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!everything && !IsCopied(f, engineType)) continue;
                    object value = f.GetValue(src);
                    if (everything)
                    {
                        f.SetValue(dst, value);
                        continue;
                    }
                    if (TryCopyValue(value, f.FieldType, map, depth, out object copy)) f.SetValue(dst, copy);
                }
            }
        }

        /// <summary>A [Serializable] class or struct of the program or the stand-ins (not of the .NET libraries).</summary>
        internal static bool IsUserSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t.IsInterface || t.IsAbstract || t.IsGenericTypeDefinition || t.IsArray) return false;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return false;
            string asm = t.Assembly.GetName().Name;
            return t.Assembly != typeof(object).Assembly && !asm.StartsWith("System", StringComparison.Ordinal) && !asm.StartsWith("Microsoft", StringComparison.Ordinal);
        }

        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
        }

        // Engine stand-in types copy all of their state; the project's types only what Unity serializes.
        private static bool IsCopied(FieldInfo f, bool engineType)
        {
            if (f.IsStatic || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (engineType) return !f.IsInitOnly || f.FieldType.IsValueType;
            return IsSerialized(f);
        }

        private static bool TryCopyValue(object value, Type declared, Dictionary<object, object> map, int depth, out object copy)
        {
            copy = value;
            if (value == null) return true;
            if (value is Object o)
            {
                copy = map.TryGetValue(o, out object mapped) ? mapped : o;
                return true;
            }
            Type vt = value.GetType();
            if (vt.IsPrimitive || vt.IsEnum || value is string || value is decimal) return true;
            if (value is Delegate) return false;
            if (depth > 8) return false;
            // Structs are kept whole here, so Object references inside a serializable user struct
            // still point into the source tree. Unity remaps those references to the copy, as it
            // does for other serialized fields.
            if (vt.IsValueType)
            {
                return true;
            }
            if (value is Array array)
            {
                Type et = vt.GetElementType();
                if (array.Rank != 1) return false;
                Array a = Array.CreateInstance(et, array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    if (TryCopyValue(array.GetValue(i), et, map, depth + 1, out object e)) a.SetValue(e, i);
                }
                copy = a;
                return true;
            }
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type et = vt.GetGenericArguments()[0];
                if (typeof(Delegate).IsAssignableFrom(et)) return false;
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)value)
                {
                    list.Add(TryCopyValue(item, et, map, depth + 1, out object e) ? e : null);
                }
                copy = list;
                return true;
            }
            if (IsUserSerializable(vt))
            {
                object c = NewInstance(vt);
                if (c == null) return false;
                CopyAllFields(value, c, vt, typeof(object), map, depth + 1, false);
                copy = c;
                return true;
            }
            return false;
        }

        internal static object NewInstance(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(t);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(Engine.Unwrap(e));
                return null;
            }
        }
    }
}
