// Stand-in for the Unity engine's animation, particles, sound, sprites, camera, input, time and
// application: only what the game's scripts and its host call; not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public string functionName;
        public float time;
    }

    public class AnimationClip : Object
    {
        public float length;
        public AnimationEvent[] events;
    }

    public class Animation : Behaviour
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        private float m_time;
        private bool m_playing;

        private void Start()
        {
            m_playing |= playAutomatically;
        }

        public void Play() => m_playing = true;

        public void Rewind() => m_time = 0.0f;

        /// <summary>
        /// Plays on by a frame and sends each event whose time it passes; at the end it stops and
        /// rewinds.
        /// </summary>
        internal void Advance()
        {
            if (!m_playing)
            {
                return;
            }
            float from = m_time;
            m_time = Math.Min(m_time + Time.deltaTime, clip.length);
            foreach (var e in clip.events)
            {
                if (e.time > from && e.time <= m_time)
                {
                    gameObject.SendMessage(e.functionName);
                }
            }
            if (m_time >= clip.length)
            {
                m_playing = false;
                m_time = 0.0f;
            }
        }
    }

    public class Animator : Behaviour
    {
        private Dictionary<string, int> m_integers;

        public void SetInteger(string name, int value) => (m_integers ??= new())[name] = value;
    }

    public class ParticleSystem : Component
    {
        public float duration = 1.0f;
        public bool loop;
        internal float time;
        private bool m_emitting = true;

        /// <summary>
        /// Plays from its creation for its duration, or on when it loops.
        /// </summary>
        public bool isPlaying => loop || time < duration;

        public EmissionModule emission => new EmissionModule { m_system = this };

        public struct EmissionModule
        {
            internal ParticleSystem m_system;

            public bool enabled
            {
                get => m_system.m_emitting;
                set => m_system.m_emitting = value;
            }
        }
    }

    public class AudioClip : Object
    {
    }

    /// <summary>
    /// The stand-in's speaker writes each clip's name to the output.
    /// </summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine("sound: " + clip.name);
    }

    public class SpriteRenderer : Component
    {
        public bool flipX, flipY;
    }

    public class Camera : Behaviour
    {
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public enum KeyCode
    {
        UpArrow, RightArrow, LeftArrow, Alpha1, Alpha2, Alpha3, Alpha4, Keypad1, Keypad2, Keypad3, Keypad4, R, Escape
    }

    public static class Input
    {
        private static HashSet<KeyCode> s_held = new(), s_heldBefore = new();

        internal static void Hold(params KeyCode[] keys)
        {
            s_heldBefore = s_held;
            s_held = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key) => s_held.Contains(key);

        public static bool GetKeyDown(KeyCode key) => s_held.Contains(key) && !s_heldBefore.Contains(key);
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float smoothDeltaTime => deltaTime;
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        /// <summary>
        /// Set by Quit, for the host to read.
        /// </summary>
        public static bool hasQuit { get; internal set; }

        public static void Quit() => hasQuit = true;
    }
}
