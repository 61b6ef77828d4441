// Replacement for the XCLNA animation library's ModelAnimator (Xclna.Xna.Animation), which no package
// registry serves; written from the engine's calls (see README "Stand-ins").
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Xclna.Xna.Animation
{
    /// <summary>
    /// Poses a model's bones from the controllers set on its bone poses (a bone without one keeps its own
    /// transform) and draws the model with the resulting matrix palette. It adds itself to the game's
    /// components.
    /// </summary>
    public class ModelAnimator : DrawableGameComponent
    {
        private readonly Model model;
        private readonly Matrix[] absoluteTransforms;
        private readonly Matrix[] inverseBindTransforms;
        private readonly Matrix[] palette;

        public ModelAnimator(Game game, Model model)
            : base(game)
        {
            this.model = model;
            BonePose[] poses = new BonePose[model.Bones.Count];
            foreach (ModelBone bone in model.Bones)
                poses[bone.Index] = new BonePose(bone);
            BonePoses = new BonePoseCollection(poses);
            Animations = new AnimationInfoCollection();
            World = Matrix.Identity;

            absoluteTransforms = new Matrix[poses.Length];
            inverseBindTransforms = new Matrix[poses.Length];
            palette = new Matrix[poses.Length];
            model.CopyAbsoluteBoneTransformsTo(absoluteTransforms);
            for (int i = 0; i < poses.Length; i++)
                inverseBindTransforms[i] = Matrix.Invert(absoluteTransforms[i]);
            game.Components.Add(this);
        }

        public AnimationInfoCollection Animations { get; private set; }

        public BonePoseCollection BonePoses { get; private set; }

        public Matrix World { get; set; }

        /// <summary>The bone's posed transform relative to the model (multiply by World for the scene).</summary>
        public Matrix GetAbsoluteTransform(int boneIndex)
        {
            return absoluteTransforms[boneIndex];
        }

        public override void Update(GameTime gameTime)
        {
            // Bones are stored parents first, so a parent's transform is ready before its children's.
            foreach (BonePose pose in BonePoses)
            {
                Matrix local = pose.CurrentController == null ? pose.Bone.Transform
                    : pose.CurrentController.GetCurrentBoneTransform(pose);
                absoluteTransforms[pose.Index] = pose.Bone.Parent == null ? local
                    : local * absoluteTransforms[pose.Bone.Parent.Index];
            }
        }

        public override void Draw(GameTime gameTime)
        {
            for (int i = 0; i < palette.Length; i++)
                palette[i] = inverseBindTransforms[i] * absoluteTransforms[i];
            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (Effect effect in mesh.Effects)
                {
                    effect.Parameters["World"].SetValue(World);
                    effect.Parameters["MatrixPalette"].SetValue(palette);
                }
                mesh.Draw();
            }
        }
    }
}
