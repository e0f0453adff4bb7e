// Stand-in for the Spine runtime's skeleton model: skeleton data (slots, skins, animations, events),
// the skeleton instance with its slots, skin and colour, and the attachments. It keeps what is set
// and poses nothing. An animation the data does not hold is made on first use, one second long.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    /// <summary>A list whose backing array is open to callers.</summary>
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[4];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length)
                Array.Resize(ref Items, Items.Length * 2);
            Items[Count++] = item;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++)
                yield return Items[i];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class EventData
    {
        public string Name { get; private set; }
        public int Int;
        public float Float;

        public EventData(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>An event keyed in an animation at Time.</summary>
    public class Event
    {
        public EventData Data { get; private set; }
        public float Time;
        public int Int;
        public float Float;

        public Event(float time, EventData data)
        {
            Time = time;
            Data = data;
            Int = data.Int;
            Float = data.Float;
        }

        public override string ToString()
        {
            return Data.Name;
        }
    }

    /// <summary>
    /// Spine's Animation is built from timelines, with its events in an event timeline; this one
    /// keeps events in a plain list.
    /// </summary>
    public class Animation
    {
        /// <summary>Keyed events, fired as the track time passes them.</summary>
        public readonly List<Event> events = new List<Event>();

        public string Name { get; private set; }
        public float duration;

        public Animation(string name, float duration)
        {
            Name = name;
            this.duration = duration;
        }

        public float Duration
        {
            get { return duration; }
            set { duration = value; }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class SlotData
    {
        public string name { get; private set; }
        public string attachmentName;

        public SlotData(string name)
        {
            this.name = name;
        }
    }

    public class SkeletonData
    {
        public const float DefaultAnimationDuration = 1f;

        public string name;
        public ExposedList<SlotData> slots = new ExposedList<SlotData>();
        public ExposedList<Skin> skins = new ExposedList<Skin>();
        public Skin defaultSkin = new Skin("default");
        public ExposedList<Animation> animations = new ExposedList<Animation>();

        public Skin DefaultSkin
        {
            get { return defaultSkin; }
        }

        public ExposedList<Animation> Animations
        {
            get { return animations; }
        }

        public int FindSlotIndex(string slotName)
        {
            // A null name gives -1 here, or the index of the first slot whose name is null;
            // Spine's FindSlotIndex throws ArgumentNullException instead.
            for (int i = 0; i < slots.Count; i++)
                if (slots.Items[i].name == slotName)
                    return i;
            return -1;
        }

        /// <summary>The named animation; one the data lacks is added with the default duration.</summary>
        public Animation FindAnimation(string animationName)
        {
            foreach (Animation a in animations)
                if (a.Name == animationName)
                    return a;
            // Spine's FindAnimation returns null for an unknown name and throws on a null one;
            // here any name, null included, yields a new one-second animation that stays in the
            // data.
            var made = new Animation(animationName, DefaultAnimationDuration);
            animations.Add(made);
            return made;
        }
    }

    public class Slot
    {
        public SlotData data { get; private set; }
        public Skeleton skeleton { get; private set; }
        internal Attachment attachment;
        public float r = 1, g = 1, b = 1, a = 1;

        public Slot(SlotData data, Skeleton skeleton)
        {
            this.data = data;
            this.skeleton = skeleton;
        }

        internal void SetToSetupPose(int slotIndex)
        {
            // Colour resets to white here; Spine copies it from the slot data, which has no colour
            // fields in this stub.
            r = g = b = a = 1;
            attachment = data.attachmentName == null ? null : skeleton.GetAttachment(slotIndex, data.attachmentName);
        }
    }

    public class Skeleton
    {
        public SkeletonData data { get; private set; }
        public ExposedList<Slot> slots = new ExposedList<Slot>();
        Skin skin;
        public float r = 1, g = 1, b = 1, a = 1;

        public Skeleton(SkeletonData data)
        {
            this.data = data;
            foreach (SlotData sd in data.slots)
                slots.Add(new Slot(sd, this));
            SetSlotsToSetupPose();
        }

        public SkeletonData Data { get { return data; } }
        public float R { get { return r; } set { r = value; } }
        public float G { get { return g; } set { g = value; } }
        public float B { get { return b; } set { b = value; } }
        public float A { get { return a; } set { a = value; } }

        public int FindSlotIndex(string slotName)
        {
            return data.FindSlotIndex(slotName);
        }

        /// <summary>Switching from no skin attaches the new skin's setup attachments.</summary>
        public void SetSkin(Skin newSkin)
        {
            // Moving from one skin to another only swaps the reference here; Spine also
            // re-attaches the new skin's counterparts of attachments that came from the old skin.
            if (newSkin != null && skin == null)
            {
                for (int i = 0; i < slots.Count; i++)
                {
                    string name = slots.Items[i].data.attachmentName;
                    if (name == null)
                        continue;
                    Attachment attachment = newSkin.GetAttachment(i, name);
                    if (attachment != null)
                        slots.Items[i].attachment = attachment;
                }
            }
            skin = newSkin;
        }

        internal Attachment GetAttachment(int slotIndex, string attachmentName)
        {
            if (skin != null)
            {
                Attachment found = skin.GetAttachment(slotIndex, attachmentName);
                if (found != null)
                    return found;
            }
            return data.defaultSkin == null ? null : data.defaultSkin.GetAttachment(slotIndex, attachmentName);
        }

        public void SetSlotsToSetupPose()
        {
            for (int i = 0; i < slots.Count; i++)
                slots.Items[i].SetToSetupPose(i);
        }
    }

    public class Skin
    {
        readonly Dictionary<KeyValuePair<int, string>, Attachment> attachments = new Dictionary<KeyValuePair<int, string>, Attachment>();

        public string Name { get; private set; }

        public Skin(string name)
        {
            Name = name;
        }

        public void AddAttachment(int slotIndex, string name, Attachment attachment)
        {
            attachments[new KeyValuePair<int, string>(slotIndex, name)] = attachment;
        }

        public Attachment GetAttachment(int slotIndex, string name)
        {
            Attachment found;
            attachments.TryGetValue(new KeyValuePair<int, string>(slotIndex, name), out found);
            return found;
        }

        public void FindNamesForSlot(int slotIndex, List<string> names)
        {
            foreach (var key in attachments.Keys)
                if (key.Key == slotIndex)
                    names.Add(key.Value);
        }

        public void FindAttachmentsForSlot(int slotIndex, List<Attachment> found)
        {
            foreach (var pair in attachments)
                if (pair.Key.Key == slotIndex)
                    found.Add(pair.Value);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public abstract class Attachment
    {
        public string Name { get; private set; }

        protected Attachment(string name)
        {
            Name = name;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class RegionAttachment : Attachment
    {
        public object RendererObject;
        public float X, Y, ScaleX = 1, ScaleY = 1, Rotation, Width, Height;
        public float RegionOffsetX, RegionOffsetY, RegionWidth, RegionHeight, RegionOriginalWidth, RegionOriginalHeight;
        public float[] UVs = new float[8];
        public float[] Offset = new float[8];

        public RegionAttachment(string name) : base(name)
        {
        }

        /// <summary>Corner texture coordinates, turned a quarter when the region is stored rotated.</summary>
        public void SetUVs(float u, float v, float u2, float v2, bool rotate)
        {
            // A new array replaces UVs here, and UpdateOffset likewise replaces Offset, so an
            // array fetched before the call keeps its old values; Spine fills the existing arrays
            // in place.
            if (rotate)
                UVs = new[] { u2, v2, u, v2, u, v, u2, v };
            else
                UVs = new[] { u, v2, u, v, u2, v, u2, v2 };
        }

        /// <summary>The quad's corners in the bone's space, from size, scale, rotation and the region's trimmed offsets.</summary>
        public void UpdateOffset()
        {
            float regionScaleX = Width / RegionOriginalWidth * ScaleX;
            float regionScaleY = Height / RegionOriginalHeight * ScaleY;
            float localX = -Width / 2 * ScaleX + RegionOffsetX * regionScaleX;
            float localY = -Height / 2 * ScaleY + RegionOffsetY * regionScaleY;
            float localX2 = localX + RegionWidth * regionScaleX;
            float localY2 = localY + RegionHeight * regionScaleY;
            float radians = Rotation * (float)Math.PI / 180;
            float cos = (float)Math.Cos(radians), sin = (float)Math.Sin(radians);
            Offset = new[]
            {
                localX * cos - localY * sin + X, localX * sin + localY * cos + Y,
                localX * cos - localY2 * sin + X, localX * sin + localY2 * cos + Y,
                localX2 * cos - localY2 * sin + X, localX2 * sin + localY2 * cos + Y,
                localX2 * cos - localY * sin + X, localX2 * sin + localY * cos + Y,
            };
        }
    }

    public class MeshAttachment : Attachment
    {
        public object RendererObject;

        public MeshAttachment(string name) : base(name)
        {
        }
    }

    public class SkinnedMeshAttachment : Attachment
    {
        public object RendererObject;

        public SkinnedMeshAttachment(string name) : base(name)
        {
        }
    }
}
