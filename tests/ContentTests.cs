/*
 * Reads assets.txt line by line and loads every asset listed there, using the running game's
 * ContentManager and the sound bank it keeps in a static field of GameSoundSystem, so the check
 * covers the same content the game uses.
 */
using System.IO;
using CustomAvatarAnimation;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using TalviTro;
using Xunit;

namespace Tests
{
    [Collection("Game")]
    public class ContentTests
    {
        readonly GameFixture game;

        public ContentTests(GameFixture game)
        {
            this.game = game;
        }

        /// <summary>Every asset of the placeholder list loads through the game's own ContentManager and sound bank.</summary>
        [Fact]
        public void EveryListedAssetLoads()
        {
            ContentManager content = game.Game.Content;
            SoundBank sounds = GameFixture.Field<SoundBank>(typeof(GameSoundSystem), "soundbank");
            foreach (string line in File.ReadAllLines("assets.txt"))
            {
                // A count of 3 keeps any spaces in the asset name, which is part[2]; part[1] is
                // not read, and a line whose kind matches a case below but has fewer than three
                // parts throws IndexOutOfRangeException.
                string[] part = line.Split(' ', 3);
                // A kind that matches no case below skips its line without any check.
                switch (part[0])
                {
                    case "texture": Assert.NotNull(content.Load<Texture2D>(part[2])); break;
                    case "font": Assert.NotNull(content.Load<SpriteFont>(part[2])); break;
                    case "model": Assert.NotNull(content.Load<Model>(part[2])); break;
                    case "effect": Assert.NotNull(content.Load<Effect>(part[2])); break;
                    case "animation": Assert.True(content.Load<CustomAvatarAnimationData>(part[2]).Keyframes.Count > 0); break;
                    case "cue": Assert.Equal(part[2], sounds.GetCue(part[2]).Name); break;
                }
            }
        }
    }
}
