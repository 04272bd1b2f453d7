// Stand-in for the Spine runtime (Spine, Spine.Unity): a skeleton whose slots are made on first
// lookup and keep their colours, and an animation state whose tracks advance with game time x
// timeScale. Every animation lasts one second. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Slot
    {
        public readonly string name;
        public float r = 1, g = 1, b = 1, a = 1;
        internal Slot(string name) { this.name = name; }
        public void SetColor(Color c) { r = c.r; g = c.g; b = c.b; a = c.a; }
    }

    public class Skeleton
    {
        readonly Dictionary<string, Slot> slots = new Dictionary<string, Slot>();
        public float r = 1, g = 1, b = 1, a = 1;
        public string SkinName { get; private set; }

        public Slot FindSlot(string name)
        {
            if (!slots.TryGetValue(name, out Slot slot)) slots[name] = slot = new Slot(name);
            return slot;
        }

        public void SetSkin(string skinName) { SkinName = skinName; SetSlotsToSetupPose(); }
        public void SetToSetupPose() { SetSlotsToSetupPose(); }
        public void SetSlotsToSetupPose() { foreach (Slot s in slots.Values) s.SetColor(Color.white); }
        public void SetColor(Color c) { r = c.r; g = c.g; b = c.b; a = c.a; }
    }

    public class Animation
    {
        public string Name { get; internal set; }
        public float Duration { get { return 1f; } }
    }

    public class TrackEntry
    {
        public Animation Animation { get; internal set; }
        public bool Loop { get; internal set; }
        public float TrackTime { get; set; }
        public bool IsComplete { get { return TrackTime >= Animation.Duration; } }
    }

    public class AnimationState
    {
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            TrackEntry entry = new TrackEntry { Animation = new Animation { Name = animationName }, Loop = loop };
            tracks[trackIndex] = entry;
            return entry;
        }

        public TrackEntry GetCurrent(int trackIndex) { tracks.TryGetValue(trackIndex, out TrackEntry e); return e; }
        public void ClearTracks() { tracks.Clear(); }

        internal void Update(float delta)
        {
            foreach (TrackEntry e in tracks.Values) e.TrackTime += delta;
        }
    }
}

namespace Spine.Unity
{
    /// <summary>What the world animation and the UI graphic share: a skeleton and an animation
    /// state that advances while the component is enabled.</summary>
    public class SkeletonRenderer : MonoBehaviour
    {
        public float timeScale = 1f;
        [NonSerialized] Skeleton skeleton;
        [NonSerialized] AnimationState animationState;

        public Skeleton Skeleton { get { return skeleton ?? (skeleton = new Skeleton()); } }
        public AnimationState AnimationState { get { return animationState ?? (animationState = new AnimationState()); } }

        void Update() { AnimationState.Update(Time.deltaTime * timeScale); }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public AnimationState state { get { return AnimationState; } }

        public string AnimationName
        {
            get { TrackEntry e = state.GetCurrent(0); return e == null ? null : e.Animation.Name; }
        }
    }

    public class SkeletonGraphic : SkeletonRenderer { }
}
