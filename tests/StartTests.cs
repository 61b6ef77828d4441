using Avatar_Blackjack_Deluxe;
using Xunit;

namespace Tests
{
    [Collection("Game")]
    public class StartTests
    {
        readonly GameFixture game;

        public StartTests(GameFixture game)
        {
            this.game = game;
        }

        [Fact]
        public void StartUpReachesTheTitleMenu()
        {
            Assert.True(GamePlay.IsOnTitleScreen);
            Assert.True(GameFixture.TitleMenu.IsOpen);
        }
    
    }

    [Collection("FullGame")]
    public class FullStartTests
    {
        [Fact]
        public void FullVersionStartsWithoutTrial()
        {
            Assert.False(Microsoft.Xna.Framework.GamerServices.Guide.IsTrialMode);
            Assert.True(GameFixture.TitleMenu.IsOpen);
        }
    }
}
