using Xunit;

public class SmokeTests : GameTest
{
    [Fact]
    public void LevelOneParks()
    {
        PlayerInfo.CurrentCarName = "Sport Coupe";
        SceneTransaction.Instance.Put("level", 0);
        Load(3);
        for (int i = 0; i < 2; i++)
        {
            Run("set Transmission 3", "press Gas", "wait 2", "release Gas", "press Brake", "wait 1.5", "release Brake", "set Transmission 0", "wait 0.5");
        }
        Assert.Equal(1, PlayerInfo.LevelReached);
        Assert.EndsWith("sec", TextOf("LevelTime"));
    }
}
