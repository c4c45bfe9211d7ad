/*
 * Drives the game from a console: it registers everything, loads a first scene, then reads
 * commands from standard input and prints what changed after each one. Main owns the loop, and Run
 * dispatches a command and returns a reply string or null. Call and Convert invoke any component
 * method by reflection, turning text into arguments. Snapshot records the scene, popups, steps,
 * block count, audio log length, active object paths and texts. Print compares a snapshot taken
 * before a command with one taken after it, and adds the errors collected by the log hooks set in
 * Main.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using ADFix;
using JALTARIO;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Does the Unity player's part: loads the first scene (Story, or the one named as argument),
    /// runs the frames and takes the player's input as typed commands, one a line, printing what
    /// each changed.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Printed as the reply to an unknown command, and to a command with missing or unparsable
        /// words.
        /// </summary>
        const string Help = "commands: wait <seconds> | click <path> | drag <path> <target path> [frames] | call <path> <Component.Method> [args] | popup <prefab> | show <path> | state | resume | quit";

        public static int Main(string[] args)
        {
            // Scenes and prefabs are registered before anything below loads one.
            Registry.RegisterAll();
            // The hooks below add to this list and Snapshot.Print empties it after each command,
            // so an error is reported once, under the command that caused it.
            var errors = new List<string>();
            // The game's error log and the exceptions its scripts throw.
            EngineHost.Log = line => { if (line != null && (line.StartsWith("Error") || line.StartsWith("Exception"))) errors.Add("log: " + line); };
            // A request for a scene with no builder is recorded as an error instead of failing the
            // command.
            EngineHost.MissingScene = name => errors.Add($"scene {name} is not registered yet: it stays unloaded");
            // With no argument, the run starts from the scene named Story.
            string first = args.Length > 0 ? args[0] : "Story";
            // If the first scene cannot be loaded, the program prints the known scenes and exits
            // with code 1.
            if (!EngineHost.LoadScene(first))
            {
                Console.WriteLine($"no scene {first}; scenes: {string.Join(", ", EngineHost.Scenes)}");
                return 1;
            }
            // A bootstrap would have made it in the first scene of the build.
            if (EngineHost.Find("[GlobalManager]") == null) _ = GlobalManager.Instance;
            Console.WriteLine($"scene {first} loaded. {Help}");
            // The first frame runs between two snapshots, so whatever the scene does on start is
            // printed before any command.
            Snapshot before = Snapshot.Take();
            EngineHost.Frame();
            Snapshot.Print(before, errors);
            string line;
            // Reading stops at end of input as well as at quit, so commands can be piped in from a
            // file.
            while ((line = Console.ReadLine()) != null)
            {
                // Splitting drops empty entries, so extra spaces between words do no harm; a line
                // starting with # is skipped as a comment.
                string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#")) continue;
                if (words[0] == "quit") break;
                before = Snapshot.Take();
                string said = Run(words);
                // A null reply prints nothing, but the diff below is printed either way.
                if (said != null) Console.WriteLine("  " + said);
                Snapshot.Print(before, errors);
            }
            EngineHost.Quit();
            return 0;
        }

        /// <summary>
        /// Returns the text to print for one command, or null when the diff says enough. A missing
        /// word raises IndexOutOfRangeException and a bad number raises FormatException; both are
        /// answered with Help.
        /// </summary>
        static string Run(string[] w)
        {
            try
            {
                switch (w[0])
                {
                    case "wait":
                        // The number is parsed with the invariant culture, so 0.5 reads the same
                        // whatever the machine's locale.
                        EngineHost.Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
                        return null;
                    case "click":
                        GameObject target = Find(w[1]);
                        // The point and the raycast are taken before the click. The reply
                        // therefore names the UI that lay at the target's screen point at that
                        // moment, which can be another object covering it.
                        Vector2 at = EngineHost.ScreenPoint(target);
                        GameObject hit = EngineHost.Raycast(at);
                        EngineHost.Click(target);
                        return $"tap at ({at.x:0},{at.y:0}){(hit != null ? " on UI " + EngineHost.PathOf(hit) : "")}";
                    case "drag":
                        // A slow drag (more frames) keeps a tool longer over what it rubs.
                        EngineHost.Drag(Find(w[1]), Find(w[2]), w.Length > 3 ? int.Parse(w[3]) : 12);
                        return null;
                    case "call":
                        // Every word after the method name is passed on as a text argument.
                        return Call(Find(w[1]), w[2], w.Skip(3).ToArray());
                    case "popup":
                        // A null from Show means no prefab has that name. On success nothing is
                        // replied, because the diff lists the popup that opened.
                        return BasePopUp.Show<BasePopUp>(w[1]) == null ? $"no popup prefab {w[1]}" : null;
                    case "show":
                        GameObject go = Find(w[1]);
                        var children = new List<string>();
                        // Only direct children are listed, by name.
                        for (int i = 0; i < go.transform.childCount; i++) children.Add(go.transform.GetChild(i).name);
                        return EngineHost.Describe(go) + (children.Count > 0 ? "\n  children: " + string.Join(", ", children) : "");
                    case "state":
                        return State();
                    case "resume":
                        // What the phone sends when the app comes back to the front.
                        GameObject manager = Find("[GlobalManager]");
                        // Find raises a CommandError if there is no [GlobalManager].
                        EngineHost.Send(manager, "OnApplicationWillEnterForeground");
                        return null;
                    default:
                        return Help;
                }
            }
            catch (CommandError e)
            {
                return e.Message;
            }
            catch (TargetInvocationException e)
            {
                // Invoke in Call wraps whatever the called method throws, so the inner exception
                // is the one reported.
                return "it threw " + e.InnerException;
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
            {
                return Help;
            }
        }

        /// <summary>
        /// Thrown for a command that names something that is not there; Run prints its message as
        /// the reply.
        /// </summary>
        class CommandError : Exception
        {
            public CommandError(string message) : base(message) { }
        }

        /// <summary>
        /// A miss in EngineHost.Find becomes a CommandError instead of a null.
        /// </summary>
        static GameObject Find(string path) => EngineHost.Find(path) ?? throw new CommandError("no object " + path);

        /// <summary>A method of a component by name, private ones too; the arguments are converted to its parameters.</summary>
        static string Call(GameObject go, string what, string[] args)
        {
            // The first dot-separated part is the component's short type name, without namespace,
            // and the last part is the method name; any parts between them are ignored.
            string[] parts = what.Split('.');
            // If the object has several components with that type name, the first one is used.
            Component c = EngineHost.Components(go).FirstOrDefault(x => x.GetType().Name == parts[0])
                ?? throw new CommandError($"no component {parts[0]} on {EngineHost.PathOf(go)}");
            MethodInfo m = null;
            // The search starts at the component's own type and climbs through its base types.
            // DeclaredOnly asks each type only for its own methods, private ones included, and the
            // loop stops at the first type with a match.
            for (Type t = c.GetType(); t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == parts[parts.Length - 1] && args.Length <= x.GetParameters().Length
                        && x.GetParameters().Skip(args.Length).All(p => p.HasDefaultValue));
            // Reached when no type in the chain has a method of that name whose parameters beyond
            // the given arguments all have defaults. A method that needs more arguments than were
            // given never matches.
            if (m == null) throw new CommandError($"no method {parts[parts.Length - 1]} with {args.Length} arguments on {parts[0]}");
            ParameterInfo[] ps = m.GetParameters();
            // Given arguments are converted to each parameter's type, and the remaining parameters
            // take their defaults. For Show(int n, bool fade = true) with the argument 2, values
            // becomes [2, true].
            object[] values = ps.Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            // Any exception thrown by the method arrives wrapped in TargetInvocationException,
            // which Run handles.
            object result = m.Invoke(c, values);
            // An iterator body does not run until it is stepped, so an IEnumerator result on a
            // MonoBehaviour is started as a coroutine on that component and plays out over the
            // following frames.
            if (result is System.Collections.IEnumerator routine && c is MonoBehaviour mb)
            {
                mb.StartCoroutine(routine);
                return null;
            }
            // A void method gives no reply; any other method prints its result, with null shown as
            // the word null.
            return m.ReturnType == typeof(void) ? null : "returned " + (result ?? "null");
        }

        /// <summary>
        /// Turns one text argument into a parameter's type. Any type not handled by name is treated
        /// as an object path, answered with the GameObject itself or its first component assignable
        /// to that type.
        /// </summary>
        static object Convert(string s, Type type)
        {
            if (type == typeof(string)) return s;
            if (type == typeof(int)) return int.Parse(s, CultureInfo.InvariantCulture);
            if (type == typeof(float)) return float.Parse(s, CultureInfo.InvariantCulture);
            // bool.Parse accepts true and false in any letter case.
            if (type == typeof(bool)) return bool.Parse(s);
            if (type.IsEnum) return Enum.Parse(type, s);
            if (type == typeof(Vector2) || type == typeof(Vector3))
            {
                // Components are separated by commas with no spaces, since the command line was
                // split on spaces. "1.5,2" gives Vector2(1.5, 2); for a Vector3 the same text
                // gives (1.5, 2, 0).
                float[] f = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
                return type == typeof(Vector2) ? (object)new Vector2(f[0], f[1]) : new Vector3(f[0], f[1], f.Length > 2 ? f[2] : 0);
            }
            // Find raises a CommandError if the path names no object.
            GameObject go = Find(s);
            if (type == typeof(GameObject)) return go;
            return EngineHost.Components(go).FirstOrDefault(type.IsInstanceOfType) ?? throw new CommandError($"no {type.Name} on {s}");
        }

        /// <summary>
        /// Builds the multi-line reply of the state command; Snapshot.Print also reuses its second
        /// line to show the steps.
        /// </summary>
        static string State()
        {
            var s = new List<string> { "scene " + EngineHost.ActiveScene };
            GamePageManager page = GamePageManager.gamePageInstance;
            if (page != null)
                s.Add($"steps {Flag(page.STEP_1)}{Flag(page.STEP_2)}{Flag(page.STEP_3)}{Flag(page.STEP_4)}{Flag(page.STEP_5)} (STEP_1..5)");
            s.Add("popups: " + string.Join(", ", Snapshot.Popups()));
            s.Add("block count " + BlockLayer.Count);
            UnlockManager progress = UnlockManager.instance;
            // Sound counts as on whenever AudioListener.volume is above 0.
            s.Add($"saved: days open {progress.GetUnlockMapLevel()}, current day {UnlockManager.currentLv}, levels finished {progress.GetLvCompleteCount()}, rate used {progress.GetRateused()}, sound {(AudioListener.volume > 0 ? "on" : "off")}");
            PluginManager ads = PluginManager.Instance;
            s.Add($"ads: banner {(ads.adsPlugin.IsBannerShowing ? "showing" : "hidden")}, full-screen ad {(ads.CheckScreenAdIsShowed() ? "showing" : "none")}, full game bought {ads.IsAdRemovedByIAP}");
            // Lines are joined by a newline and two spaces, matching the indent Main puts before
            // the reply.
            return string.Join("\n  ", s);
        }

        static string Flag(bool b) => b ? "x" : "-";

        /// <summary>What a command changed: the scene, popups, steps, the block, sounds, texts, objects shown and hidden.</summary>
        class Snapshot
        {
            string m_Scene;
            string[] m_Popups;
            string m_Steps;
            /// <summary>
            /// m_Sounds is the length of EngineHost.AudioLog at the time, so Print can list only
            /// the entries added after it.
            /// </summary>
            int m_Block, m_Sounds;
            Dictionary<string, string> m_Texts = new Dictionary<string, string>();
            /// <summary>
            /// m_Texts keys and m_Active entries are paths from EngineHost.PathOf, so objects are
            /// compared by where they sit, not by identity.
            /// </summary>
            HashSet<string> m_Active = new HashSet<string>();

            /// <summary>
            /// Popups are listed by GameObject name. Print compares them with Except, which works
            /// on sets, so two open popups with the same name count as one.
            /// </summary>
            public static IEnumerable<string> Popups() =>
                AllObjects().Where(g => g.activeInHierarchy && g.GetComponent<BasePopUp>() != null).Select(g => g.name);

            static IEnumerable<GameObject> AllObjects()
            {
                // Visits every root in EngineHost.Roots, walking each tree depth first.
                foreach (GameObject root in EngineHost.Roots)
                    foreach (GameObject g in Tree(root.transform))
                        yield return g;
            }

            static IEnumerable<GameObject> Tree(Transform t)
            {
                // The parent comes before its children. Inactive objects are still visited, and
                // the caller filters them.
                yield return t.gameObject;
                for (int i = 0; i < t.childCount; i++)
                    foreach (GameObject g in Tree(t.GetChild(i)))
                        yield return g;
            }

            public static Snapshot Take()
            {
                GamePageManager page = GamePageManager.gamePageInstance;
                // m_Steps joins the five flags as bool text, for example TrueFalseFalseFalseFalse.
                // An empty string means there was no page, and Print treats that as not
                // comparable.
                var s = new Snapshot
                {
                    m_Scene = EngineHost.ActiveScene,
                    m_Popups = Popups().ToArray(),
                    m_Steps = page == null ? "" : $"{page.STEP_1}{page.STEP_2}{page.STEP_3}{page.STEP_4}{page.STEP_5}",
                    m_Block = BlockLayer.Count,
                    m_Sounds = EngineHost.AudioLog.Count,
                };
                foreach (GameObject g in AllObjects())
                {
                    // Only active objects are recorded, so an object that becomes active shows up
                    // as shown and one that becomes inactive as hidden.
                    if (!g.activeInHierarchy) continue;
                    string path = EngineHost.PathOf(g);
                    s.m_Active.Add(path);
                    Text text = g.GetComponent<Text>();
                    // Empty texts are left out, so a text cleared to empty is not reported as a
                    // change.
                    if (text != null && text.text != "") s.m_Texts[path] = text.text;
                }
                return s;
            }

            public static void Print(Snapshot before, List<string> errors)
            {
                // The after state is taken here; the caller took the before state just ahead of
                // the command.
                Snapshot now = Take();
                var lines = new List<string>();
                if (now.m_Scene != before.m_Scene) lines.Add($"scene: {before.m_Scene} -> {now.m_Scene}");
                foreach (string p in now.m_Popups.Except(before.m_Popups)) lines.Add("popup opened: " + p);
                foreach (string p in before.m_Popups.Except(now.m_Popups)) lines.Add("popup closed: " + p);
                // Steps are reported only when a page existed both before and after, so a scene
                // change that adds or removes the page prints no steps line.
                if (now.m_Steps != before.m_Steps && before.m_Steps != "" && now.m_Steps != "") lines.Add("steps: " + State().Split('\n')[1].Trim());
                if (now.m_Block != before.m_Block) lines.Add($"block count: {before.m_Block} -> {now.m_Block}");
                // Skipping the earlier count leaves only the sounds logged during this command.
                foreach (string sound in EngineHost.AudioLog.Skip(before.m_Sounds)) lines.Add("sound " + sound);
                // New or changed texts are printed. A text whose object disappeared shows up only
                // as hidden.
                foreach (var t in now.m_Texts)
                    if (!before.m_Texts.TryGetValue(t.Key, out string old) || old != t.Value) lines.Add($"text {t.Key}: \"{t.Value}\"");
                // Shown is now minus before; hidden is before minus now.
                Changed(lines, "shown", now.m_Active, before.m_Active);
                Changed(lines, "hidden", before.m_Active, now.m_Active);
                // Errors gathered by the hooks in Main are printed after the diff and then
                // cleared.
                lines.AddRange(errors);
                errors.Clear();
                foreach (string l in lines) Console.WriteLine("  " + l);
            }

            /// <summary>The topmost objects of each change, at most a dozen.</summary>
            static void Changed(List<string> lines, string what, HashSet<string> a, HashSet<string> b)
            {
                // The paths that are in a but not in b.
                var changed = a.Where(p => !b.Contains(p)).ToList();
                // A path is dropped when its parent path also changed. If Canvas/Popup and
                // Canvas/Popup/Btn were both shown, only Canvas/Popup is listed; a path with no
                // slash is always kept.
                var tops = changed.Where(p => p.LastIndexOf('/') < 0 || !changed.Contains(p.Substring(0, p.LastIndexOf('/')))).ToList();
                foreach (string p in tops.Take(12)) lines.Add(what + ": " + p);
                // Beyond twelve, one line gives the number left out: 15 top paths print 12 paths
                // and "... and 3 more".
                if (tops.Count > 12) lines.Add($"{what}: ... and {tops.Count - 12} more");
            }
        }
    }
}
