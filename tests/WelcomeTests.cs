using Game.Client;
using Xunit;

public class WelcomeTests
{
    [Fact]
    public void VisitorLoginOpensTheHallWithNicknameAndGold()
    {
        using var s = new Session();
        s.Login();
        Assert.True(s.UntilShows("CanvasHall/NickName [Text] \"" + DataRuntime.UserData._nickname + "\""), s.Show());
        Assert.Contains("CanvasHall/GoldNum [Text] \"2,000\"", s.Show());
    }
}
