// Stand-in for Unity Standard Assets' CrossPlatformInput: virtual axes that the on-screen joysticks (here the host) set.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static GameObject world;    // axes belong to the world they were set in; EngineHost.Reset destroys this and so forgets them

        public static float GetAxis(string name)
        {
            return world != null && axes.TryGetValue(name, out float v) ? v : 0f;
        }

        // Host-facing: what an on-screen joystick would report for this axis.
        public static void SetAxis(string name, float value)
        {
            if (world == null)
            {
                axes.Clear();
                world = new GameObject("~CrossPlatformInput");
                Object.DontDestroyOnLoad(world);
            }
            axes[name] = value;
        }
    }
}
