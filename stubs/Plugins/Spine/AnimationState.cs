// Stand-in for the Spine runtime's animation state: tracks of queued animations whose times move
// with Update, firing Start, End, Complete and keyed events as the runtime does. Nothing is posed.
using System.Collections.Generic;
using System.Text;

namespace Spine
{
    public class AnimationStateData
    {
        readonly Dictionary<KeyValuePair<string, string>, float> mixes = new Dictionary<KeyValuePair<string, string>, float>();

        public SkeletonData skeletonData { get; private set; }

        public AnimationStateData(SkeletonData skeletonData)
        {
            this.skeletonData = skeletonData;
        }

        public void SetMix(string fromName, string toName, float duration)
        {
            mixes[new KeyValuePair<string, string>(fromName, toName)] = duration;
        }

        public float GetMix(Animation from, Animation to)
        {
            float duration;
            if (from != null && to != null && mixes.TryGetValue(new KeyValuePair<string, string>(from.Name, to.Name), out duration))
                return duration;
            // A pair never set gives zero here; Spine's AnimationStateData falls back to its
            // DefaultMix, which this stub has no field for.
            return 0;
        }
    }

    /// <summary>
    /// Only End can be subscribed on an entry here; Spine's TrackEntry also raises Start, Complete
    /// and Event for itself.
    /// </summary>
    public class TrackEntry
    {
        internal TrackEntry next;
        internal float lastTime = -1;

        internal Animation Animation;
        internal bool Loop;
        internal float Delay;
        internal float Time;
        internal float EndTime;

        /// <summary>Fired when this entry stops being the track's current one.</summary>
        public event AnimationState.StartEndDelegate End;

        internal void onEnd(AnimationState state, int index) { if (End != null) End(state, index); }

        public override string ToString()
        {
            return Animation == null ? "<none>" : Animation.Name;
        }
    }

    public class AnimationState
    {
        public delegate void StartEndDelegate(AnimationState state, int trackIndex);
        public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);

        public event StartEndDelegate Start;
        public event StartEndDelegate End;
        public event EventDelegate Event;
        public event CompleteDelegate Complete;

        readonly List<TrackEntry> tracks = new List<TrackEntry>();

        public AnimationStateData Data { get; private set; }
        public float TimeScale = 1;

        public AnimationState(AnimationStateData data)
        {
            Data = data;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex < tracks.Count ? tracks[trackIndex] : null;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = newEntry(animationName, loop);
            setCurrent(trackIndex, entry);
            return entry;
        }

        /// <summary>
        /// Queues an animation after the last one on the track. A delay of zero or less counts from
        /// the end of the previous animation, less the mix time between the two.
        /// </summary>
        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            TrackEntry entry = newEntry(animationName, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.Delay = delay > 0 ? delay : 0;
                setCurrent(trackIndex, entry);
                return entry;
            }
            while (last.next != null)
                last = last.next;
            if (delay <= 0)
                delay += last.EndTime - Data.GetMix(last.Animation, entry.Animation);
            entry.Delay = delay;
            last.next = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null)
                return;
            tracks[trackIndex] = null;
            current.onEnd(this, trackIndex);
            if (End != null)
                End(this, trackIndex);
        }

        public void Update(float delta)
        {
            delta *= TimeScale;
            for (int i = 0; i < tracks.Count; i++)
            {
                TrackEntry current = tracks[i];
                if (current == null)
                    continue;
                float from = current.Time;
                current.lastTime = from;
                current.Time += delta;
                fireEvents(i, current, from, current.Time);
                if (tracks[i] != current)
                    continue;

                TrackEntry next = current.next;
                if (next != null)
                {
                    if (current.Time >= next.Delay)
                    {
                        next.Time = current.Time - next.Delay;
                        // The old entry ends and the new one starts at once, with nothing blended;
                        // Spine would mix the two over the mix duration.
                        setCurrent(i, next);
                    }
                }
                else if (!current.Loop && from >= current.EndTime)
                {
                    ClearTrack(i);
                }
            }
        }

        void fireEvents(int index, TrackEntry entry, float from, float to)
        {
            float end = entry.EndTime;
            List<Event> keyed = entry.Animation.events;
            if (entry.Loop && end > 0)
            {
                int fromLoop = (int)(from / end), toLoop = (int)(to / end);
                for (int loop = fromLoop; loop <= toLoop && tracks[index] == entry; loop++)
                {
                    float a = loop == fromLoop ? from - loop * end : 0;
                    float b = loop == toLoop ? to - loop * end : end;
                    fireKeyed(index, entry, keyed, a, b, loop == fromLoop && from > 0);
                    if (loop < toLoop && tracks[index] == entry)
                        complete(index, entry, loop + 1);
                }
            }
            else
            {
                fireKeyed(index, entry, keyed, from, to, from > 0);
                if (from < end && to >= end || end <= 0 && from <= 0 && to > 0)
                    complete(index, entry, 1);
            }
        }

        void fireKeyed(int index, TrackEntry entry, List<Event> keyed, float from, float to, bool excludeFrom)
        {
            foreach (Event e in keyed.ToArray())
            {
                if (tracks[index] != entry)
                    return;
                bool after = excludeFrom ? e.Time > from : e.Time >= from;
                if (after && e.Time <= to)
                {
                    if (Event != null)
                        Event(this, index, e);
                }
            }
        }

        void complete(int index, TrackEntry entry, int loopCount)
        {
            if (Complete != null)
                Complete(this, index, loopCount);
        }

        TrackEntry newEntry(string animationName, bool loop)
        {
            Animation animation = Data.skeletonData.FindAnimation(animationName);
            return new TrackEntry { Animation = animation, Loop = loop, EndTime = animation.Duration };
        }

        void setCurrent(int index, TrackEntry entry)
        {
            while (tracks.Count <= index)
                tracks.Add(null);
            TrackEntry current = tracks[index];
            if (current != null)
            {
                tracks[index] = null;
                current.onEnd(this, index);
                if (End != null)
                    End(this, index);
            }
            tracks[index] = entry;
            if (Start != null)
                Start(this, index);
        }

        /// <summary>The names of the animations playing, track by track, e.g. "attack, idle".</summary>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (TrackEntry entry in tracks)
            {
                if (entry == null)
                    continue;
                if (sb.Length > 0)
                    sb.Append(", ");
                sb.Append(entry.ToString());
            }
            return sb.ToString();
        }
    }
}
