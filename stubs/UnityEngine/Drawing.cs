// Stand-in for the engine's drawing and sound: cameras, the screen, renderers, materials, particles, animation, sprites, audio, GUI; all keep state only.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Canvas : Behaviour { }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60;

        // Perspective projection with a vertical field of view; a point behind the camera comes out mirrored, as in the engine.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float f = Screen.height / 2f / (float)System.Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
            return new Vector3(Screen.width / 2f + p.x * f / p.z, Screen.height / 2f + p.y * f / p.z, p.z);
        }
    }

    // A phone held upright.
    public static class Screen
    {
        /// <summary>
        /// Fixed values in this stub, whereas Unity's Screen.width and Screen.height report the
        /// current window or display size in pixels.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public class Animator : Behaviour { }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Always returns true and plays nothing in this stub, whereas Unity returns false when the
        /// named animation cannot be played.
        /// </summary>
        public bool Play(string animation) => true;
    }

    public class Sprite : Object { }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { }
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new();

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class Renderer : Component
    {
        Material mat;

        public Material material { get => mat ??= new Material(); set => mat = value; }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public enum ParticleSystemStopAction { None, Disable }

    public class ParticleSystem : Component
    {
        MinMaxGradient color = Color.white;
        bool emitting = true;
        float duration = 5;
        ParticleSystemStopAction stopAction;
        double playedAt = -1;

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        public void Play() => playedAt = Time.timeD;
        /// <summary>
        /// Does nothing in this stub, whereas Unity emits count particles at once.
        /// </summary>
        public void Emit(int count) { }

        internal override void OnAttach()
        {
            if (stopAction == ParticleSystemStopAction.Disable) Engine.FrameUpdate += Tick;
        }

        internal override void OnRemove() => Engine.FrameUpdate -= Tick;

        // Plays when its object is switched on; with stop action Disable, switches it off once played.
        void Tick()
        {
            if (destroyed) Engine.FrameUpdate -= Tick;
            else if (!gameObject.activeInHierarchy) playedAt = -1;
            else if (playedAt < 0) Play();
            else if (Time.timeD - playedAt >= duration)
            {
                playedAt = -1;
                gameObject.SetActive(false);
            }
        }

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color) => this.color = color;

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
        }

        public struct MainModule
        {
            readonly ParticleSystem ps;

            internal MainModule(ParticleSystem ps) => this.ps = ps;

            public MinMaxGradient startColor { get => ps.color; set => ps.color = value; }
            public float duration { set => ps.duration = value; }
            public ParticleSystemStopAction stopAction
            {
                set
                {
                    if (value == ParticleSystemStopAction.Disable && ps.stopAction != value) Engine.FrameUpdate += ps.Tick;
                    ps.stopAction = value;
                }
            }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem ps;

            internal EmissionModule(ParticleSystem ps) => this.ps = ps;

            public bool enabled { get => ps.emitting; set => ps.emitting = value; }
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;

        /// <summary>
        /// Only logs the clip's name and ignores volume in this stub, whereas Unity plays the
        /// audio.
        /// </summary>
        public void Play() => Played(clip);
        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Played(clip);

        static void Played(AudioClip clip)
        {
            if (clip != null)
                Debug.Log("[Sound] " + clip.name);
        }
    }

    public static class GUI
    {
        internal static string lastText;

        public static string TextArea(Rect position, string text) => lastText = text;
    }
}
