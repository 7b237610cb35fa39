using AudioGame.Example;
using Xunit;

namespace AudioGame.Tests
{
    public class StartTests
    {
        [Fact]
        public void NewGameDescribesTheFirstAreaAndAnnouncesTheFirstChoice()
        {
            Game.Start();

            string heard = Game.Heard();
            Assert.Contains("[FMOD] play event:/Hall/Description", heard);
            Assert.Contains("[FMOD] play event:/Hall/Exit (global_direction=0)", heard);
        }
    }
}
