// The player's input lines: what a click on a button, typing into a field, a key press or a look at
// the screen does. Run on the frame-loop thread between frames.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

namespace StandInPlayer
{
    public sealed class Commands
    {
        private double m_WaitUntil;

        /// <summary>True while a `wait` is running (later lines are held back).</summary>
        public bool Waiting => Engine.RealSeconds < m_WaitUntil;

        public void Execute(string line)
        {
            string trimmed = line.Trim();
            int space = trimmed.IndexOf(' ');
            string verb = space < 0 ? trimmed : trimmed.Substring(0, space);
            string rest = space < 0 ? "" : trimmed.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "call": Call(rest); break;
                    case "set": Set(rest); break;
                    case "key": Key(rest); break;
                    case "show": Console.Out.Write(Show(rest)); break;
                    case "wait": Wait(rest); break;
                    case "quit": Application.Quit(); break;
                    default: Console.Error.WriteLine("unknown command: " + verb + " (call, set, key, show, wait, quit)"); break;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
            Console.Out.Flush();
        }

        // call <Component>.<method> [arg]; call <Class>.<static method> [arg] for a plain class of the program
        private void Call(string rest)
        {
            SplitTarget(rest, out string typeName, out string member, out string arg);
            Type plain = SceneTable.Resolve(typeName);
            Component target = plain != null && !typeof(Component).IsAssignableFrom(plain) ? null : FindActive(typeName);
            if (target == null && (plain == null || typeof(Component).IsAssignableFrom(plain))) return;
            bool hasArg = arg.Length > 0;
            MethodInfo method = null;
            for (Type t = target != null ? target.GetType() : plain; t != null && method == null; t = t.BaseType)
            {
                method = t.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == member && !m.IsGenericMethodDefinition)
                    .OrderBy(m => Math.Abs(m.GetParameters().Length - (hasArg ? 1 : 0)))
                    .FirstOrDefault();
            }
            if (method == null)
            {
                Console.Error.WriteLine("call: " + typeName + " has no method " + member);
                return;
            }
            ParameterInfo[] ps = method.GetParameters();
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
            {
                values[i] = i == 0 && hasArg ? ConvertArg(arg, ps[i].ParameterType) : ps[i].HasDefaultValue ? ps[i].DefaultValue : Default(ps[i].ParameterType);
            }
            object result = method.Invoke(method.IsStatic ? null : target, values);
            if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
        }

        // set <Component>.<field> <text> (a toggle field takes on/off)
        private void Set(string rest)
        {
            SplitTarget(rest, out string typeName, out string member, out string text);
            Component target = FindActive(typeName);
            if (target == null) return;
            object field = ReadMember(target, member);
            if (field == null)
            {
                Console.Error.WriteLine("set: " + typeName + "." + member + " is empty");
                return;
            }
            if (field is ITypeable typeable)
            {
                typeable.Type(text);
                return;
            }
            if (field is UnityEngine.UI.Toggle toggle)
            {
                // a toggle is clicked to the state named: on/off
                toggle.isOn = text == "on" || text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
                return;
            }
            PropertyInfo textProperty = field.GetType().GetProperty("text", BindingFlags.Instance | BindingFlags.Public);
            if (textProperty == null || !textProperty.CanWrite)
            {
                Console.Error.WriteLine("set: " + typeName + "." + member + " (" + field.GetType().Name + ") has no text to type into");
                return;
            }
            textProperty.SetValue(field, text);
        }

        // key <KeyCode>
        private static void Key(string rest)
        {
            if (!Enum.TryParse(rest, true, out KeyCode key))
            {
                Console.Error.WriteLine("key: unknown KeyCode " + rest);
                return;
            }
            Engine.PressKey(key);
        }

        // wait <seconds>
        private void Wait(string rest)
        {
            if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
            {
                Console.Error.WriteLine("wait: expected seconds");
                return;
            }
            m_WaitUntil = Engine.RealSeconds + seconds;
        }

        /// <summary>The active objects (or one component's object subtree) with what their widgets show.</summary>
        public static string Show(string typeName)
        {
            StringBuilder sb = new StringBuilder();
            if (string.IsNullOrEmpty(typeName))
            {
                sb.Append("[scene ").Append(SceneManager.GetActiveScene().name).Append(']').AppendLine();
                foreach (GameObject root in Engine.RootObjects)
                {
                    if (root.activeInHierarchy) ShowTree(root, 0, sb);
                }
            }
            else
            {
                Component c = FindActive(typeName);
                if (c != null) ShowTree(c.gameObject, 0, sb);
            }
            sb.AppendLine("[end]");
            return sb.ToString();
        }

        // An object is listed when it or something under it shows something; scripts are named.
        private static bool ShowTree(GameObject go, int depth, StringBuilder sb)
        {
            StringBuilder own = new StringBuilder();
            own.Append(' ', depth * 2).Append(go.name);
            bool shows = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is IShowable s)
                {
                    string text = null;
                    try { text = s.Show(); } catch (Exception e) { text = "<" + e.GetType().Name + ">"; }
                    if (!string.IsNullOrEmpty(text))
                    {
                        own.Append(" | ").Append(text);
                        shows = true;
                    }
                }
                else if (c is MonoBehaviour mb && c.GetType().Assembly != typeof(MonoBehaviour).Assembly)
                {
                    own.Append(" <").Append(c.GetType().Name).Append(mb.enabled ? "" : " off").Append('>');
                    shows = true;
                }
            }
            StringBuilder children = new StringBuilder();
            bool childShows = false;
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf) childShows |= ShowTree(child.gameObject, depth + 1, children);
            }
            if (!shows && !childShows) return false;
            sb.Append(own).AppendLine();
            sb.Append(children);
            return true;
        }

        private static Component FindActive(string typeName)
        {
            Type type = SceneTable.Resolve(typeName) ?? FindEngineType(typeName);
            if (type == null)
            {
                Console.Error.WriteLine("no component type " + typeName);
                return null;
            }
            Component c = UnityEngine.Object.FindObjectOfType(type) as Component;
            if (c == null) Console.Error.WriteLine("no active " + typeName);
            return c;
        }

        private static Type FindEngineType(string typeName)
        {
            return typeof(MonoBehaviour).Assembly.GetTypes().FirstOrDefault(t => (t.Name == typeName || t.FullName == typeName) && typeof(Component).IsAssignableFrom(t));
        }

        private static void SplitTarget(string rest, out string typeName, out string member, out string tail)
        {
            int space = rest.IndexOf(' ');
            string target = space < 0 ? rest : rest.Substring(0, space);
            tail = space < 0 ? "" : rest.Substring(space + 1);
            int dot = target.LastIndexOf('.');
            if (dot <= 0) throw new FormatException("expected <Component>.<member>");
            typeName = target.Substring(0, dot);
            member = target.Substring(dot + 1);
        }

        private static object ReadMember(object holder, string name)
        {
            for (Type t = holder.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(holder);
                PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p.GetValue(holder);
            }
            throw new MissingMemberException(holder.GetType().Name, name);
        }

        private static object ConvertArg(string text, Type type)
        {
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(bool)) return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                Component c = FindActive(text);
                if (type == typeof(GameObject)) return c?.gameObject;
                return c != null && !type.IsInstanceOfType(c) ? c.GetComponent(type) : c;
            }
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;
    }
}
