using Xunit;

namespace Tests
{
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
