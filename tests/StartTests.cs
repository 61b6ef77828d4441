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
}
