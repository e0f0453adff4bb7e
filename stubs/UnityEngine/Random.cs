// Stand-in for the Unity engine: Random (a seedable xorshift128 generator, so a seed replays the same numbers).
using System;

namespace UnityEngine
{
    public static class Random
    {
        public struct State
        {
            internal uint s0, s1, s2, s3;
        }

        static State s_State = Seeded(Environment.TickCount);

        static State Seeded(int seed)
        {
            var st = new State();
            st.s0 = (uint)seed;
            st.s1 = st.s0 * 1812433253u + 1u;
            st.s2 = st.s1 * 1812433253u + 1u;
            st.s3 = st.s2 * 1812433253u + 1u;
            return st;
        }

        static uint NextUInt()
        {
            uint t = s_State.s0 ^ (s_State.s0 << 11);
            s_State.s0 = s_State.s1;
            s_State.s1 = s_State.s2;
            s_State.s2 = s_State.s3;
            s_State.s3 = s_State.s3 ^ (s_State.s3 >> 19) ^ t ^ (t >> 8);
            return s_State.s3;
        }

        static int s_Seed;

        public static int seed
        {
            get => s_Seed;
            set => InitState(value);
        }

        public static void InitState(int seed) { s_Seed = seed; s_State = Seeded(seed); }

        public static State state { get => s_State; set => s_State = value; }

        // 0..1, both ends included.
        public static float value => (NextUInt() & 0x7FFFFFu) / (float)0x7FFFFF;

        // Float range: min and max both included.
        public static float Range(float min, float max) => min + (max - min) * value;

        // Int range: min included, max excluded (min when max <= min).
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return min + (int)(NextUInt() % (uint)(max - min));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float angle = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(value);
                return new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f);
                float angle = Range(0f, Mathf.PI * 2f);
                float r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(value, 1f / 3f);

        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));

        public static Color ColorHSV() => Color.HSVToRGB(value, value, value);
    }
}
