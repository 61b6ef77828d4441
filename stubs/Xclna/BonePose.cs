// Replacement for the XCLNA animation library's bone poses (Xclna.Xna.Animation), which no package registry
// serves; written from the engine's calls (see README "Stand-ins").
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Graphics;

namespace Xclna.Xna.Animation
{
    /// <summary>One bone of an animated model and the controller that moves it.</summary>
    public class BonePose
    {
        internal BonePose(ModelBone bone)
        {
            Bone = bone;
        }

        internal ModelBone Bone { get; private set; }

        public int Index
        {
            get { return Bone.Index; }
        }

        public IAnimationController CurrentController { get; set; }

        public IAnimationController CurrentBlendController { get; set; }
    }

    /// <summary>The bone poses of a model in bone order, also found by bone name.</summary>
    public class BonePoseCollection : ReadOnlyCollection<BonePose>
    {
        internal BonePoseCollection(IList<BonePose> poses)
            : base(poses)
        {
        }

        public BonePose this[string boneName]
        {
            get
            {
                foreach (BonePose pose in this)
                    if (pose.Bone.Name == boneName)
                        return pose;
                throw new KeyNotFoundException(boneName);
            }
        }
    }
}
