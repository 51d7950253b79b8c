// Stand-ins for the drawing side of Unity: cameras, canvases, renderers, animators and particle
// systems keep their settings as data and draw nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public static Camera main
        {
            get
            {
                var cams = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();
                // Unity gives null when no enabled camera is tagged MainCamera; this stub falls
                // back to the first enabled camera.
                return cams.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cams.FirstOrDefault();
            }
        }

        float UnitsPerPixel { get { return orthographicSize * 2f / Screen.height; } }

        public Vector3 WorldToScreenPoint(Vector3 world)
        {
            var p = world - transform.position;
            // The z of the result is always 0 here, while Unity gives the depth in front of the
            // camera; the camera's rotation and rect are ignored.
            return new Vector3(Screen.width * 0.5f + p.x / UnitsPerPixel, Screen.height * 0.5f + p.y / UnitsPerPixel, 0f);
        }

        public Vector3 ScreenToWorldPoint(Vector3 screen)
        {
            var c = transform.position;
            // The screen z is passed through as world z, while Unity treats it as a distance in
            // front of the camera.
            return new Vector3(c.x + (screen.x - Screen.width * 0.5f) * UnitsPerPixel, c.y + (screen.y - Screen.height * 0.5f) * UnitsPerPixel, screen.z);
        }
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// Always a one-unit box at the object's position, unlike Unity, which fits the bounds to
        /// the rendered geometry.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.one); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public struct Bounds
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
    }

    public struct AnimatorStateInfo { }

    /// <summary>Script attached to an animator state; the animator calls it as states begin and end.</summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Keeps its parameters; plays nothing.</summary>
    public class Animator : Behaviour
    {
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public float speed { get; set; } = 1f;

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && (bool)v; }
        public void SetTrigger(string name) { parameters[name] = true; }
        public void ResetTrigger(string name) { parameters.Remove(name); }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        float duration = 1f, startLifetime = 1f;
        bool loop;

        public bool isPlaying { get { return playing; } }
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
        public void Emit(int count) { playing = true; }

        public MainModule main { get { return new MainModule(this); } }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get { return system.duration; } set { system.duration = value; } }
            public bool loop { get { return system.loop; } set { system.loop = value; } }
            public MinMaxCurve startLifetime { get { return new MinMaxCurve(system.startLifetime); } set { system.startLifetime = value.constantMax; } }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public float constantMax { get { return constant; } set { constant = value; } }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public int sortingOrder { get; set; }
    }
}
