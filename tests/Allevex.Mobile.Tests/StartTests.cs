using Xunit;

namespace Allevex.Mobile.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsLanding()
        {
            using var app = AppRun.Start();
            var screen = app.Screen;
            Assert.Contains("button: Join your family", screen);
            Assert.Contains("button: Join now", screen);
        }
    }
}
