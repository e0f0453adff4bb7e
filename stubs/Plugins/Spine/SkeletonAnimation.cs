// Stand-in for the Spine runtime's Unity components: the skeleton data asset, the renderer and
// animation components, and the bone helpers. They keep what is set, draw nothing, and move the
// animation state each frame by the frame's time. They sit in Spine.Unity; most game files name
// them without the namespace, so each of those has a global subclass, which is the one to add.
using Spine;
using UnityEngine;

namespace Spine.Unity
{
    public class AtlasAsset : ScriptableObject
    {
        Atlas atlas;

        /// <summary>The atlas; empty unless one was given.</summary>
        public Atlas GetAtlas()
        {
            if (atlas == null)
                atlas = new Atlas(new System.Collections.Generic.List<AtlasPage>(), new System.Collections.Generic.List<AtlasRegion>());
            return atlas;
        }
    }

    public class SkeletonDataAsset : ScriptableObject
    {
        public AtlasAsset[] atlasAssets;
        SkeletonData skeletonData;
        AnimationStateData stateData;

        /// <summary>The skeleton's data: empty unless filled, since no art is loaded.</summary>
        public SkeletonData GetSkeletonData(bool quiet)
        {
            if (skeletonData == null)
                skeletonData = new SkeletonData { name = name };
            return skeletonData;
        }

        public AnimationStateData GetAnimationStateData()
        {
            if (stateData == null)
                stateData = new AnimationStateData(GetSkeletonData(true));
            return stateData;
        }
    }

    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;

        Skeleton currentSkeleton;

        public Skeleton skeleton
        {
            get
            {
                if (currentSkeleton == null)
                    Reset();
                return currentSkeleton;
            }
        }

        public Skeleton Skeleton
        {
            get { return skeleton; }
        }

        /// <summary>A component made without a data asset gets an empty one with one empty atlas.</summary>
        protected SkeletonDataAsset dataAsset()
        {
            if (skeletonDataAsset == null)
            {
                skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
                skeletonDataAsset.name = name;
                skeletonDataAsset.atlasAssets = new[] { ScriptableObject.CreateInstance<AtlasAsset>() };
            }
            return skeletonDataAsset;
        }

        /// <summary>Builds the skeleton anew from the data asset.</summary>
        public virtual void Reset()
        {
            currentSkeleton = new Skeleton(dataAsset().GetSkeletonData(false));
        }

        public virtual void Awake()
        {
            if (currentSkeleton == null)
                Reset();
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1;
        public bool loop;
        string _animationName;

        Spine.AnimationState currentState;

        public Spine.AnimationState state
        {
            get
            {
                if (currentState == null)
                    Reset();
                return currentState;
            }
        }

        /// <summary>The animation on track 0; setting it plays that animation, looping as loop says.</summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = currentState == null ? null : currentState.GetCurrent(0);
                return entry == null ? _animationName : entry.Animation.Name;
            }
            set
            {
                _animationName = value;
                if (string.IsNullOrEmpty(value))
                    state.ClearTrack(0);
                else
                    state.SetAnimation(0, value, loop);
            }
        }

        public override void Reset()
        {
            base.Reset();
            currentState = new Spine.AnimationState(dataAsset().GetAnimationStateData());
            if (!string.IsNullOrEmpty(_animationName))
                currentState.SetAnimation(0, _animationName, loop);
        }

        public virtual void Update()
        {
            Update(Time.deltaTime);
        }

        public virtual void Update(float deltaTime)
        {
            state.Update(deltaTime * timeScale);
        }
    }

    /// <summary>Keeps the bone to follow; the skeleton has no bones, so the object stays where it is.</summary>
    public class BoneFollower : MonoBehaviour
    {
        public SkeletonRenderer skeletonRenderer;
        public string boneName;
        public bool followZPosition = true;
        public bool followBoneRotation = true;

        public void Reset()
        {
        }
    }

    public class SkeletonUtilityBone : MonoBehaviour
    {
        public string boneName;
    }
}

public class SkeletonRenderer : Spine.Unity.SkeletonRenderer
{
}

public class SkeletonAnimation : Spine.Unity.SkeletonAnimation
{
}

public class BoneFollower : Spine.Unity.BoneFollower
{
}

public class SkeletonUtilityBone : Spine.Unity.SkeletonUtilityBone
{
}
