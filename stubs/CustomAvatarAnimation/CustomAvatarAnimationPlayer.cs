// Replacement for the custom avatar animation library's player, which no package registry serves; written
// from the engine's calls (see README "Stand-ins").
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// Plays keyframes on the 71 avatar bones: each bone takes the transform of its latest keyframe at or
    /// before the current position, identity before any.
    /// </summary>
    public class CustomAvatarAnimationPlayer : IAvatarAnimation
    {
        private const int BoneCount = 71;

        private readonly TimeSpan length;
        private readonly List<Keyframe> keyframes;
        private readonly Matrix[] boneTransforms = new Matrix[BoneCount];
        private TimeSpan currentPosition;

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<Keyframe> keyframes)
        {
            this.length = length;
            this.keyframes = keyframes;
            BoneTransforms = new ReadOnlyCollection<Matrix>(boneTransforms);
            CurrentPosition = TimeSpan.Zero;
        }

        public ReadOnlyCollection<Matrix> BoneTransforms { get; private set; }

        public AvatarExpression Expression
        {
            get { return new AvatarExpression(); }
        }

        public TimeSpan Length
        {
            get { return length; }
        }

        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set
            {
                currentPosition = value;
                for (int i = 0; i < BoneCount; i++)
                    boneTransforms[i] = Matrix.Identity;
                // Keyframes are in time order, so a later one overwrites an earlier one of the same bone.
                foreach (Keyframe keyframe in keyframes)
                {
                    if (keyframe.Time > currentPosition)
                        break;
                    boneTransforms[keyframe.Bone] = keyframe.Transform;
                }
            }
        }

        /// <summary>Moves the position on; at the end it wraps when looping, else it stays at Length.</summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan position = currentPosition + elapsedAnimationTime;
            if (position >= length)
                position = loop ? TimeSpan.FromTicks(position.Ticks % length.Ticks) : length;
            CurrentPosition = position;
        }
    }
}
