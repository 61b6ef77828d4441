// Writes a blank placeholder for every content asset named in a list (assets.txt) as MonoGame .xnb files:
// flat-colour textures, DejaVu Sans sprite fonts, box models and custom avatar animations.
// Usage: ContentGen <list> <content folder>
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using StbTrueTypeSharp;

namespace ContentGen
{
    /// <summary>
    /// Reads the list line by line and sends each entry to its writer. Every .xnb file goes through
    /// WriteXnb, while effect and cue lines are handed to MaterialEffect and XactAudio.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// WriteFont reads this absolute path for every font line, so font entries throw where the
        /// file is absent.
        /// </summary>
        const string FontFile = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
        const string Xna = "Microsoft.Xna.Framework.Content.";

        static void Main(string[] args)
        {
            // Cue names are gathered across the whole list and written once after the loop, so one
            // sound bank holds every cue. XactAudio.Write runs even when the list has no cue
            // lines.
            List<string> cueNames = new List<string>();
            foreach (string line in File.ReadAllLines(args[0]))
            {
                // A line of only spaces is not skipped; it throws when field[2] is read.
                if (line.Length == 0 || line[0] == '#')
                    continue;
                // Splits into at most three parts (kind, parameter, name), so the name keeps any
                // spaces. For example, "texture 64x32 Cards\\Card Back" gives the name
                // "Cards\\Card Back".
                string[] field = line.Split(' ', 3);
                string name = field[2];
                // Only the output path swaps backslashes for '/'. The name itself keeps them,
                // because WriteModel counts them and WriteAnimation cuts at the last one.
                string path = Path.Combine(args[1], name.Replace('\\', '/') + ".xnb");
                switch (field[0])
                {
                    case "texture": WriteTexture(path, field[1], name); break;
                    case "font": WriteFont(path, Number(field[1])); break;
                    case "model": WriteModel(path, field[1], name); break;
                    case "animation": WriteAnimation(path, Number(field[1]), name); break;
                    // Gets only the content folder; the parameter and name on an effect line are
                    // ignored, and each effect line calls it again.
                    case "effect": MaterialEffect.Write(args[1]); break;
                    case "cue": cueNames.Add(name); break;
                    default: throw new InvalidDataException(line);
                }
            }
            XactAudio.Write(args[1], cueNames);
        }

        /// <summary>
        /// The invariant culture makes "1.5" parse the same whatever the machine's locale.
        /// </summary>
        static float Number(string text)
        {
            return float.Parse(text, CultureInfo.InvariantCulture);
        }

