using Xunit;

public class HostTests : Game
{
    [Fact]
    public void StartReachesTheMainMenu()
    {
        string seen = Host("look");
        Assert.Contains("level ingame, state Start", seen);
        Assert.Contains("screen MainMenu", seen);
    }
}
