// Replacement for the XCLNA animation library's animations and controllers (Xclna.Xna.Animation), which no
// package registry serves; written from the engine's calls (see README "Stand-ins").
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Xclna.Xna.Animation
{
    /// <summary>An animation clip: its duration and, per bone name, keyframe transforms by time (ticks).</summary>
    public class AnimationInfo
    {
        public AnimationInfo(long duration, Dictionary<string, SortedList<long, Matrix>> boneKeyframes)
        {
            Duration = duration;
            BoneKeyframes = boneKeyframes;
        }

        internal long Duration { get; private set; }

        internal Dictionary<string, SortedList<long, Matrix>> BoneKeyframes { get; private set; }
    }

    /// <summary>Animation clips by name, kept sorted so they can be read by position.</summary>
    public class AnimationInfoCollection : SortedList<string, AnimationInfo>
    {
    }

    /// <summary>Gives a bone's local transform at the controller's current time.</summary>
    public interface IAnimationController
    {
        Matrix GetCurrentBoneTransform(BonePose pose);
    }

    /// <summary>
    /// Plays one clip: keeps its time (ticks) while enabled, scaled by SpeedFactor, and raises AnimationEnded
    /// on reaching the end, then wraps when looping or stays at the end. It adds itself to the game's components.
    /// </summary>
    public class AnimationController : GameComponent, IAnimationController
    {
        private readonly AnimationInfo animation;

        public AnimationController(Game game, AnimationInfo animation)
            : base(game)
        {
            this.animation = animation;
            SpeedFactor = 1;
            game.Components.Add(this);
        }

        public event EventHandler AnimationEnded;

        public bool IsLooping { get; set; }

        public double SpeedFactor { get; set; }

        public long ElapsedTime { get; set; }

        public long Duration
        {
            get { return animation.Duration; }
        }

        public override void Update(GameTime gameTime)
        {
            ElapsedTime += (long)(gameTime.ElapsedGameTime.Ticks * SpeedFactor);
            if (ElapsedTime < Duration)
                return;
            ElapsedTime = IsLooping ? ElapsedTime % Duration : Duration;
            if (AnimationEnded != null)
                AnimationEnded(this, EventArgs.Empty);
        }

        /// <summary>The latest keyframe at or before the current time; the bone's own transform if none.</summary>
        public Matrix GetCurrentBoneTransform(BonePose pose)
        {
            Matrix transform = pose.Bone.Transform;
            SortedList<long, Matrix> keyframes;
            if (animation.BoneKeyframes.TryGetValue(pose.Bone.Name, out keyframes))
                for (int i = 0; i < keyframes.Count && keyframes.Keys[i] <= ElapsedTime; i++)
                    transform = keyframes.Values[i];
            return transform;
        }
    }
}
