using UnityEngine;
using Xunit;

public class StartSceneTests
{
    [Fact]
    public void TitleAboutBackAndPlay()
    {
        Play.Load("Start");
        var title = Play.Find("ui1");
        var about = Play.Find("ui2");
        Assert.True(title.activeSelf);
        Assert.False(about.activeSelf);
        Play.Run("click About");
        Assert.False(title.activeSelf);
        Assert.True(about.activeSelf);
        Play.Run("click Back");
        Assert.True(title.activeSelf);
        Assert.False(about.activeSelf);
        Play.Run("click Play");
        Assert.Equal("game2020", Engine.SceneName);
        Play.NoErrors();
    }
}
