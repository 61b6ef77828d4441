// Replacement for the custom avatar animation library's content reader, which no package registry serves.
//
// File layout (little-endian), as the content generator writes it:
//   XNB header: 'X' 'N' 'B' 'w', version 5, flags 0, int32 file size;
//   7-bit 1 type reader: string "CustomAvatarAnimation.CustomAvatarAnimationDataReader, Stubs", int32 version 0;
//   7-bit 0 shared resources; 7-bit reader index 1; then the payload:
//   string Name (BinaryWriter string), int64 LengthTicks, int32 KeyframeCount, then per keyframe in time order
//   int32 Bone (0..70), int64 TimeTicks, Matrix Transform (16 floats, M11 M12 ... M44).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace CustomAvatarAnimation
{
    public class CustomAvatarAnimationDataReader : ContentTypeReader<CustomAvatarAnimationData>
    {
        protected override CustomAvatarAnimationData Read(ContentReader input, CustomAvatarAnimationData existingInstance)
        {
            string name = input.ReadString();
            TimeSpan length = TimeSpan.FromTicks(input.ReadInt64());
            int count = input.ReadInt32();
            List<Keyframe> keyframes = new List<Keyframe>(count);
            for (int i = 0; i < count; i++)
                keyframes.Add(new Keyframe(input.ReadInt32(), TimeSpan.FromTicks(input.ReadInt64()), input.ReadMatrix()));
            return new CustomAvatarAnimationData(name, length, keyframes);
        }
    }
}
