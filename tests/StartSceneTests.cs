/*
 * Loads the Start scene through a scripted play harness and checks its UI. One test switches
 * between the title and about panels, then follows Play into the game scene. The other clicks Like
 * and follows the spawned icon as it rises, pulses in scale, fades and is removed.
 */
using UnityEngine;
using UnityEngine.UI;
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

    [Fact]
    public void LikeIconRisesGrowsFadesAndGoes()
    {
        Play.Load("Start");
        var like = Play.Find("Like");
        Play.Run("wait 0.02", "click Like");
        var icon = Play.Find("LikeIcon(Clone)").transform;
        Assert.Equal(like.transform, icon.parent);
        Assert.Equal(like.GetComponent<Image>().sprite, icon.GetComponent<Image>().sprite);
        // The spawned icon starts 6 units above the Like button's origin, as its child.
        Assert.Equal(new Vector3(0, 6, 0), icon.localPosition);
        // 0.3 s: grown to 1.5, not faded; 0.6 s: back to 1, the fade 15 of its 35 frames in.
        Play.Run("wait 0.28");
        Assert.Equal(Vector3.one * 1.5f, icon.localScale);
        Assert.Equal(1f, icon.GetComponent<Image>().color.a);
        Play.Run("wait 0.3");
        Assert.Equal(Vector3.one, icon.localScale);
        Assert.Equal(1 - 15 / 35f, icon.GetComponent<Image>().color.a, 3);
        // At 0.96 s the icon sits at height 294. Two hundredths later it is gone.
        Play.Run("wait 0.38");
        Assert.Equal(294, icon.localPosition.y, 2);
        Play.Run("wait 0.02");
        // Uses == null because Unity makes a destroyed object compare equal to null even while the
        // reference is still held.
        Assert.True(icon == null);
        Play.NoErrors();
    }
}
