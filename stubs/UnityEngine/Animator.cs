// Stand-in for Unity's Animator: no controller runs. Each layer keeps the state it was last told to play (by name or hash);
// GetCurrentAnimatorStateInfo answers it, its normalized time advancing with game time and speed over a placeholder
// length of one second. Parameters are kept as set.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName;
        internal float stateTime;
        internal float stateLength;

        public bool IsName(string name) { return stateName != null && (name == stateName || name == Animator.BaseLayer + stateName); }
        public int fullPathHash { get { return Animator.StringToHash(Animator.BaseLayer + (stateName ?? "")); } }
        public int nameHash { get { return fullPathHash; } }
        public float normalizedTime { get { return stateLength > 0f ? stateTime / stateLength : 0f; } }
        public float length { get { return stateLength; } }
    }

    public class Animator : Behaviour
    {
        internal const string BaseLayer = "Base Layer.";
        const float PlaceholderLength = 1f;
        static readonly Dictionary<int, string> hashedNames = new Dictionary<int, string>();

        class LayerState { public string name; public float time; }

        readonly Dictionary<int, LayerState> layers = new Dictionary<int, LayerState>();
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        RuntimeAnimatorController controller;
        [System.NonSerialized] bool stopped;

        public float speed { get; set; } = 1f;
        public RuntimeAnimatorController runtimeAnimatorController
        {
            get { return controller; }
            set { controller = value; layers.Clear(); parameters.Clear(); }
        }

        // A stable hash of the name (FNV-1a); names hashed here can be played back by hash.
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name) { h ^= c; h *= 16777619; }
                hashedNames[(int)h] = name;
                return (int)h;
            }
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        // Without a normalizedTime, playing the state that already plays goes on from where it is.
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (stateName == null) return;
            if (stateName.StartsWith(BaseLayer)) stateName = stateName.Substring(BaseLayer.Length);
            // Any state name is accepted, as no controller is checked; Unity warns when the state
            // is not found.
            LayerState s = Layer(layer < 0 ? 0 : layer);
            bool same = s.name == stateName;
            s.name = stateName;
            if (!float.IsNegativeInfinity(normalizedTime)) s.time = normalizedTime * PlaceholderLength;
            else if (!same) s.time = 0f;
            stopped = false;
        }
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            // Only hashes made by StringToHash in this run can be played; other hashes log a
            // warning, while Unity resolves any state hash against the controller's states.
            if (hashedNames.TryGetValue(stateNameHash, out string name)) Play(name, layer, normalizedTime);
            else Debug.LogWarning("Animator.Play: state could not be found (hash " + stateNameHash + ")");
        }

        [System.Obsolete] public void Stop() { stopped = true; }
        /// <summary>
        /// Does nothing in this stub; in Unity it leaves the recorder's playback mode.
        /// </summary>
        public void StopPlayback() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            layers.TryGetValue(layerIndex, out LayerState s);
            return new AnimatorStateInfo { stateName = s?.name, stateTime = s?.time ?? 0f, stateLength = PlaceholderLength };
        }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out object v) && v is bool b && b; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        /// <summary>
        /// The trigger stays true because nothing consumes it; in Unity a transition that uses a
        /// trigger resets it.
        /// </summary>
        public void SetTrigger(string name) { parameters[name] = true; }

        LayerState Layer(int index)
        {
            if (!layers.TryGetValue(index, out LayerState s)) layers[index] = s = new LayerState();
            return s;
        }

        void Update()
        {
            if (stopped) return;
            foreach (LayerState s in layers.Values)
                if (s.name != null) s.time += Time.deltaTime * speed;
        }
    }
}
