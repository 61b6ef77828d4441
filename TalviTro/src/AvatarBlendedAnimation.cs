using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace TalviTro
{
    /// <summary>
    /// Plays one avatar animation at a time. Play starts the new animation from its beginning, and
    /// for BlendTime its bones are blended in from the pose shown when it was started, so the avatar
    /// does not jump between animations.
    /// </summary>
    public class AvatarBlendedAnimation
    {
        private static readonly TimeSpan BlendTime = TimeSpan.FromSeconds(0.25);

        private AvatarAnimation animation;
        private TimeSpan blendPosition;
        private Matrix[] blendFromBones;
        private AvatarExpression blendFromExpression;
        private Matrix[] bones;

        /// <summary>
        /// The blended bones; the collection stays the same and its values change at each update.
        /// </summary>
        public ReadOnlyCollection<Matrix> BoneTransforms { get; private set; }

        /// <summary>
        /// Expressions cannot be mixed, so the old one is kept for the first half of the blend.
        /// </summary>
        public AvatarExpression Expression
        {
            get { return blendPosition < BlendTime / 2 ? blendFromExpression : animation.Expression; }
        }

        public AvatarBlendedAnimation(AvatarAnimation startAnimation)
        {
            animation = startAnimation;
            blendPosition = BlendTime;
            bones = new Matrix[startAnimation.BoneTransforms.Count];
            blendFromBones = new Matrix[bones.Length];
            BoneTransforms = new ReadOnlyCollection<Matrix>(bones);
            Blend();
        }

        public void Play(ref AvatarAnimation newAnimation)
        {
            bones.CopyTo(blendFromBones, 0);
            blendFromExpression = Expression;
            animation = newAnimation;
            animation.CurrentPosition = TimeSpan.Zero;
            blendPosition = TimeSpan.Zero;
            Blend();
        }

        /// <summary>
        /// Blends from a custom animation's pose instead, after Play has started the next animation.
        /// </summary>
        public void SetBlendFromCustom(IList<Matrix> customBones)
        {
            customBones.CopyTo(blendFromBones, 0);
            blendFromExpression = new AvatarExpression();
            Blend();
        }

        /// <summary>
        /// False once the animation has reached its end, as it does not loop.
        /// </summary>
        public bool IsAnimating()
        {
            return animation.CurrentPosition < animation.Length;
        }

        /// <summary>
        /// Ends the animation and any blend; the bones hold the animation's last pose.
        /// </summary>
        public void Stop()
        {
            animation.CurrentPosition = animation.Length;
            blendPosition = BlendTime;
            Blend();
        }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            animation.Update(elapsedAnimationTime, loop);
            if (blendPosition < BlendTime)
                blendPosition += elapsedAnimationTime;
            Blend();
        }

        /// <summary>
        /// Each bone's rotation is slerped and its translation lerped from the old pose to the
        /// animation's.
        /// </summary>
        private void Blend()
        {
            float amount = (float)Math.Min(1.0, blendPosition.TotalSeconds / BlendTime.TotalSeconds);
            for (int i = 0; i < bones.Length; i++)
            {
                Matrix to = animation.BoneTransforms[i];
                if (amount >= 1.0f)
                {
                    bones[i] = to;
                    continue;
                }
                bones[i] = Matrix.CreateFromQuaternion(Quaternion.Slerp(Quaternion.CreateFromRotationMatrix(blendFromBones[i]), Quaternion.CreateFromRotationMatrix(to), amount));
                bones[i].Translation = Vector3.Lerp(blendFromBones[i].Translation, to.Translation, amount);
            }
        }
    }
}
