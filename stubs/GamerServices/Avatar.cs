// Stand-in for XNA 3.1's avatar types in Microsoft.Xna.Framework.GamerServices (the console's avatar system is
// not available here; see README "Stand-ins"). A description is random bytes whose first byte carries the body
// type, the renderer is loaded at once and draws nothing, and a preset animation runs for a few seconds with
// every bone at its identity transform.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices
{
    public enum AvatarBodyType
    {
        Female,
        Male
    }

    public enum AvatarAnimationPreset
    {
        Stand0,
        Stand1,
        Stand2,
        Stand3,
        Stand4,
        Stand5,
        Stand6,
        Stand7,
        Clap,
        Wave,
        Celebrate,
        FemaleIdleCheckNails,
        FemaleIdleLookAround,
        FemaleIdleShiftWeight,
        FemaleIdleFixShoe,
        FemaleAngry,
        FemaleConfused,
        FemaleLaugh,
        FemaleCry,
        FemaleShocked,
        FemaleYawn,
        MaleIdleLookAround,
        MaleIdleStretch,
        MaleIdleShiftWeight,
        MaleIdleCheckHand,
        MaleAngry,
        MaleConfused,
        MaleLaugh,
        MaleCry,
        MaleSurprised,
        MaleYawn,
        // Not an XNA preset; the engine plays it among the female idles.
        FemaleIdleGazing
    }

    public class AvatarDescription
    {
        static readonly Random random = new Random();

        public AvatarDescription(byte[] data)
        {
            Description = data;
        }

        public byte[] Description { get; }

        public AvatarBodyType BodyType { get { return (AvatarBodyType)(Description[0] & 1); } }

        public static AvatarDescription CreateRandom()
        {
            return CreateRandom((AvatarBodyType)random.Next(2));
        }

        public static AvatarDescription CreateRandom(AvatarBodyType bodyType)
        {
            // The console's descriptions are 1021 bytes long.
            byte[] data = new byte[1021];
            random.NextBytes(data);
            data[0] = (byte)((data[0] & ~1) | (int)bodyType);
            return new AvatarDescription(data);
        }
    }

    public class AvatarRenderer
    {
        public const int BoneCount = 71;

        public AvatarRenderer(AvatarDescription description, bool useLoadingEffect)
        {
        }

        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }
        public bool IsLoaded { get { return true; } }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }
    }

    public class AvatarAnimation : IAvatarAnimation
    {
        static readonly ReadOnlyCollection<Matrix> identityBones = Array.AsReadOnly(Array.ConvertAll(new Matrix[AvatarRenderer.BoneCount], m => Matrix.Identity));

        public AvatarAnimation(AvatarAnimationPreset preset)
        {
            Length = TimeSpan.FromSeconds(preset <= AvatarAnimationPreset.Stand7 ? 5 : 3);
        }

        public ReadOnlyCollection<Matrix> BoneTransforms { get { return identityBones; } }
        public AvatarExpression Expression { get { return new AvatarExpression(); } }
        public TimeSpan CurrentPosition { get; set; }
        public TimeSpan Length { get; }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            CurrentPosition += elapsedAnimationTime;
            if (CurrentPosition >= Length)
                CurrentPosition = loop ? TimeSpan.FromTicks(CurrentPosition.Ticks % Length.Ticks) : Length;
        }
    }
}
