// Stands in for the Spine runtime (Spine, Spine.Unity): skeletons whose animations play on the simulated clock.
using System;
using UnityEngine;

namespace Spine
{
    public class Skeleton { }
    public class Skin { }
    public class Event { }
    public class AtlasPage { }
    public class RegionAttachment { }
    public class MeshAttachment { }
    public class SkinnedMeshAttachment { }
    public class BoundingBoxAttachment { }

    // The animation playing on track 0, lasting the skeleton's `duration` of game time; Complete fires
    // at the end of each loop with the number of loops done (a non-looping animation ends after one).
    public class AnimationState
    {
        public delegate void CompleteDelegate(AnimationState state, int trackIndex, int loopCount);
        public event CompleteDelegate Complete;

        internal bool playing, loop;
        float time;
        int loops, starts;

        internal void Start(bool loop) { playing = true; this.loop = loop; time = 0; loops = 0; starts++; }

        internal void Update(float dt, float duration)
        {
            if (!playing) return;
            time += dt;
            while (playing && time >= duration - 1e-4f)
            {
                time -= duration;
                loops++;
                if (!loop) playing = false;
                int s = starts;
                Complete?.Invoke(this, 0, loops);
                if (s != starts) return;
            }
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : UnityEngine.Object { }

    // Setting AnimationName to another name starts it from its beginning, with `loop`; Reset starts the
    // current one again. There is no art, so the data asset and skin only keep what they are set to.
    // The state (and its Complete listeners) lives as long as the component.
    // `duration` is not Spine's: it stands for the length the art would give, set by the start where 1 s will not do.
    public class SkeletonAnimation : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string initialSkinName;
        public bool loop;
        public float duration = 1;
        [SerializeField] string animationName;
        [NonSerialized] readonly AnimationState st = new AnimationState();

        public AnimationState state => st;

        public string AnimationName
        {
            get => animationName;
            set { if (value == animationName) return; animationName = value; Play(); }
        }

        public void Reset() { Play(); }

        void Play() { if (!string.IsNullOrEmpty(animationName)) st.Start(loop); else st.playing = false; }

        void Awake() { if (!st.playing) Play(); }

        void Update() { st.Update(Time.deltaTime, duration); }
    }
}
