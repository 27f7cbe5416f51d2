// Stand-in for the Unity engine: Application, Time, Input, Screen, Debug, JsonUtility, Social, Android bridge, attributes.
using System;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static NetworkReachability internetReachability =>
            EngineHost.Online ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static string persistentDataPath
        {
            get { Directory.CreateDirectory(EngineHost.DataPath); return EngineHost.DataPath; }
        }

        // Loads at the end of the frame, as Unity does.
        public static void LoadLevel(int index)
        {
            if (World.scenes.ContainsKey(index)) World.pendingLoad = index;
            else Debug.LogError($"Scene with build index: {index} couldn't be loaded because it has not been added to the build settings.");
        }
    }

    public static class QualitySettings
    {
        internal static int level;
        public static int vSyncCount { get; set; } = 1;
        public static void SetQualityLevel(int index) => level = index;
        public static int GetQualityLevel() => level;
    }

    public static class Time
    {
        internal static double now, realNow;
        internal static float dt, udt;
        internal static int frame;
        internal static bool inFixed;

        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float time => (float)now;
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed at 1280 by 720 unless the host sets them, while Unity reports the real
        /// screen size.
        /// </summary>
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
    }

    public static class Input
    {
        internal static bool pendingDown, pendingUp, down, up;
        internal static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition { get; internal set; }
        /// <summary>
        /// Only button 0 can ever read as pressed here, while Unity also reports the right and
        /// middle buttons (1 and 2).
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        internal static void BeginFrame() { down = pendingDown; up = pendingUp; pendingDown = pendingUp = false; }
        internal static void EndFrame() { down = up = false; }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString() ?? "Null", Console.Out);
        public static void LogError(object message) => Write(message?.ToString() ?? "Null", Console.Error);
        /// <summary>
        /// This does nothing here, while Unity pauses the editor.
        /// </summary>
        public static void Break() { }

        static void Write(string line, TextWriter to)
        {
            World.log.Add(line);
            to.WriteLine(line);
        }
    }

    // Public fields only, as Unity's JsonUtility.
    public static class JsonUtility
    {
        /// <summary>
        /// Non-public fields are never written here, even when marked SerializeField, while Unity's
        /// JsonUtility writes those too.
        /// </summary>
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver
            {
                Modifiers =
                {
                    info =>
                    {
                        if (info.Kind != JsonTypeInfoKind.Object) return;
                        for (int i = info.Properties.Count - 1; i >= 0; i--)
                            if (info.Properties[i].AttributeProvider is not FieldInfo) info.Properties.RemoveAt(i);
                    }
                }
            }
        };

        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), Options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }

    // Calls go to the active platform; until one is activated, sign-in fails.
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Offline();
        public static ILocalUser localUser => Active.localUser;
        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);

        internal class Offline : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
            public void ReportScore(long score, string board, Action<bool> callback) => callback?.Invoke(false);
        }
    }

    // No Android activity here: each static call is written to the log.
    public class AndroidJavaClass : IDisposable
    {
        readonly string className;
        public AndroidJavaClass(string className) { this.className = className; }
        public void CallStatic(string methodName, params object[] args) =>
            Debug.Log($"AndroidJavaClass {className}.{methodName}({string.Join(", ", args)})");
        public void Dispose() { }
    }

    public sealed class SerializeField : Attribute { }
    public sealed class HideInInspector : Attribute { }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class SpaceAttribute : Attribute { public SpaceAttribute(float height) { } }
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }
}

namespace UnityEngine.SceneManagement
{
    // src only imports this namespace; an internal type is enough to make it exist for other assemblies.
    internal static class SceneManagementPlaceholder { }
}
