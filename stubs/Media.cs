// Stand-ins for what a player would see or hear: Unity's SpriteRenderer, AudioSource, AudioClip,
// ParticleSystem, PlayableDirector (Timeline), UI Slider and SceneManager, TextMeshPro's TMP_Text,
// and the SmoothShake and VirtualJoystick assets. No screen or speaker here: each keeps its state
// for a test to read, and prints one line where a player would see or hear something.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine
{
    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class AudioClip : Object
    {
        public AudioClip(string name) => this.name = name;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public void Play() => Console.WriteLine($"{name} plays {(clip ? clip.name : "a sound")}");

        /// <summary>Plays from a one-shot object of its own, which outlives the caller.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine($"One shot audio plays {clip.name}");
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        [SerializeField] private float m_SimulationSpeed = 1;
        public bool isStopped { get; private set; }

        public MainModule main => new MainModule(this);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isStopped = true;

        public struct MainModule
        {
            private readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) => this.system = system;
            public float simulationSpeed { get => system.m_SimulationSpeed; set => system.m_SimulationSpeed = value; }
        }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableDirector : Behaviour
    {
        public PlayState state { get; private set; }

        public void Play()
        {
            state = PlayState.Playing;
            Console.WriteLine($"{name} director plays");
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float minValue;
        public float maxValue = 1;
        [SerializeField] private float m_Value;

        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, minValue, maxValue); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Ends this scene at the end of the frame and makes the one at the build index.</summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= Engine.scenes.Length)
            {
                Debug.LogError($"Scene with build index {sceneBuildIndex} couldn't be loaded: it is not in the build list");
                return;
            }
            Console.WriteLine($"Loading scene {sceneBuildIndex}");
            Engine.sceneToLoad = sceneBuildIndex;
        }
    }
}

namespace TMPro
{
    public class TMP_Text : MonoBehaviour
    {
        [SerializeField] private string m_text = "";

        public string text
        {
            get => m_text;
            set
            {
                if (value == m_text) return;
                m_text = value;
                Console.WriteLine($"{name}: {value}");
            }
        }
    }
}

namespace SmoothShakeFree
{
    public class SmoothShake : MonoBehaviour
    {
        public void StartShake() => Console.WriteLine("The screen shakes");
    }
}

namespace Terresquall
{
    public static class VirtualJoystick
    {
        /// <summary>Each held joystick's axes, by joystick id; set by the host.</summary>
        public static readonly Dictionary<int, Vector2> axes = new Dictionary<int, Vector2>();

        public static float GetAxis(string axis, int id)
        {
            if (!axes.TryGetValue(id, out Vector2 v)) return 0;
            return axis == "Horizontal" ? v.x : axis == "Vertical" ? v.y : 0;
        }
    }
}
