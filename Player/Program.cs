using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using LegionServers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LegionPlayer
{
    /// <summary>
    /// The start: does Unity's part. Starts the servers' stand-in on 127.0.0.1 (unless
    /// LEGION_PROXY_ADDRESS points elsewhere), registers the scene builders, loads "Preloader" and
    /// runs frames, reading commands on standard input.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            StandInServers servers = null;
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("LEGION_PROXY_ADDRESS")))
            {
                servers = StandInServers.Start(0, 0, null);
                Scenes.ProxyAddress = servers.ProxyAddress;
            }
            else
            {
                Scenes.ProxyAddress = Environment.GetEnvironmentVariable("LEGION_PROXY_ADDRESS");
            }
            // The device's answer to the storage permission: LEGION_STORAGE_PERMISSION=denied refuses it,
            // =denied-for-good refuses it with "don't ask again".
            string permission = Environment.GetEnvironmentVariable("LEGION_STORAGE_PERMISSION");
            AndroidPermissionsStandIn.Grant = permission != "denied" && permission != "denied-for-good";
            AndroidPermissionsStandIn.AskAgain = permission != "denied-for-good";
            // LEGION_SIGN_IN=refused: the Google Play user refuses the sign-in dialog the start shows.
            GooglePlayGames.PlayGamesPlatform.RefuseNextSignIn = Environment.GetEnvironmentVariable("LEGION_SIGN_IN") == "refused";
            try
            {
                Scenes.RegisterAll();
                // LEGION_START_SCENE starts another registered scene (e.g. "Balance", the balance tool).
                EngineLoop.LoadScene(Environment.GetEnvironmentVariable("LEGION_START_SCENE") ?? "Preloader");
                return new Commands(Console.Out, servers).Run(Console.In);
            }
            finally
            {
                if (servers != null)
                    servers.Dispose();
            }
        }
    }

    /// <summary>The stdin commands standing in for the touch screen, the scene's button listeners and the screen.</summary>
    public class Commands
    {
        /// <summary>Frames run between two commands (and while stdin is empty) so that the program keeps going.</summary>
        public const int IdleFrames = 5;

        private readonly TextWriter _out;
        private readonly StandInServers _servers;
        private int _opponents;

        /// <summary>The servers are those started in the process, or null when they run elsewhere.</summary>
        public Commands(TextWriter output, StandInServers servers)
        {
            _out = output;
            _servers = servers;
        }

        /// <summary>Runs until "quit", the end of input or Application.Quit; returns the exit code.</summary>
        public int Run(TextReader input)
        {
            EngineLoop.RealTime = true;
            string line;
            while (!EngineLoop.QuitRequested && (line = input.ReadLine()) != null)
            {
                EngineLoop.RunFrames(IdleFrames);
                if (!Execute(line))
                    return 0;
            }
            return 0;
        }

        /// <summary>Carries out one command; false for "quit".</summary>
        public bool Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
                return true;
            switch (words[0])
            {
                case "quit":
                    return false;
                case "wait":
                    object frames = 1;
                    if (words.Length < 2 || TryConvert(words[1], typeof(int), out frames))
                        EngineLoop.RunFrames((int)frames);
                    break;
                case "screen":
                    _out.Write(Screen());
                    break;
                case "click":
                    string path = line.Trim().Substring(5).Trim();
                    if (path.StartsWith(DialogPath))
                        AnswerDialog(path.Substring(DialogPath.Length));
                    else
                        Click(Find(path));
                    break;
                case "send":
                    GameObject target = Find(words.ElementAtOrDefault(1));
                    if (target != null && words.Length > 2)
                        Send(target, words[2], words.Length > 3 ? words[3] : null);
                    break;
                case "drag":
                    object delta;
                    GameObject dragged = Find(words.ElementAtOrDefault(1));
                    if (dragged != null && TryConvert(words.ElementAtOrDefault(2) ?? string.Empty, typeof(Vector2), out delta))
                        Drag(dragged, (Vector2)delta);
                    break;
                case "opponent":
                    AddOpponent(words.Length > 1 ? words[1] : "Opponent");
                    break;
                case "opponent-fire":
                    OpponentsFire();
                    break;
                default:
                    _out.WriteLine("unknown command: " + words[0]);
                    break;
            }
            return true;
        }

        /// <summary>The spawned local player in the battle, or null.</summary>
        private static NetworkPlayer LocalPlayer()
        {
            return UnityEngine.Object.FindObjectsOfType<NetworkPlayer>().FirstOrDefault(p => p.NetworkView.isMine && p.MspFps != null && p.MspFps.enabled);
        }

        /// <summary>Each opponent fires one shot at the spawned local player.</summary>
        public void OpponentsFire()
        {
            NetworkPlayer local = LocalPlayer();
            OpponentClient[] opponents = UnityEngine.Object.FindObjectsOfType<OpponentClient>();
            if (local == null || opponents.Length == 0)
            {
                _out.WriteLine("no shot: no opponent or no spawned local player in the battle");
                return;
            }
            foreach (OpponentClient opponent in opponents)
                opponent.FireAt(local);
        }

        /// <summary>Another client's player enters the battle and stands 3 m in front of the spawned local player.</summary>
        public void AddOpponent(string name)
        {
            NetworkPlayer local = LocalPlayer();
            CaltaTix.Legion.LegionCoreHolder holder = UnityEngine.Object.FindObjectOfType<CaltaTix.Legion.LegionCoreHolder>();
            if (_servers == null || local == null || holder == null)
            {
                _out.WriteLine("no opponent: the servers run elsewhere or no local player is in the battle");
                return;
            }
            Transform eye = local.MspFps.transform;
            if (OpponentClient.Join(_servers.Quark, holder.CoreModel, 1000 + ++_opponents, name, eye.position + eye.forward * 3f) == null)
                _out.WriteLine("no opponent: Quark's room did not take him");
        }

        /// <summary>The open Android dialog is clicked by this path and the text of its button.</summary>
        public const string DialogPath = "AndroidDialog/";

        /// <summary>Presses the button of the newest open Android dialog whose text is given (its first button answers YES).</summary>
        public void AnswerDialog(string button)
        {
            AndroidMessage dialog = AndroidMessage.Last;
            int index = dialog == null ? -1 : Array.IndexOf(dialog.Buttons, button);
            if (index < 0)
                _out.WriteLine("no dialog button: " + button);
            else
                dialog.Answer(index == 0 ? AndroidDialogResult.YES : AndroidDialogResult.NO);
        }

        /// <summary>
        /// An active object by its path from a root ("Canvas/Panel/Button") or by its name. A name
        /// ending in "#n" is the n-th active one of that name under the one before it
        /// ("Offers/Offer(Clone)#2"), as `screen` shows the second and later of same-named siblings.
        /// </summary>
        public GameObject Find(string path)
        {
            GameObject found = null;
            if (!string.IsNullOrEmpty(path) && path.IndexOf('#') < 0)
                found = GameObject.Find(path);
            else if (!string.IsNullOrEmpty(path))
            {
                IEnumerable<Transform> first = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => !path.StartsWith("/") || t.parent == null);
                Transform step = FindSteps(first, path.TrimStart('/').Split('/'), 0);
                found = step == null ? null : step.gameObject;
            }
            if (found == null)
                _out.WriteLine("no active object: " + path);
            return found;
        }

        /// <summary>The path's steps from the index on, among the given objects: each of that name in turn, or only its n-th.</summary>
        private static Transform FindSteps(IEnumerable<Transform> among, string[] steps, int index)
        {
            string name = steps[index];
            int hash = name.LastIndexOf('#');
            int nth;
            if (hash < 0 || !int.TryParse(name.Substring(hash + 1), out nth))
                nth = 0;
            else
                name = name.Substring(0, hash);
            IEnumerable<Transform> named = among.Where(t => t.name == name && t.gameObject.activeInHierarchy);
            if (nth > 0)
                named = named.Skip(nth - 1).Take(1);
            foreach (Transform t in named)
            {
                Transform found = index == steps.Length - 1 ? t : FindSteps(t.Cast<Transform>(), steps, index + 1);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>A tap: the pointer goes down and up on the object, which is a click.</summary>
        public static void Click(GameObject target)
        {
            if (target == null)
                return;
            var pointer = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerClickHandler);
        }

        /// <summary>A touch's drag: the pointer goes down on the object, moves by the delta and goes up.</summary>
        public static void Drag(GameObject target, Vector2 delta)
        {
            var pointer = new PointerEventData(EventSystem.current);
            pointer.position = target.transform.position;
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerDownHandler);
            pointer.dragging = true;
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.beginDragHandler);
            pointer.delta = delta;
            pointer.position += delta;
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.dragHandler);
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.pointerUpHandler);
            pointer.dragging = false;
            ExecuteEvents.Execute(target, pointer, ExecuteEvents.endDragHandler);
        }

        /// <summary>
        /// Calls the named method of the object's components with the argument converted to the
        /// method's parameter type (int, float, bool, enum, "x,y" for a Vector2, else text), as a
        /// button's persistent listener passes its typed argument.
        /// </summary>
        public void Send(GameObject target, string method, string argument)
        {
            foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>())
            {
                System.Reflection.MethodInfo info = component.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
                    .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == (argument == null ? 0 : 1));
                if (info == null)
                    continue;
                object value = null;
                if (argument != null && !TryConvert(argument, info.GetParameters()[0].ParameterType, out value))
                    return;
                object[] args = argument == null ? null : new[] { value };
                try
                {
                    info.Invoke(component, args);
                }
                catch (System.Reflection.TargetInvocationException e)
                {
                    // Logged, and the program goes on, as with a listener's exception in the engine.
                    Debug.LogException(e.InnerException);
                }
                return;
            }
            _out.WriteLine("no method " + method + " on " + target.name);
        }

        /// <summary>The text converted to the type; false, with the error printed, when it can't be.</summary>
        private bool TryConvert(string text, Type type, out object value)
        {
            try
            {
                value = Convert(text, type);
                return true;
            }
            catch (Exception)
            {
                _out.WriteLine("cannot convert " + text + " to " + type.Name);
                value = null;
                return false;
            }
        }

        private static object Convert(string text, Type type)
        {
            if (type == typeof(Vector2))
            {
                string[] xy = text.Split(',');
                return new Vector2(float.Parse(xy[0], System.Globalization.CultureInfo.InvariantCulture), float.Parse(xy[1], System.Globalization.CultureInfo.InvariantCulture));
            }
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(string) || type == typeof(object))
                return text;
            return System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>The object's path from its root, "#n" marking the n-th (from the second) of same-named active siblings.</summary>
        public static string PathOf(Transform t)
        {
            if (t.parent == null)
                return t.name;
            int nth = 0;
            foreach (Transform sibling in t.parent)
            {
                if (sibling.name == t.name && sibling.gameObject.activeInHierarchy)
                    nth++;
                if (sibling == t)
                    break;
            }
            return PathOf(t.parent) + "/" + t.name + (nth > 1 ? "#" + nth : string.Empty);
        }

        /// <summary>What a person would see: every active Text with its text and every active Image with its sprite.</summary>
        public static string Screen()
        {
            var screen = new StringBuilder();
            foreach (AndroidMessage dialog in AndroidMessage.Open)
                screen.AppendLine(DialogPath + dialog.Title + ": \"" + dialog.Message + "\" [" + string.Join("] [", dialog.Buttons) + "]");
            foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
                if (text.isActiveAndEnabled && !string.IsNullOrEmpty(text.text))
                    screen.AppendLine(PathOf(text.transform) + ": \"" + text.text + "\"");
            foreach (Image image in UnityEngine.Object.FindObjectsOfType<Image>())
                if (image.isActiveAndEnabled)
                    screen.AppendLine(PathOf(image.transform) + ": [" + (image.sprite != null ? image.sprite.name : "no sprite") + "]");
            return screen.ToString();
        }
    }
}
