// Writes Effects/MaterialShader30.xnb, a blank stand-in for the engine's multi-light material shader: an MGFX
// (version 10, OpenGL) effect in plain GLSL that draws texture × material colour, lit by the ambient colour. It
// declares every parameter the engine sets (with the classes its values need) and the eight-light array, and every
// technique it looks up, all one pass of the same two shaders; the alpha techniques blend by source alpha.
using System.IO;
using System.Text;

namespace ContentGen
{
    static class MaterialEffect
    {
        const string Prelude = "#ifdef GL_ES\nprecision highp float;\nprecision mediump int;\n#endif\n";

        // WorldViewProj's four registers (its columns) make a matrix that the row vector multiplies, as in XNA.
        const string VertexShader = Prelude +
            "uniform vec4 vs_uniforms_vec4[4];\nuniform vec4 posFixup;\nattribute vec4 vs_v0;\nattribute vec4 vs_v1;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n" +
            "gl_Position = vs_v0 * mat4(vs_uniforms_vec4[0], vs_uniforms_vec4[1], vs_uniforms_vec4[2], vs_uniforms_vec4[3]);\n" +
            "vTexCoord0 = vs_v1;\n" +
            "gl_Position.y = gl_Position.y * posFixup.y;\ngl_Position.xy += posFixup.zw * gl_Position.ww;\ngl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n}\n";

        // Register 0 is materialColor, register 1 ambientLightColor.
        const string PixelShader = Prelude +
            "uniform vec4 ps_uniforms_vec4[2];\nuniform sampler2D ps_s0;\nvarying vec4 vTexCoord0;\n" +
            "void main()\n{\n" +
            "gl_FragColor = texture2D(ps_s0, vTexCoord0.xy) * ps_uniforms_vec4[0] * vec4(ps_uniforms_vec4[1].xyz, 1.0);\n}\n";

        // Name and rows × columns of float (0 × 0: a Texture2D). The first four are the ones the shaders use.
        const string Parameters = "WorldViewProj 44 materialColor 14 ambientLightColor 14 diffuseTexture 00 World 44 view 44 " +
            "projection 44 cameraPosition 13 EmmisiveLightColor 14 numLights 11 OtherTexture 00 specularPower 11 " +
            "specularIntensity 11 specularTexEnabled 11 fogAltitudeScale 11 fogColor 14 fogFar 11 fogNear 11 fogThinning 11 " +
            "FogEnable 11 shadowMap 00 shadowTexTransform 44 worldInverseTransposeMatrix 44 ShadowMapLightPosition 13 " +
            "worldViewProjLight 44 GrassFadeStart 11 GrassFadeStop 11 shadowMap2 00";
        const string LightMembers = "color 14 position 14 falloff 11 range 11 IsDirectional 11 direction 14 theta 11 phi 11";

        static readonly string[] Techniques = { "MultipleLights", "MultipleLights_Bumped", "MultipleLightsShadowed",
            "MultipleLights_Bumped_Shadowed", "MultipleLightsAlphaSimple", "MultipleLightsAlpha", "MultipleLightsAlpha_Shadowed",
            "MultipleLightsAlphaBumped", "GenerateShadowMap20", "GenerateShadowMapPass2" };

        public static void Write(string contentDir)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("MGFX"));
            w.Write((byte)10);
            w.Write((byte)0); // OpenGL
            w.Write(0x4D533330); // the device's effect cache key: any value no other effect has

            // Constant buffers: the vertex shader's (WorldViewProj) and the pixel shader's (the two colours).
            w.Write(2);
            w.Write("vs_uniforms_vec4");
            w.Write((short)64);
            w.Write(1);
            w.Write(0);
            w.Write((ushort)0);
            w.Write("ps_uniforms_vec4");
            w.Write((short)32);
            w.Write(2);
            w.Write(1);
            w.Write((ushort)0);
            w.Write(2);
            w.Write((ushort)16);

