// The typed lines of the start: tap, call, type, slide, frames, show, quit.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// Every command that changes the scene runs one frame with EngineLoop.Frame before it returns,
    /// so the next command or "show" sees the effect.
    /// </summary>
    public static class Commands
    {
        /// <summary>Runs one typed line; what it shows is returned and printed.</summary>
        public static string Run(string line)
        {
            // The line splits into at most two parts, the command word and everything after it, so
            // a path or typed text keeps its spaces: "type Canvas/Name hello world" gives "type"
            // and "Canvas/Name hello world".
            var parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            var rest = parts.Length > 1 ? parts[1].Trim() : "";
            string output;
            switch (parts[0])
            {
                case "tap": output = Tap(rest); break;
                case "call": output = Call(rest); break;
                // With no count one frame runs; the reply is the game time with two decimals in
                // the invariant culture, such as "t=1.50".
                case "frames": EngineLoop.RunFrames(rest.Length > 0 ? int.Parse(rest) : 1); output = "t=" + Time.time.ToString("0.00", CultureInfo.InvariantCulture); break;
                case "show": output = Show(rest); break;
                case "type": output = Type(rest); break;
                case "slide": output = Slide(rest); break;
                case "quit": Application.Quit(); output = "bye"; break;
                // An unknown command throws before anything is printed, and the message lists the
                // known commands.
                default: throw new ArgumentException("unknown command: " + parts[0] + " (tap, call, type, slide, frames, show, quit)");
            }
            // Each command's reply is both printed and returned, so a script can read it.
            Console.WriteLine(output);
            return output;
        }

        /// <summary>
        /// Finds an object by its path from a scene root ("Canvas/Panel/Button"), active or not; among
        /// children of the same name, "Name[1]" is the second.
        /// </summary>
        public static GameObject Find(string path)
        {
            // Slashes at either end are trimmed, so "/Canvas/Panel/" and "Canvas/Panel" find the
            // same object, and the first segment names a scene root.
            var names = path.Trim('/').Split('/');
            // Passing true includes inactive objects, and only parentless transforms whose name
            // matches the first segment start a walk down the path.
            foreach (var t in Object.FindObjectsOfType<Transform>(true))
            {
                if (t.parent != null || t.name != names[0]) continue;
                var found = t;
                foreach (var name in names.Skip(1))
                {
                    // Each segment is looked up under the one before it; if one is missing, the
                    // walk stops and the next root with the same name is tried.
                    found = Child(found, name);
                    if (found == null) break;
                }
                if (found != null) return found.gameObject;
            }
            // Reached only when no root of that name holds the whole path.
            throw new ArgumentException("no object at " + path);
        }

        static Transform Child(Transform parent, string name)
        {
            var index = 0;
            // A trailing "[n]" is split off: "Button[1]" gives bracket 6, index 1 and name
            // "Button". Because bracket must be above 0, a name made only of "[n]" is taken
            // literally.
            var bracket = name.LastIndexOf('[');
            if (name.EndsWith("]") && bracket > 0)
            {
                index = int.Parse(name.Substring(bracket + 1, name.Length - bracket - 2));
                name = name.Substring(0, bracket);
            }
            foreach (Transform child in parent)
                if (child.name == name && index-- == 0) return child;
            return null;
        }

        static string Tap(string path)
        {
            var go = Find(path);
            // A path with no click handler throws, while an inactive or non-interactable one only
            // reports it, so a script can check a disabled control without failing.
            var handler = go.GetComponent<IPointerClickHandler>() ?? throw new ArgumentException("nothing to tap at " + path);
            if (!go.activeInHierarchy) return "not tappable: " + path;
            if (go.GetComponent<Selectable>() is Selectable control && !control.IsInteractable()) return "not interactable: " + path;
            // The handler is called directly with a fresh event on the current EventSystem, so no
            // raycast decides whether the object is covered.
            handler.OnPointerClick(new PointerEventData(EventSystem.current));
            EngineLoop.Frame();
            return "tapped " + path;
        }

        static string Call(string rest)
        {
            // Words split on spaces, so no single argument can contain a space.
            var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // The last dot splits type from method, so full names work: "Play.Foo.Bar" gives type
            // "Play.Foo" and method "Bar".
            var dot = words[0].LastIndexOf('.');
            var typeName = words[0].Substring(0, dot);
            var methodName = words[0].Substring(dot + 1);
            // The first MonoBehaviour in the scene, active or not, whose short or full type name
            // matches is the target.
            var target = Object.FindObjectsOfType<MonoBehaviour>(true).FirstOrDefault(c => c.GetType().Name == typeName || c.GetType().FullName == typeName)
                ?? throw new ArgumentException("no component " + typeName + " in the scene");
            var args = words.Skip(1).ToArray();
            // The first public instance method with the name is chosen if it takes at least as
            // many parameters as were given and every parameter past them is optional.
            var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Length >= args.Length
                    && m.GetParameters().Skip(args.Length).All(p => p.IsOptional))
                ?? throw new ArgumentException("no public " + typeName + "." + methodName + " with " + args.Length + " arguments");
            // Given words are converted to each parameter's type, and the remaining optional
            // parameters get their declared defaults.
            var values = method.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            object result = method.Invoke(target, values);
            EngineLoop.Frame();
            // A void method gives null, so no "->" is shown; any other result is shown through its
            // string form.
            return "called " + words[0] + (result != null ? " -> " + result : "");
        }

        /// <summary>Types text into the input field at the path, as the keyboard would, and ends the edit.</summary>
        static string Type(string rest)
        {
            // The first space ends the path, so the typed text may itself contain spaces; with no
            // text the field is emptied.
            var space = rest.IndexOf(' ');
            var path = space < 0 ? rest : rest.Substring(0, space);
            var field = Find(path).GetComponent<InputField>() ?? throw new ArgumentException("no InputField at " + path);
            field.text = space < 0 ? "" : rest.Substring(space + 1);
            // Setting the text does not end the edit, so onEndEdit is invoked by hand with the new
            // text, as when the keyboard closes.
            field.onEndEdit.Invoke(field.text);
            EngineLoop.Frame();
            return "typed into " + path;
        }

        /// <summary>Moves the slider at the path to the value, as a drag would, then runs a frame.</summary>
        static string Slide(string rest)
        {
            // The last space splits the value off, so the path may contain spaces.
            var space = rest.LastIndexOf(' ');
            var path = rest.Substring(0, space);
            var slider = Find(path).GetComponent<Slider>() ?? throw new ArgumentException("no Slider at " + path);
            slider.value = float.Parse(rest.Substring(space + 1), CultureInfo.InvariantCulture);
            EngineLoop.Frame();
            // The reply reads the slider's value after it was set, so a value the slider clamps or
            // rounds shows as the slider holds it.
            return "slid " + path + " to " + slider.value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        static object Convert(string text, Type type)
        {
            // Enums parse by name, ignoring case.
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(string)) return text;
            // Other types convert in the invariant culture, so "0.5" is a half whatever the
            // machine's locale.
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>The texts, values and active flags under the object at that path.</summary>
        public static string Show(string path)
        {
            var sb = new StringBuilder();
            Describe(Find(path).transform, 0, sb);
            // The trim drops the line break after the last object.
            return sb.ToString().TrimEnd();
        }

        static void Describe(Transform t, int depth, StringBuilder sb)
        {
            var go = t.gameObject;
            // Each depth indents two spaces; activeSelf marks only the objects switched off
            // themselves, not children hidden by a parent.
            sb.Append(new string(' ', depth * 2)).Append(go.name).Append(go.activeSelf ? "" : " (inactive)");
            var text = go.GetComponent<Text>();
            if (text != null) sb.Append(" text=\"").Append(text.text).Append('"');
            var slider = go.GetComponent<Slider>();
            if (slider != null) sb.Append(" value=").Append(slider.value.ToString("0.###", CultureInfo.InvariantCulture));
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) sb.Append(" isOn=").Append(toggle.isOn);
            var input = go.GetComponent<InputField>();
            if (input != null) sb.Append(" input=\"").Append(input.text).Append('"');
            var button = go.GetComponent<Button>();
            // Only Buttons report being non-interactable; other Selectables show nothing.
            if (button != null && !button.interactable) sb.Append(" (not interactable)");
            sb.AppendLine();
            // Children are described in sibling order, inactive ones included.
            foreach (Transform child in t) Describe(child, depth + 1, sb);
        }
    }
}
