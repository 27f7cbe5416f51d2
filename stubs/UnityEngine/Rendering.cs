// Stand-in for the Unity engine: cameras, renderers, materials, animators and audio (nothing is drawn or heard).
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        const float Near = 0.3f;
        public float fieldOfView { get; set; } = 60;
        /// <summary>
        /// This is always false and cannot be set, unlike Unity, where it can be set, so
        /// ScreenPointToRay always casts a perspective ray.
        /// </summary>
        public bool orthographic { get; }
        public float orthographicSize { get; set; } = 5;

        // The first enabled camera of an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var c in World.comps)
                    if (c is Camera cam && !cam.destroyed && cam.en && cam.go.InScene && cam.go.activeInHierarchy && cam.go.CompareTag("MainCamera")) return cam;
                return null;
            }
        }

        public Ray ScreenPointToRay(Vector3 pos)
        {
            float aspect = (float)Screen.width / Screen.height;
            float nx = 2 * pos.x / Screen.width - 1, ny = 2 * pos.y / Screen.height - 1;
            Transform t = transform;
            float tan = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            Vector3 dir = t.rotation * new Vector3(nx * tan * aspect, ny * tan, 1);
            return new Ray(t.position + dir * Near, dir);
        }
    }

    public class Material : Object
    {
        internal Renderer owner;
        public Color color { get; set; } = Color.white;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        Material shared;
        public bool enabled { get; set; } = true;
        public Bounds bounds { get; set; }
        public Material sharedMaterial => shared;

        // This renderer's own copy of its material, made on first use, as in Unity.
        public Material material
        {
            get
            {
                if (shared is null || shared.owner != this)
                    shared = new Material(shared ?? new Material()) { name = (shared?.name ?? "Default-Material") + " (Instance)", owner = this };
                return shared;
            }
            set => shared = value;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            if (index >= points.Length) Array.Resize(ref points, index + 1);
            points[index] = position;
        }

        public Vector3 GetPosition(int index) => points[index];
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    public struct AnimatorStateInfo
    {
        readonly string state;
        internal AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => name == state || name == "Base Layer." + state;
    }

    // Plays states by name; a state lasts until another is played (no controller, no transitions).
    public class Animator : Behaviour
    {
        string state = "";
        public float speed { get; set; } = 1;
        public void Play(string stateName) => state = stateName;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop is called, unlike Unity, where it turns false when the
        /// clip ends.
        /// </summary>
        public void Play() { if (clip) isPlaying = true; }
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip) { if (clip) isPlaying = true; }
    }
}