            // Shaders: 0 the vertex shader (position, texture coordinate), 1 the pixel shader (diffuseTexture's sampler).
            w.Write(2);
            w.Write(true);
            w.Write(VertexShader.Length);
            w.Write(Encoding.ASCII.GetBytes(VertexShader));
            w.Write((byte)0);
            w.Write((byte)1);
            w.Write((byte)0);
            w.Write((byte)2);
            foreach (string attribute in new[] { "vs_v0", "vs_v1" })
            {
                w.Write(attribute);
                w.Write((byte)(attribute == "vs_v0" ? 0 : 2)); // VertexElementUsage Position, TextureCoordinate
                w.Write((byte)0);
                w.Write((short)0);
            }
            w.Write(false);
            w.Write(PixelShader.Length);
            w.Write(Encoding.ASCII.GetBytes(PixelShader));
            w.Write((byte)1);
            w.Write(new byte[] { 0, 0, 0, 0 }); // 2D, texture and sampler slot 0, the device's sampler state
            w.Write("ps_s0");
            w.Write((byte)3);
            w.Write((byte)1);
            w.Write((byte)1);
            w.Write((byte)0);

            // Parameters, then "lights": an array of eight structs of the light members.
            string[] parameter = Parameters.Split(' '), member = LightMembers.Split(' ');
            w.Write(parameter.Length / 2 + 1);
            for (int i = 0; i < parameter.Length; i += 2)
                WriteParameter(w, parameter[i], parameter[i + 1]);
            WriteHead(w, 4, 0, "lights", 0, 0); // Struct, Void
            w.Write(8);
            for (int i = 0; i < 8; i++)
            {
                WriteHead(w, 4, 0, "", 0, 0);
                w.Write(0);
                w.Write(member.Length / 2);
                for (int m = 0; m < member.Length; m += 2)
                    WriteParameter(w, member[m], member[m + 1]);
            }
            w.Write(0);

            w.Write(Techniques.Length);
            foreach (string technique in Techniques)
            {
                w.Write(technique);
                w.Write(0);
                w.Write(1);
                w.Write("P0");
                w.Write(0);
                w.Write(0);
                w.Write(1);
                w.Write(technique.Contains("Alpha"));
                // Blend state: Add, InverseSourceAlpha, SourceAlpha for alpha and colour, blend factor white, all channels.
                if (technique.Contains("Alpha"))
                    w.Write(new byte[] { 0, 5, 4, 255, 255, 255, 255, 0, 5, 4, 15, 15, 15, 15, 255, 255, 255, 255 });
                w.Write(false);
                w.Write(false);
            }
            w.Write(Encoding.ASCII.GetBytes("MGFX"));

            // An XNB file holding it, read by EffectReader.
            byte[] effect = stream.ToArray();
            stream = new MemoryStream();
            w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("XNBd"));
            w.Write((byte)5);
            w.Write((byte)0);
            w.Write(0);
            w.Write((byte)1);
            w.Write("Microsoft.Xna.Framework.Content.EffectReader");
            w.Write(0);
            w.Write((byte)0);
            w.Write((byte)1);
            w.Write(effect.Length);
            w.Write(effect);
            w.Seek(6, SeekOrigin.Begin);
            w.Write((int)stream.Length);
            Directory.CreateDirectory(Path.Combine(contentDir, "Effects"));
            File.WriteAllBytes(Path.Combine(contentDir, "Effects", "MaterialShader30.xnb"), stream.ToArray());
        }

        // A float scalar, vector or matrix with zero data, or (0 × 0) a Texture2D.
        static void WriteParameter(BinaryWriter w, string name, string size)
        {
            int rows = size[0] - '0', columns = size[1] - '0';
            // Object, Matrix, Vector or Scalar; Texture2D or Single.
            WriteHead(w, rows == 0 ? 3 : rows > 1 ? 2 : columns > 1 ? 1 : 0, rows == 0 ? 7 : 3, name, rows, columns);
            w.Write(0);
            w.Write(0);
            for (int i = 0; i < rows * columns; i++)
                w.Write(0f);
        }

        // Class, type, name, no semantic, no annotations, rows and columns; the element and member lists follow.
        static void WriteHead(BinaryWriter w, int parameterClass, int type, string name, int rows, int columns)
        {
            w.Write((byte)parameterClass);
            w.Write((byte)type);
            w.Write(name);
            w.Write("");
            w.Write(0);
            w.Write((byte)rows);
            w.Write((byte)columns);
        }
    }
}
