// Stand-in for the Unity engine: the host's controls (the example's scenes and the tests drive the engine through these).
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineHost
    {
        static readonly string DefaultDataPath = System.IO.Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "UnitBattle");

        public static float FrameTime { get; set; } = 0.02f;
        public static string DataPath { get; set; } = DefaultDataPath;
        public static bool Online { get; set; } = true;
        public static IReadOnlyList<string> Log => World.log;

        // A new world: every object is gone at once (kept ones and prefabs too), with no messages sent.
        public static void Reset()
        {
            World.Clear();
            Physics.Clear();
            Time.now = Time.realNow = 0;
            Time.dt = Time.udt = 0;
            Time.frame = 0;
            Time.timeScale = 1;
            Time.fixedDeltaTime = 0.02f;
            FrameTime = 0.02f;
            Random.InitState(0);
            LayerMask.ResetNames();
            Online = true;
            DataPath = DefaultDataPath;
            QualitySettings.level = 0;
            QualitySettings.vSyncCount = 1;
            Application.targetFrameRate = -1;
            EventSystem.current = null;
            Social.Active = new Social.Offline();
            SetScreen(1280, 720);
            Input.mousePosition = Vector3.zero;
            Input.pendingDown = Input.pendingUp = Input.down = Input.up = false;
            Input.touches = new Touch[0];
        }

        public static void RegisterScene(int buildIndex, Action build) => World.scenes[buildIndex] = build;
        public static void LoadScene(int buildIndex) => World.LoadScene(buildIndex);

        public static GameObject Prefab(string name, params Type[] components)
        {
            var g = new GameObject(name, true, GameObject.TransformType(components));
            foreach (var t in components) g.AddComponent(t);
            return g;
        }

        public static void Frame() => World.Frame();
        public static void Frames(int n) { for (int i = 0; i < n; i++) World.Frame(); }
        public static void Seconds(float unscaledSeconds) => Frames((int)Math.Ceiling(unscaledSeconds / FrameTime - 1e-4));

        public static void SetLayerName(int layer, string name) => LayerMask.names[layer] = name;
        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }
        public static void MoveMouse(Vector3 screenPos) => Input.mousePosition = screenPos;
        public static void Press(Vector3 screenPos) { Input.mousePosition = screenPos; Input.pendingDown = true; }
        public static void Release(Vector3 screenPos) { Input.mousePosition = screenPos; Input.pendingUp = true; }
        public static void SetTouches(params Touch[] touches) => Input.touches = touches;

        // As Unity's event system: the button is selected first, then clicked if interactable.
        public static void Click(Button button)
        {
            if (EventSystem.current == null) new GameObject("EventSystem", typeof(EventSystem));
            EventSystem.current.SetSelectedGameObject(button.gameObject);
            // Only interactable is checked here, so a disabled or inactive button still fires;
            // Unity's button ignores the click in that case.
            if (button.interactable) button.onClick.Invoke();
        }

        public static void Pause(bool paused)
        {
            foreach (var c in World.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.go.InScene && mb.go.activeInHierarchy) World.Call(mb, "OnApplicationPause", paused, true);
        }

        public static void Quit()
        {
            foreach (var c in World.comps.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && mb.go.InScene) World.Call(mb, "OnApplicationQuit");
        }
    }
}