        // An uncompressed XNB file: header, type readers, the number of shared resources, then the primary
        // object (reader 1), whose payload and any shared resources after it the body writes.
        static void WriteXnb(string path, string[] readers, int sharedCount, Action<BinaryWriter> body)
        {
            // Built in memory because the total file size at offset 6 is only known after the body
            // is written.
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("XNBd"));
            // Format version 5 and flags 0 (no compression), then a size placeholder that is
            // patched below.
            w.Write((byte)5);
            w.Write((byte)0);
            w.Write(0);
            w.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                w.Write(reader);
                // Each reader name is length-prefixed and followed by its version, 0.
                w.Write(0);
            }
            w.Write7BitEncodedInt(sharedCount);
            w.Write7BitEncodedInt(1);
            body(w);
            // Offset 6 follows the four magic bytes, the version byte and the flags byte. The
            // length covers the whole file, header included.
            w.Seek(6, SeekOrigin.Begin);
            w.Write((int)stream.Length);
            // Creates any subfolders a name like "Sprites\\Cards\\Back" needs.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, stream.ToArray());
        }

        static void WriteTexture2D(BinaryWriter w, int width, int height, byte[] pixels)
        {
            w.Write(0); // SurfaceFormat.Color
            w.Write(width);
            w.Write(height);
            // One mip level, followed by its byte size, which must equal width * height * 4.
            w.Write(1);
            w.Write(pixels.Length);
            w.Write(pixels);
        }

        static void WriteIdentity(BinaryWriter w)
        {
            // Of the 16 row-major floats, indices 0, 5, 10 and 15 form the diagonal.
            for (int i = 0; i < 16; i++)
                w.Write(i % 5 == 0 ? 1f : 0f);
        }

        // Size "WxH", optionally "#RRGGBBAA"; without it a mid-tone colour from the name's FNV-1a hash, the same
        // on every build. Stored with straight (not premultiplied) alpha, as XNA 3.1's sprite blending expects.
        static void WriteTexture(string path, string size, string name)
        {
            string[] part = size.Split('#');
            int width = int.Parse(part[0].Split('x')[0]), height = int.Parse(part[0].Split('x')[1]);
            // FNV-1a over the name's UTF-16 char values; it relies on uint multiplication wrapping
            // modulo 2^32.
            uint rgba = 2166136261;
            foreach (char c in name)
                rgba = (rgba ^ c) * 16777619;
            // The mask keeps each RGB byte at 0-127 and clears alpha. Adding 0x404040FF lifts each
            // channel to 64-191 with no carry and sets alpha to 255. For example, a hash of
            // 0xFFFFFFFF gives 0xBFBFBFFF.
            rgba = part.Length > 1 ? uint.Parse(part[1], NumberStyles.HexNumber) : (rgba & 0x7F7F7F00) + 0x404040FF;
            // Red comes from the most significant byte, so the pixel bytes run R, G, B, A.
            byte[] colour = { (byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba };
            byte[] pixels = new byte[width * height * 4];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = colour[i % 4];
            WriteXnb(path, new[] { Xna + "Texture2DReader" }, 0, w => WriteTexture2D(w, width, height, pixels));
        }

        // Printable ASCII (32-126) of DejaVu Sans at the given point size (at 96 dpi, as XNA's font processor),
        // white glyphs with straight alpha (the coverage) in one texture.
        static unsafe void WriteFont(string path, float points)
        {
            // The 95 characters are codes 32 through 126.
            const int AtlasWidth = 512, Count = 95;
            StbTrueType.stbtt_fontinfo font = StbTrueType.CreateFont(File.ReadAllBytes(FontFile), 0);
            // Converts points to pixels at 96 dpi; for example, 12 pt gives a 16-pixel em.
            float scale = StbTrueType.stbtt_ScaleForMappingEmToPixels(font, points * 96 / 72);
            int ascent, descent, lineGap;
            StbTrueType.stbtt_GetFontVMetrics(font, &ascent, &descent, &lineGap);
            // The bitmap box's y0 is negative above the baseline, so baseline + y0 is the glyph
            // top measured down from the line top.
            int baseline = (int)Math.Ceiling(ascent * scale);
            int lineSpacing = (int)Math.Ceiling((ascent - descent + lineGap) * scale);
            // Per glyph: X, Y, width, height in the texture, left bearing, top below the line's top, advance (font units).
            int[][] glyphs = new int[Count][];
            // Shelf packing: glyphs go left to right with a 1-pixel gap, and a new row starts
            // below the tallest glyph of the last one.
            int penX = 0, penY = 0, rowHeight = 0;
            for (int c = 32; c < 32 + Count; c++)
            {
                int x0, y0, x1, y1, advance, bearing;
                StbTrueType.stbtt_GetCodepointBitmapBox(font, c, scale, scale, &x0, &y0, &x1, &y1);
                StbTrueType.stbtt_GetCodepointHMetrics(font, c, &advance, &bearing);
                if (penX + x1 - x0 > AtlasWidth)
                {
                    penX = 0;
                    penY += rowHeight + 1;
                    rowHeight = 0;
                }
                glyphs[c - 32] = new[] { penX, penY, x1 - x0, y1 - y0, x0, baseline + y0, advance };
                penX += x1 - x0 + 1;
                rowHeight = Math.Max(rowHeight, y1 - y0);
            }
            // The atlas is only as tall as the bottom of the last row.
            int height = penY + rowHeight;
            byte[] coverage = new byte[AtlasWidth * height];
            // Each glyph is rendered straight into the shared buffer at its packed X, Y, with row
            // stride AtlasWidth.
            fixed (byte* atlas = coverage)
                for (int i = 0; i < Count; i++)
                    StbTrueType.stbtt_MakeCodepointBitmap(font, atlas + glyphs[i][1] * AtlasWidth + glyphs[i][0], glyphs[i][2], glyphs[i][3], AtlasWidth, scale, scale, 32 + i);
            byte[] pixels = new byte[coverage.Length * 4];
            for (int i = 0; i < pixels.Length; i++)
                pixels[i] = i % 4 == 3 ? coverage[i / 4] : (byte)255;

            // The body names readers by their 1-based place here: 2 for the texture, 3 for
            // rectangle lists, 5 for the char list and 7 for the Vector3 list.
            string[] readers = { Xna + "SpriteFontReader", Xna + "Texture2DReader",
                Xna + "ListReader`1[[Microsoft.Xna.Framework.Rectangle, MonoGame.Framework]]", Xna + "RectangleReader",
                Xna + "ListReader`1[[System.Char, System.Private.CoreLib]]", Xna + "CharReader",
                Xna + "ListReader`1[[Microsoft.Xna.Framework.Vector3, MonoGame.Framework]]", Xna + "Vector3Reader" };
            WriteXnb(path, readers, 0, w =>
            {
                w.Write7BitEncodedInt(2);
                WriteTexture2D(w, AtlasWidth, height, pixels);
                // Glyph bounds in the atlas: X, Y, width and height per character.
                w.Write7BitEncodedInt(3);
                w.Write(Count);
                foreach (int[] g in glyphs)
                    foreach (int value in new[] { g[0], g[1], g[2], g[3] })
                        w.Write(value);
                // Cropping per character: X 0, top offset below the line top, width and line
                // spacing.
                w.Write7BitEncodedInt(3);
                w.Write(Count);
                foreach (int[] g in glyphs)
                    foreach (int value in new[] { 0, g[5], g[2], lineSpacing })
                        w.Write(value);
                w.Write7BitEncodedInt(5);
                w.Write(Count);
                // Each character is written as one byte, which for ASCII matches its UTF-8 form.
                for (int c = 32; c < 32 + Count; c++)
                    w.Write((byte)c);
                w.Write(lineSpacing);
                // Character spacing is 0.
                w.Write(0f);
                // Kerning per character: left bearing, width and right bearing. The right bearing
                // is the scaled advance minus both; for example, a 10-pixel advance, bearing 1 and
                // width 7 give 2.
                w.Write7BitEncodedInt(7);
                w.Write(Count);
                foreach (int[] g in glyphs)
                {
                    w.Write((float)g[4]);
                    w.Write((float)g[2]);
                    w.Write(g[6] * scale - g[4] - g[2]);
                }
                // No default character, so text outside 32-126 is not drawn from this font.
                w.Write(false);
            });
        }

        // "N:box/box..." : N meshes under one identity root bone, mesh i the i-th box (the last one for the rest),
        // a box "WxHxD" centred on the Y axis, optionally "@bottom" (else 0). Each mesh has one part whose
        // BasicEffect's texture is White, so a part the game gives no texture shows plain material colour.
        static void WriteModel(string path, string shape, string name)
        {
            int meshCount = int.Parse(shape.Split(':')[0]);
            string[] boxes = shape.Split(':')[1].Split('/');
            float[][] box = new float[meshCount][];
            for (int m = 0; m < meshCount; m++)
            {
                string[] text = boxes[Math.Min(m, boxes.Length - 1)].Split('@');
                string[] size = text[0].Split('x');
                // Each box is stored as width, height, depth and bottom Y.
                box[m] = new[] { Number(size[0]), Number(size[1]), Number(size[2]), text.Length > 1 ? Number(text[1]) : 0 };
            }
            string[] readers = { Xna + "ModelReader", Xna + "StringReader", Xna + "VertexBufferReader",
                Xna + "VertexDeclarationReader", Xna + "IndexBufferReader", Xna + "BasicEffectReader" };
            // The shared resources are one vertex buffer per mesh, then one index buffer used by
            // all meshes, then one effect. Their 1-based references appear below as m + 1,
            // meshCount + 1 and meshCount + 2.
            WriteXnb(path, readers, meshCount + 2, w =>
            {
                // One bone, named through the string reader, with an identity transform.
                w.Write(1u);
                w.Write7BitEncodedInt(2);
                w.Write("Root");
                WriteIdentity(w);
                w.Write((byte)0); // no parent
                w.Write(0u);
                w.Write(meshCount);
                for (int m = 0; m < meshCount; m++)
                {
                    float[] b = box[m];
                    w.Write7BitEncodedInt(2);
                    w.Write("Mesh" + m);
                    w.Write((byte)1); // parent bone: the root
                    foreach (float value in new[] { 0, b[3] + b[1] / 2, 0, (float)Math.Sqrt(b[0] * b[0] + b[1] * b[1] + b[2] * b[2]) / 2 })
                        w.Write(value);
                    // The mesh tag is null, followed by one part: vertex offset 0, 24 vertices,
                    // start index 0 and 12 triangles, then a null part tag.
                    w.Write7BitEncodedInt(0);
                    w.Write(1);
                    foreach (int value in new[] { 0, 24, 0, 12 })
                        w.Write(value);
                    w.Write7BitEncodedInt(0);
                    w.Write7BitEncodedInt(m + 1);
                    w.Write7BitEncodedInt(meshCount + 1);
                    w.Write7BitEncodedInt(meshCount + 2);
                }
                // Bone references are one byte here, since there are fewer than 255 bones.
                w.Write((byte)1); // root bone
                w.Write7BitEncodedInt(0);

                foreach (float[] b in box)
                {
                    // VertexPositionNormalTexture: stride, elements (offset, format, usage, index), 24 vertices.
                    w.Write7BitEncodedInt(3);
                    // Format 2 is Vector3 and 1 is Vector2; usage 0 is Position, 3 Normal and 2
                    // TextureCoordinate.
                    foreach (int value in new[] { 32, 3, 0, 2, 0, 0, 12, 2, 3, 0, 24, 1, 2, 0, 24 })
                        w.Write(value);
                    WriteBoxVertices(w, b);
                }
                // Two triangles a face, clockwise seen from outside (XNA's front faces).
                w.Write7BitEncodedInt(5);
                // The index buffer holds 16-bit indices, 72 bytes for 36 of them.
                w.Write(true);
                w.Write(72);
                for (int face = 0; face < 6; face++)
                    foreach (int i in new[] { 0, 2, 1, 0, 3, 2 })
                        w.Write((short)(face * 4 + i));
                w.Write7BitEncodedInt(6);
                // Climbs one folder per backslash in the name; for example, "Models\\Table\\Chip"
                // refers to "..\\..\\White".
                w.Write(string.Concat(Enumerable.Repeat("..\\", name.Count(c => c == '\\'))) + "White");
                // Diffuse white, emissive and specular black, specular power 16 and alpha 1; the
                // false after them turns off vertex colour.
                foreach (float value in new[] { 1f, 1, 1, 0, 0, 0, 0, 0, 0, 16, 1 })
                    w.Write(value);
                w.Write(false);
            });
        }

        // Four corners a face, counter-clockwise around its outward normal.
        static void WriteBoxVertices(BinaryWriter w, float[] b)
        {
            float[] half = { b[0] / 2, b[1] / 2, b[2] / 2 }, centre = { 0, b[3] + b[1] / 2, 0 };
            for (int face = 0; face < 6; face++)
            {
                int axis = face / 2, sign = face % 2 == 0 ? 1 : -1;
                // Faces run +X, -X, +Y, -Y, +Z, -Z. Swapping u and v on negative faces keeps the
                // corners counter-clockwise around the outward normal; for example, face 0 has u =
                // Y and v = Z.
                int u = (axis + (sign > 0 ? 1 : 2)) % 3, v = (axis + (sign > 0 ? 2 : 1)) % 3;
                for (int k = 0; k < 4; k++)
                {
                    float[] corner = new float[3], normal = new float[3];
                    corner[axis] = normal[axis] = sign;
                    // For k = 0 to 3, (u, v) steps through (-1,-1), (1,-1), (1,1), (-1,1).
                    corner[u] = k == 1 || k == 2 ? 1 : -1;
                    corner[v] = k >= 2 ? 1 : -1;
                    for (int i = 0; i < 3; i++)
                        w.Write(centre[i] + corner[i] * half[i]);
                    for (int i = 0; i < 3; i++)
                        w.Write(normal[i]);
                    w.Write((corner[u] + 1) / 2);
                    // V is flipped, so the +v edge of a face maps to the top of the texture.
                    w.Write((1 - corner[v]) / 2);
                }
            }
        }

        // Read by CustomAvatarAnimationDataReader (stubs): name, length, and one keyframe (bone 0 at identity).
        static void WriteAnimation(string path, float seconds, string name)
        {
            WriteXnb(path, new[] { "CustomAvatarAnimation.CustomAvatarAnimationDataReader, Stubs" }, 0, w =>
            {
                // Uses the text after the last backslash; a name without one is kept whole.
                w.Write(name.Substring(name.LastIndexOf('\\') + 1));
                w.Write(TimeSpan.FromSeconds(seconds).Ticks);
                // One keyframe, for bone 0 at time zero.
                w.Write(1);
                w.Write(0);
                w.Write(0L);
                WriteIdentity(w);
            });
        }
    }
}
