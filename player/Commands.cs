// The player's input lines: what a click on a button, typing into a field, dragging or choosing, a key press, a
// gamepad or a look at the screen does. Run on the frame-loop thread between frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;

namespace StandInPlayer
{
    /// <summary>
    /// Executes one script line at a time. Execute splits off the verb, hands the rest to one
    /// private handler per verb, and catches whatever a handler throws, so a bad line never stops
    /// the frame loop. The only state kept between lines is the wait deadline. Program checks
    /// Waiting before it dequeues each line, so a wait holds back the lines after it while frames
    /// keep running. Most handlers report bad input on stderr and return. Only show writes to
    /// stdout.
    /// </summary>
    public sealed class Commands
    {
        /// <summary>
        /// Deadline on the Engine.RealSeconds clock, 0 until the first wait. Each wait replaces it
        /// rather than adding to it: wait 2 at 10.0 s sets 12.0, and a later wait 1 at 10.5 s sets
        /// 11.5.
        /// </summary>
        private double m_WaitUntil;

        /// <summary>True while a `wait` is running (later lines are held back).</summary>
        public bool Waiting => Engine.RealSeconds < m_WaitUntil;

        /// <summary>
        /// The verb is the text before the first space, and the rest is trimmed, so "click   Play
        /// 2" gives verb "click" and rest "Play 2". Verbs match case-sensitively, so "Click" falls
        /// through to the unknown-command message.
        /// </summary>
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
                    case "click": Click(rest); break;
                    case "key": Key(rest); break;
                    case "pad": Pad(rest); break;
                    case "load": SceneManager.LoadScene(rest); break;
                    case "show": Console.Out.Write(Show(rest)); break;
                    case "wait": Wait(rest); break;
                    case "quit": Application.Quit(); break;
                    default: Console.Error.WriteLine("unknown command: " + verb + " (call, set, click, key, pad, load, show, wait, quit)"); break;
                }
            }
            catch (Exception e)
            {
                // Call runs program methods through MethodInfo.Invoke, which wraps their
                // exceptions in TargetInvocationException. Logging the inner exception shows the
                // program's own error and stack. Any failure, such as a FormatException from
                // SplitTarget or from a number parse, ends only this line.
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
            }
            // Flushing after every line keeps stdout in step with the lines read. A driving
            // process therefore sees each show listing, ending in "[end]", as soon as its line has
            // run.
            Console.Out.Flush();
        }

        // call <Component>.<method> [arg]; call <Class>.<static method> [arg] for a plain class of the program
        private void Call(string rest)
        {
            // The target names a type and a method, as in "MainMenu.Open 2", and the tail is one
            // optional argument.
            SplitTarget(rest, out string typeName, out string member, out string arg);
            Type plain = SceneTable.Resolve(typeName);
            // A resolved type that is not a Component is a plain class, reached without any
            // instance. Every other name goes through FindActive, including engine types that
            // Resolve does not know, and FindActive prints its own error when nothing is found.
            Component target = plain != null && !typeof(Component).IsAssignableFrom(plain) ? null : FindActive(typeName);
            // Stops only when a component was wanted and none was found; a plain class carries on
            // with target null.
            if (target == null && (plain == null || typeof(Component).IsAssignableFrom(plain))) return;
            bool hasArg = arg.Length > 0;
            MethodInfo method = null;
            // Searches from the concrete type up through its bases, one level at a time with
            // DeclaredOnly, so a method declared lower down wins over a base method of the same
            // name. Within a level, the overload whose parameter count is nearest the argument
            // count (1 with an argument, 0 without) is taken. With an argument, Open() is 1 away
            // and Open(int) is 0 away, so Open(int) runs. Generic method definitions are skipped
            // because they cannot be invoked without type arguments.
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
                // Only the first parameter receives the text, converted by ConvertArg. Every other
                // parameter takes its declared default or its type's zero value. Open(string name,
                // bool fast = true) called with "x" gets ("x", true), and called with no argument
                // it gets (null, true).
                values[i] = i == 0 && hasArg ? ConvertArg(arg, ps[i].ParameterType) : ps[i].HasDefaultValue ? ps[i].DefaultValue : Default(ps[i].ParameterType);
            }
            // A static method is invoked with no instance, whether it was reached through a plain
            // class or through a component.
            object result = method.Invoke(method.IsStatic ? null : target, values);
            // An iterator method's body does not run until it is enumerated, so a returned
            // coroutine must be started on the target. A coroutine reached without a MonoBehaviour
            // is not started.
            if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
        }

        // set <Component>.<field> <text> (an input field, or the one on the object the field holds; a toggle field takes
        // on/off, a slider a number, a dropdown an option's text or index, a joystick x y)
        private void Set(string rest)
        {
            SplitTarget(rest, out string typeName, out string member, out string text);
            Component target = FindActive(typeName);
            if (target == null) return;
            // An unknown member name makes ReadMember throw MissingMemberException, which Execute
            // logs.
            object field = ReadMember(target, member);
            if (field == null)
            {
                Console.Error.WriteLine("set: " + typeName + "." + member + " is empty");
                return;
            }
            // A field that types text itself, or an InputField on the object the field holds,
            // takes the whole text as typed input. This is checked before any widget below.
            if ((field as ITypeable ?? Widget<InputField>(field)) is ITypeable typeable)
            {
                typeable.Type(text);
                return;
            }
            // Only a field that holds a Toggle itself matches here, not a toggle on the field's
            // object. Any text other than on, 1 or true (true in any case) turns it off, so "yes"
            // means off.
            if (field is UnityEngine.UI.Toggle toggle)
            {
                // a toggle is clicked to the state named: on/off
                toggle.isOn = text == "on" || text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
                return;
            }
            // The number is parsed with the invariant culture, so "0.5" reads the same under any
            // system locale.
            if (Widget<Slider>(field) is Slider slider)
            {
                Drag(slider, true, () => slider.value = float.Parse(text, CultureInfo.InvariantCulture));
                return;
            }
            // Drag is called without the drag event: the dropdown gets a press, the chosen index,
            // then a release. Option picks by text first, so "Low" among High, Medium, Low gives
            // 2.
            if (Widget<Dropdown>(field) is Dropdown dropdown)
            {
                Drag(dropdown, false, () => dropdown.value = Option(text, dropdown.options.Select(o => o.text)));
                return;
            }
            if (Widget<TMP_Dropdown>(field) is TMP_Dropdown tmpDropdown)
            {
                Drag(tmpDropdown, false, () => tmpDropdown.value = Option(text, tmpDropdown.options.Select(o => o.text)));
                return;
            }
            // Needs two numbers: "0.5 -1" sets DirectionRaw to (0.5, -1). A single number throws
            // IndexOutOfRangeException, which Execute logs.
            if (Widget<Joystick>(field) is Joystick joystick)
            {
                // the on-screen stick is held at x y (0 0 lets it go)
                string[] xy = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                joystick.DirectionRaw = new Vector2(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                return;
            }
            // Last resort: any public writable instance property named text receives the raw text,
            // with no press or change events around it.
            PropertyInfo textProperty = field.GetType().GetProperty("text", BindingFlags.Instance | BindingFlags.Public);
            if (textProperty == null || !textProperty.CanWrite)
            {
                Console.Error.WriteLine("set: " + typeName + "." + member + " (" + field.GetType().Name + ") has no text to type into");
                return;
            }
            textProperty.SetValue(field, text);
        }

        // A widget held in a field, or on the object the field holds.
        private static T Widget<T>(object field) where T : Component => field as T ?? (field as GameObject ?? (field as Component)?.gameObject)?.GetComponent<T>();

        // What the mouse raises on a widget: pressed (and dragged), the value changed, let go. A disabled widget does not move.
        private static void Drag(Selectable widget, bool drag, Action change)
        {
            // An inactive or non-interactable widget gets nothing, and the line ends without any
            // error message.
            if (!widget.IsActive() || !widget.IsInteractable()) return;
            // One event object is shared by press, drag and release, so the handlers see the same
            // pointer data through the whole gesture.
            PointerEventData data = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(widget.gameObject, data, ExecuteEvents.pointerDownHandler);
            if (drag) ExecuteEvents.Execute(widget.gameObject, data, ExecuteEvents.dragHandler);
            // The value changes between press and release, so scripts that react to press and
            // release see the change inside one whole gesture.
            change();
            ExecuteEvents.Execute(widget.gameObject, data, ExecuteEvents.pointerUpHandler);
        }

        // An option by its text, else by its index.
        private static int Option(string text, IEnumerable<string> options)
        {
            // An exact, case-sensitive text match comes first. Otherwise the text must be an
            // index: "2" among High, Medium, Low gives 2, while "medium" throws FormatException.
            // An option whose text is itself a number wins over that number read as an index.
            int i = options.ToList().IndexOf(text);
            return i >= 0 ? i : int.Parse(text, CultureInfo.InvariantCulture);
        }

        // click <object> [n]: a pointer click on the n-th active object of that name or path (as show lists them), reaching
        // the click handler on it or, as in Unity, on the nearest object above it that has one
        private static void Click(string rest)
        {
            // If the last word is a number it is read as the index: "Play 2" clicks the second
            // Play, and "Start Game" clicks the first. A name whose own last word is a number is
            // therefore split into name and index.
            int n, space = rest.LastIndexOf(' ');
            if (space > 0 && int.TryParse(rest.Substring(space + 1), out n)) rest = rest.Substring(0, space); else n = 1;
            // where several share the name, those that take a click themselves count
            List<GameObject> found = ActiveObjects(Engine.RootObjects.Where(g => g.activeInHierarchy), "").Where(p => p.Key == rest || p.Key.EndsWith("/" + rest)).Select(p => p.Value).ToList();
            List<GameObject> clickable = found.Where(g => g.GetComponents<Component>().Any(c => c is IPointerClickHandler)).ToList();
            // n counts within the clickable list when it has any entries, else within all matches.
            // An n of 0 or less skips nothing and takes the first.
            GameObject target = (clickable.Count > 0 ? clickable : found).Skip(n - 1).FirstOrDefault();
            if (target == null)
            {
                Console.Error.WriteLine("click: no active " + rest + (n > 1 ? " " + n : ""));
                return;
            }
            // ExecuteEvents.Execute returns true when the object had a click handler, which ends
            // the walk toward the root. Only the nearest handler runs, each time with a fresh
            // event.
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                if (ExecuteEvents.Execute(t.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler)) return;
            }
            Console.Error.WriteLine("click: " + rest + " takes no click");
        }

        // The active objects by path (root/child/...), in the order show lists them.
        private static IEnumerable<KeyValuePair<string, GameObject>> ActiveObjects(IEnumerable<GameObject> objects, string parent)
        {
            // Depth-first, each object before its children, in child order. An inactive object is
            // left out together with everything below it, because the recursion never enters it.
            // Paths join names with "/": child OK under Canvas/Panel yields "Canvas/Panel/OK".
            foreach (GameObject go in objects.Where(g => g.activeSelf))
            {
                yield return new KeyValuePair<string, GameObject>(parent + go.name, go);
                foreach (KeyValuePair<string, GameObject> below in ActiveObjects(go.transform.Cast<Transform>().Select(t => t.gameObject), parent + go.name + "/")) yield return below;
            }
        }

        // pad <control> <value> [y]: the stand-in gamepad (connected on first use) has a stick set to value y, or a
        // button or trigger pressed (1) or let go (0)
        private static void Pad(string rest)
        {
            string[] words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // The control is a public Gamepad property found by exact name, such as leftStick or
            // buttonSouth. The gamepad is connected only when the line has at least two words. A
            // short line, an unknown name or a property that returns null all lead to the usage
            // message.
            object control = words.Length < 2 ? null : typeof(Gamepad).GetProperty(words[0])?.GetValue(Gamepad.current ?? Gamepads.Connect());
            if (control == null)
            {
                Console.Error.WriteLine("pad: expected <control> <value> [y]; controls: " + string.Join(", ", typeof(Gamepad).GetProperties().Where(p => !p.GetMethod.IsStatic).Select(p => p.Name)));
                return;
            }
            float value = float.Parse(words[1], CultureInfo.InvariantCulture);
            // "pad leftStick 0.5 -1" sets the stick to (0.5, -1), and without a y the y value is
            // 0. For buttons and triggers, any nonzero value presses and 0 releases.
            if (control is StickControl stick) Gamepads.SetStick(stick, new Vector2(value, words.Length > 2 ? float.Parse(words[2], CultureInfo.InvariantCulture) : 0f));
            else if (value != 0) Gamepads.Press((ButtonControl)control);
            else Gamepads.Release((ButtonControl)control);
        }

        // key <KeyCode>
        private static void Key(string rest)
        {
            // Matching ignores case, so "space" and "Space" both give KeyCode.Space. Enum.TryParse
            // also accepts a digit string as a numeric value.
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
            // A zero or negative duration leaves Waiting false, so nothing is held back. The time
            // counts on Engine.RealSeconds, not in frames.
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
            // With no name, the whole scene is listed under a header holding the active scene's
            // name, and inactive roots are skipped. With a name, only the subtree of the object
            // FindActive returns is listed.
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
            // "[end]" closes every listing, even an empty one from an unknown type or a subtree
            // that shows nothing, so a reader of stdout knows where the output stops.
            sb.AppendLine("[end]");
            return sb.ToString();
        }

        // An object is listed when it or something under it shows something; scripts are named.
        private static bool ShowTree(GameObject go, int depth, StringBuilder sb)
        {
            // The object's own line and its children are built in separate buffers. Both are
            // appended only when this object or a descendant shows something, so silent branches
            // vanish while parents of showing objects stay as headings. Each depth level indents
            // two spaces, so a button at depth 2 prints as "    Play | clickable".
            StringBuilder own = new StringBuilder();
            own.Append(' ', depth * 2).Append(go.name);
            bool shows = false;
            // The checks are else-ifs, so a script that is IShowable contributes its text and is
            // not also named. An EventTrigger counts only when one of its entries listens for
            // PointerClick.
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is IShowable s)
                {
                    string text = null;
                    // A Show call that throws prints as "<ExceptionName>", so one failing widget
                    // does not stop the listing. Null or empty text adds nothing.
                    try { text = s.Show(); } catch (Exception e) { text = "<" + e.GetType().Name + ">"; }
                    if (!string.IsNullOrEmpty(text))
                    {
                        own.Append(" | ").Append(text);
                        shows = true;
                    }
                }
                else if (c is EventTrigger trigger && trigger.triggers.Any(e => e.eventID == EventTriggerType.PointerClick))
                {
                    own.Append(" | clickable");
                    shows = true;
                }
                else if (c is MonoBehaviour mb && c.GetType().Assembly != typeof(MonoBehaviour).Assembly)
                {
                    // Scripts from outside the engine's own assembly are named, with " off" when
                    // disabled, as in "<MainMenu off>". Naming a script counts as showing, so such
                    // a script keeps its object in the listing.
                    own.Append(" <").Append(c.GetType().Name).Append(mb.enabled ? "" : " off").Append('>');
                    shows = true;
                }
            }
            StringBuilder children = new StringBuilder();
            bool childShows = false;
            foreach (Transform child in go.transform)
            {
                // Only activeSelf children are entered. The |= still visits every child, so all
                // showing siblings are printed.
                if (child.gameObject.activeSelf) childShows |= ShowTree(child.gameObject, depth + 1, children);
            }
            if (!shows && !childShows) return false;
            sb.Append(own).AppendLine();
            sb.Append(children);
            return true;
        }

        private static Component FindActive(string typeName)
        {
            // A program type is tried before an engine component type, so a program class with the
            // same simple name as an engine type wins. Both failures are printed here, and callers
            // only check for null.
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
            // Only the assembly holding MonoBehaviour is searched, by simple or full name, and
            // only Component types qualify, so "Camera" and "UnityEngine.Camera" both work.
            return typeof(MonoBehaviour).Assembly.GetTypes().FirstOrDefault(t => (t.Name == typeName || t.FullName == typeName) && typeof(Component).IsAssignableFrom(t));
        }

        private static void SplitTarget(string rest, out string typeName, out string member, out string tail)
        {
            // Splits at the first space, then at the last dot of the target: "JsonUI.Menu.Open 2"
            // gives type "JsonUI.Menu", member "Open" and tail "2". A target with no dot, or only
            // a leading dot, throws FormatException. The tail keeps its inner spaces, which the
            // joystick's "x y" needs.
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
            // Walks from the concrete type to its bases. At each level, a field of any access,
            // instance or static, is tried before a property of that name, and indexers are
            // skipped. A member that exists but holds null returns null, which Set reports as
            // empty.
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
            // For a Unity object parameter, the text is a component type name, not a value.
            // FindActive finds that component, a GameObject parameter gets its object, and a
            // component of another type is looked up on that same object. So a Slider parameter
            // given "ZoomControl" gets the Slider on ZoomControl's object.
            if (typeof(UnityEngine.Object).IsAssignableFrom(type))
            {
                Component c = FindActive(text);
                if (type == typeof(GameObject)) return c?.gameObject;
                return c != null && !type.IsInstanceOfType(c) ? c.GetComponent(type) : c;
            }
            // Everything else goes through Convert.ChangeType with the invariant culture, so "2.5"
            // becomes 2.5f for a float parameter. A bool, handled above, is true only for 1 or
            // true.
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Value types get their zero value (0, false, Vector2.zero) and reference types get null.
        /// </summary>
        private static object Default(Type t) => t.IsValueType ? Activator.CreateInstance(t) : null;
    }
}
