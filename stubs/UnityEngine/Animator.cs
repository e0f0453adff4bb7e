// Stand-in for the Unity engine: Animator. No controller runs: parameters are kept, Play/CrossFade
// set the current state, whose normalized time runs with Time at speed (a state lasts one second).
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        const float stateLength = 1f;

        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        readonly HashSet<int> triggers = new HashSet<int>();

        public float speed = 1f;
        public bool applyRootMotion;

        int stateFullHash;
        int stateShortHash;
        float stateStart = Time.time;

        // CRC-32 of the name, as Unity hashes animator names.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int hash = (int)~crc;
            lock (names) names[hash] = name;
            return hash;
        }

        public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }
        public void SetFloat(int id, float value) { floats[id] = value; }
        public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
        public float GetFloat(int id) { float v; return floats.TryGetValue(id, out v) ? v : 0f; }
        public void SetInteger(string name, int value) { ints[StringToHash(name)] = value; }
        public void SetInteger(int id, int value) { ints[id] = value; }
        public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
        public int GetInteger(int id) { int v; return ints.TryGetValue(id, out v) ? v : 0; }
        public void SetBool(string name, bool value) { bools[StringToHash(name)] = value; }
        public void SetBool(int id, bool value) { bools[id] = value; }
        public bool GetBool(string name) { return GetBool(StringToHash(name)); }
        public bool GetBool(int id) { bool v; return bools.TryGetValue(id, out v) && v; }
        public void SetTrigger(string name) { triggers.Add(StringToHash(name)); }
        public void SetTrigger(int id) { triggers.Add(id); }
        public void ResetTrigger(string name) { triggers.Remove(StringToHash(name)); }
        public void ResetTrigger(int id) { triggers.Remove(id); }

        void enter(int fullHash, int shortHash, float normalizedTime)
        {
            stateFullHash = fullHash;
            stateShortHash = shortHash;
            // Infinite or NaN times, including the default negative infinity from the shorter
            // overloads, start the state at zero even when it is already playing; Unity instead
            // lets an already playing state keep its current time.
            float start = float.IsInfinity(normalizedTime) || float.IsNaN(normalizedTime) ? 0f : normalizedTime;
            float s = speed == 0f ? 1f : speed;
            stateStart = Time.time - start * stateLength / s;
        }

        void enter(string stateName, float normalizedTime)
        {
            string shortName = stateName;
            int dot = stateName.LastIndexOf('.');
            if (dot >= 0) shortName = stateName.Substring(dot + 1);
            string full = dot >= 0 ? stateName : "Base Layer." + stateName;
            enter(StringToHash(full), StringToHash(shortName), normalizedTime);
        }

        void enter(int hash, float normalizedTime)
        {
            string n;
            lock (names) names.TryGetValue(hash, out n);
            if (n != null) enter(n, normalizedTime);
            else enter(hash, hash, normalizedTime);
        }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
        public void Play(string stateName, int layer, float normalizedTime) { enter(stateName ?? "", normalizedTime); }
        public void Play(int stateNameHash) { Play(stateNameHash, -1, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, float.NegativeInfinity); }
        public void Play(int stateNameHash, int layer, float normalizedTime) { enter(stateNameHash, normalizedTime); }

        public void CrossFade(string stateName, float transitionDuration) { CrossFade(stateName, transitionDuration, -1, float.NegativeInfinity); }
        public void CrossFade(string stateName, float transitionDuration, int layer) { CrossFade(stateName, transitionDuration, layer, float.NegativeInfinity); }
        /// <summary>
        /// The transition duration and layer are ignored, so the state switches at once, where
        /// Unity blends over the duration on the given layer.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration, int layer, float normalizedTime) { enter(stateName ?? "", normalizedTime); }
        public void CrossFade(int stateNameHash, float transitionDuration) { CrossFade(stateNameHash, transitionDuration, -1, float.NegativeInfinity); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer) { CrossFade(stateNameHash, transitionDuration, layer, float.NegativeInfinity); }
        public void CrossFade(int stateNameHash, float transitionDuration, int layer, float normalizedTime) { enter(stateNameHash, normalizedTime); }

        /// <summary>
        /// The layer index is ignored, since only one current state is kept.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            AnimatorStateInfo info = new AnimatorStateInfo();
            info.fullPathHash = stateFullHash;
            info.shortNameHash = stateShortHash;
            info.length = stateLength;
            info.speed = speed;
            info.normalizedTime = (Time.time - stateStart) * speed / stateLength;
            return info;
        }
    }
}
