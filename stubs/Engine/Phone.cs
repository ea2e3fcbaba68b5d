// Stands in for the phone's side: UnityEngine.AndroidJavaClass/AndroidJavaObject and the game's Android activity.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public class AndroidJavaClass
    {
        readonly string className;

        public AndroidJavaClass(string className) { this.className = className; }

        public T GetStatic<T>(string fieldName)
        {
            if (className == "com.unity3d.player.UnityPlayer" && fieldName == "currentActivity") return (T)(object)AndroidJavaObject.activity;
            throw new ArgumentException("no static field " + className + "." + fieldName);
        }
    }

    // The only Java object here is the stand-in activity. Its answers to the game (Login) arrive one
    // frame later, like the phone's: they wait in a queue that the frame's tween step runs.
    public class AndroidJavaObject
    {
        internal static readonly AndroidJavaObject activity = new AndroidJavaObject();
        static readonly List<(int frame, Action answer)> answers = new List<(int, Action)>();

        AndroidJavaObject() { }

        public void Call(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "Statistics": EngineHost.DeviceLog("Statistics: " + args[0]); break;
                case "Login": string path = (string)args[0]; answers.Add((Time.frameCount, () => Answer(path, SignIn(EngineHost.Account)))); break;
                default: throw new ArgumentException("the activity has no method " + methodName);
            }
        }

        static string SignIn(string account)
        {
            if (string.IsNullOrEmpty(account)) return "login failed|-1";
            string token = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(account)), 0, 8).ToLowerInvariant();
            return token + "|" + account + "|" + account + "|0";
        }

        // Like the phone's message to the game: Callback(string) on each MonoBehaviour of the object at path.
        static void Answer(string path, string msg)
        {
            GameObject go = GameObject.Find(path);
            if (go == null) { EngineHost.DeviceLog("Login: no object at " + path); return; }
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
                mb.GetType().GetMethod("Callback", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(string) }, null)?.Invoke(mb, new object[] { msg });
        }

        // Run by the engine's frame loop each frame: the answers asked for before this frame.
        internal static void Step()
        {
            var due = answers.FindAll(a => a.frame < Time.frameCount);
            answers.RemoveAll(a => a.frame < Time.frameCount);
            foreach (var a in due) try { a.answer(); } catch (Exception e) { World.Report(e); }
        }

        internal static void Clear() { answers.Clear(); }
    }
}
