/*
 * Checks two engine parts against the live game that the Game collection fixture provides. One
 * test shows that a number set on a buffered text object redraws its texture at the width of the
 * new digits. The other shows that a circle emitter places its rays in the plane across its
 * direction and aims them outward.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using TalviTro;
using Xunit;

namespace Tests
{
    /// <summary>The engine's text objects and particle emitters, on the game's own text system.</summary>
    [Collection("Game")]
    public class EngineTests
    {
        public EngineTests(GameFixture game)
        {
        }

        [Fact]
        public void ANumberSetOnBufferedTextIsDrawnIntoItsTextureAgain()
        {
            LANVANIATextSystem text = TalviTro.GameSystem.CurrentTextSystem;
            // Using Count as the slot adds a new object at the end, and the object is removed
            // again before the assert so the shared text system is left as it was found.
            int slot = text.TextObjects.Count;
            text.CreateBufferedTextObject(slot, 0, "7", 0, 0);
            text.SetText(slot, 1234567);
            // Buffer is private and is read through reflection; it is created for "7", so a width
            // that matches "1234567" shows the texture was drawn again.
            int width = GameFixture.Field<Texture2D>(text.TextObjects[slot], "Buffer").Width;
            text.TextObjects.RemoveAt(slot);

            Assert.Equal((int)text.FontGlyphs[0].MeasureString("1234567").X, width);
        }

        [Fact]
        public void ACircleEmitterLiesInThePlaneOfItsDirectionAndEmitsAwayFromTheCentre()
        {
            // EmitDirection lies along X with length 2, so every position should have X = 0 and
            // every direction should be the outward unit vector scaled to length 2.
            StandardParticleEmitter emitter = new StandardParticleEmitter { Shape = StandardParticleEmitterShape.Circle, CircleRadius = 4, EmitDirection = Vector3.UnitX * 2 };
            // Rays are generated more than once, so each check has to hold for twenty separate
            // rays and not only one.
            for (int i = 0; i < 20; i++)
            {
                emitter.GenerateRay(out Vector3 position, out Vector3 direction);
                Assert.Equal(0, position.X, 4);
                Assert.Equal(0, Vector3.Distance(Vector3.Normalize(position) * 2, direction), 3);
            }
        }
    }
}
