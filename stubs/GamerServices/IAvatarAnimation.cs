// Stand-in for XNA 3.1's Microsoft.Xna.Framework.GamerServices avatar animation contract (the console's
// avatar system is not available here; see README "Stand-ins").
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    /// <summary>Face parts of an avatar at one moment of an animation.</summary>
    public struct AvatarExpression
    {
    }

    /// <summary>An animation that gives the 71 bone transforms of an avatar at its current position.</summary>
    public interface IAvatarAnimation
    {
        ReadOnlyCollection<Matrix> BoneTransforms { get; }
        AvatarExpression Expression { get; }
        TimeSpan CurrentPosition { get; set; }
        TimeSpan Length { get; }
        void Update(TimeSpan elapsedAnimationTime, bool loop);
    }
}
