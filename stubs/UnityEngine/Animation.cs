// Stand-in of the Unity engine: animation and particles (they keep what they were told; nothing moves).
using System.Collections.Immutable;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        ImmutableDictionary<string, bool> bools = ImmutableDictionary<string, bool>.Empty;
        ImmutableDictionary<string, float> floats = ImmutableDictionary<string, float>.Empty;

        public string currentState { get; private set; }
        public string lastTrigger { get; private set; }
        public ImmutableList<string> triggers { get; private set; } = ImmutableList<string>.Empty;

        public void Play(string stateName) { currentState = stateName; }
        /// <summary>
        /// Ignores layer and normalizedTime, unlike Unity, which uses them.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) { currentState = stateName; }
        public void SetTrigger(string name) { lastTrigger = name; triggers = triggers.Add(name); }
        /// <summary>
        /// Stores any name, unlike Unity, which warns and sets nothing for a parameter its
        /// controller lacks.
        /// </summary>
        public void SetBool(string name, bool value) { bools = bools.SetItem(name, value); }
        public bool GetBool(string name) => bools.GetValueOrDefault(name);
        public void SetFloat(string name, float value) { floats = floats.SetItem(name, value); }
        public float GetFloat(string name) => floats.GetValueOrDefault(name);
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }

        public bool Play() { isPlaying = true; return true; }
    }

    public class ParticleSystem : Component
    {
        public bool playOnAwake { get; set; } = true;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Clear() { }
    }
}
