// Writes Audio/BlackjackAudio.xgs, .xwb and .xsb, a blank stand-in for the game's XACT project: the categories
// and cue variables the sound system asks for, an in-memory wave bank with 0.1 s of silence (16-bit mono PCM) per
// cue, and one simple cue per name playing its own wave (Voice_ cues in Voices, Title cues in Music).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ContentGen
{
    static class XactAudio
    {
        const string BankName = "BlackjackAudio";
        const int WaveBytes = 4410;
        const int WaveFormat = (1 << 2) | (22050 << 5) | (2 << 23) | (1 << 31); // PCM, mono, 22050 Hz, block 2, 16-bit
        static readonly string[] Categories = { "Default", "Music", "Voices" };
        // Cue variables (public, per cue instance): Pitch for SetVariable, Distance and OrientationAngle for Apply3D.
        static readonly string[] Variables = { "Pitch", "Distance", "OrientationAngle" };
        static readonly float[] Ranges = { -1, 1, 0, 1000000, -180, 180 };

        public static void Write(string contentDir, IList<string> cueNames)
        {
            string path = Path.Combine(contentDir, "Audio", BankName);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            int count = cueNames.Count;

            // Engine: 77-byte header, categories, variables, then their NUL-terminated names.
            byte[] categoryNames = Names(Categories), variableNames = Names(Variables);
            int categoriesAt = 77, variablesAt = categoriesAt + Categories.Length * 10, namesAt = variablesAt + Variables.Length * 13;
            Write(path + ".xgs", w =>
            {
                Head(w, "XGSF", 42);
                w.Write((ushort)Categories.Length);
                w.Write((ushort)Variables.Length);
                w.Write(new byte[10]); // unused, no RPC curves, no DSP presets or parameters
                w.Write(categoriesAt);
                w.Write(variablesAt);
                w.Write(new byte[16]);
                w.Write(namesAt);
                w.Write(namesAt + categoryNames.Length);
                w.Write(new byte[12]);
                foreach (string category in Categories) // unlimited instances, no fades, 0 dB, public
                    w.Write(new byte[] { 255, 0, 0, 0, 0, 0, 0, 0, 0xB4, 2 });
                for (int i = 0; i < Variables.Length; i++)
                {
                    w.Write((byte)5);
                    w.Write(0f);
                    w.Write(Ranges[i * 2]);
                    w.Write(Ranges[i * 2 + 1]);
                }
                w.Write(categoryNames);
                w.Write(variableNames);
            });

            // Wave bank: header with five segments (bank data, entries, -, -, wave data), then those segments.
            Write(path + ".xwb", w =>
            {
                w.Write(Encoding.ASCII.GetBytes("WBND"));
                w.Write(46);
                w.Write(44);
                foreach (int value in new[] { 52, 84, 136, count * 24, 0, 0, 0, 0, 136 + count * 24, count * WaveBytes })
                    w.Write(value);
                w.Write(0);
                w.Write(count);
                w.Write(Padded(BankName));
                w.Write(24);
                w.Write(0);
                w.Write(0);
                for (int i = 0; i < count; i++)
                    foreach (int value in new[] { 0, WaveFormat, i * WaveBytes, WaveBytes, 0, 0 })
                        w.Write(value);
                w.Write(new byte[count * WaveBytes]);
            });

            // Sound bank: 74-byte header, the wave bank's name, cue names, simple cues, then one 12-byte sound each.
            byte[] cueTable = Names(cueNames);
            int cuesAt = 138 + cueTable.Length, soundsAt = cuesAt + count * 5;
            Write(path + ".xsb", w =>
            {
                Head(w, "SDBK", 43);
                foreach (ushort value in new[] { count, 0, 0, count })
                    w.Write(value);
                w.Write((byte)1);
                w.Write((ushort)count);
                w.Write((ushort)cueTable.Length);
                w.Write((ushort)0);
                foreach (int value in new[] { cuesAt, 0, 138, 0, 0, 0, 74, 0, 0, soundsAt })
                    w.Write(value);
                w.Write(Padded(BankName));
                w.Write(cueTable);
                for (int i = 0; i < count; i++)
                {
                    w.Write((byte)0);
                    w.Write(soundsAt + i * 12);
                }
                for (int i = 0; i < count; i++)
                {
                    w.Write((byte)0);
                    w.Write((ushort)(cueNames[i].StartsWith("Voice_") ? 2 : cueNames[i].StartsWith("Title") ? 1 : 0));
                    w.Write(new byte[] { 0xB4, 0, 0, 0, 0, 0 }); // 0 dB, no pitch, priority, filter
                    w.Write((ushort)i);
                    w.Write((byte)0);
                }
            });
        }

        // Magic, tool version, format version, CRC, time stamp and platform (19 bytes).
        static void Head(BinaryWriter w, string magic, int version)
        {
            w.Write(Encoding.ASCII.GetBytes(magic));
            w.Write((ushort)0);
            w.Write((ushort)version);
            w.Write(new byte[10]);
            w.Write((byte)1);
        }

        static byte[] Names(IEnumerable<string> names)
        {
            return Encoding.UTF8.GetBytes(string.Join("\0", names) + "\0");
        }

        static byte[] Padded(string name)
        {
            byte[] bytes = new byte[64];
            Encoding.UTF8.GetBytes(name).CopyTo(bytes, 0);
            return bytes;
        }

        static void Write(string path, Action<BinaryWriter> body)
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
                body(w);
        }
    }
}
