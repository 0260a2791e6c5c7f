using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Paper's cut rules, called directly on the papers of "game2020" with the first scissors held.
/// </summary>
public class PaperTests
{
    static Paper Load(string name)
    {
        Play.Load("game2020");
        Play.StandAt(3);
        return Play.Find<Paper>(name);
    }

    static float Cut(Paper paper, float x, float y, float length) => paper.Cut(new Vector3(x, y), length);

    static Paper[] Pieces() => Engine.Objects.Where(o => o.name == "Paper(Clone)").Select(o => o.GetComponent<Paper>()).ToArray();

    static int Particles() => Engine.Objects.Count(o => o.name == "CutParticle(Clone)");

    /// <summary>
    /// PaperLow is 2 wide and 1.7 high with its bottom-left corner at (7, 0). The first tap, within
    /// 0.4 of an edge, picks that edge and the nearer side; the second, on the other half, extends
    /// the same cut.
    /// </summary>
    [Theory]
    [InlineData(7.3f, 8.5f, 1.35f, 1, 2)]
    [InlineData(8.7f, 7.5f, 1.35f, -1, 2)]
    [InlineData(7.3f, 8.5f, 0.35f, 1, 0)]
    [InlineData(8.7f, 7.5f, 0.35f, -1, 0)]
    public void EdgeTapCutsFromNearerSide(float x1, float x2, float y, int side, int particles)
    {
        var paper = Load("PaperLow");
        var box = paper.GetComponent<BoxCollider2D>();
        Assert.Equal(8, paper.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
        Assert.Equal(0.5f, Cut(paper, x1, y, 0.4f), 3);
        // The mesh is rebuilt with the cut half as three quads.
        Assert.Equal(24, paper.GetComponent<MeshFilter>().sharedMesh.triangles.Length);
        Assert.Equal(1.5f, box.size.x, 3);
        Assert.Equal(1.7f, Cut(paper, x2, y, 0.4f), 3);
        Assert.Equal(0.3f, box.size.x, 3);
        Assert.Equal(side * 0.85f, box.offset.x, 3);
        Assert.Equal(particles, Particles());
        Assert.False(Pieces().Any());
    }

    [Fact]
    public void MiddleTapSplitsAtTapHeight()
    {
        var paper = Load("PaperPlain");
        Assert.Equal(0.4f, Cut(paper, 15.8f, 1.5f, 0.2f), 3);
        var pieces = Pieces();
        Assert.Equal(2, pieces.Length);
        Assert.Equal(new Vector3(1, 1.5f, 0), pieces[0].size);
        Assert.Equal(new Vector3(16, 0.75f, 0), pieces[0].transform.position);
        Assert.Equal(new Vector3(1, 2.5f, 0), pieces[1].size);
        Assert.Equal(new Vector3(16, 2.75f, 0), pieces[1].transform.position);
        Assert.False(paper.GetComponent<Collider2D>().enabled);
        Assert.False(paper.GetComponent<MeshRenderer>().enabled);
        Assert.All(pieces, p => Assert.False(p.GetComponent<Collider2D>().enabled));

        // Only the half of the width set by fixedDirection starts a split.
        paper = Play.Find<Paper>("PaperHigh");
        paper.cutLevel = 1;
        paper.fixedDirection = -1;
        Assert.Equal(0, Cut(paper, 21.2f, 1.5f, 0.2f));
        Assert.Equal(2, Pieces().Length);
    }

    /// <summary>The second tap cuts both pieces through: the loose piece falls, or the pieces hinge.</summary>
    [Theory]
    [InlineData(false, false, false, false, true)]
    [InlineData(true, false, false, true, false)]
    [InlineData(false, true, false, true, true)]
    [InlineData(false, false, true, false, true)]
    public void CutThroughDropsLoosePiece(bool isUpperFix, bool dropAll, bool useJoint, bool lowerFalls, bool upperFalls)
    {
        var paper = Load("PaperPlain");
        paper.isUpperFix = isUpperFix;
        paper.dropAll = dropAll;
        paper.useJoint = useJoint;
        Cut(paper, 15.8f, 1.5f, 0.2f);
        var pieces = Pieces();
        Assert.Equal(1, Cut(paper, 15.8f, 1.5f, 3));
        Play.Run("wait 0.02");
        Assert.True(paper == null);
        Assert.Equal(lowerFalls, pieces[0].GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Dynamic);
        Assert.Equal(upperFalls, pieces[1].GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Dynamic);
        var hinge = pieces[0].GetComponent<HingeJoint2D>();
        Assert.Equal(useJoint, hinge != null && hinge.connectedBody == pieces[1].GetComponent<Rigidbody2D>());
        Assert.Equal(new[] { !lowerFalls && !useJoint, !upperFalls && !useJoint }, pieces.Select(p => p.cutEnable));
        // The fixed upper piece keeps its upper part when it is split again.
        Assert.Equal(isUpperFix, pieces[1].isUpperFix);
    }

    [Fact]
    public void CutThroughFreesDropGo()
    {
        var paper = Load("LampPaper");
        var lamp = Play.Find("Lamp");
        Assert.False(lamp.GetComponent<Collider2D>().enabled);
        Cut(paper, 93.8f, 3, 0.2f);
        Cut(paper, 93.8f, 3, 3);
        Assert.Null(lamp.transform.parent);
        Assert.Equal(RigidbodyType2D.Dynamic, lamp.GetComponent<Rigidbody2D>().bodyType);
        Assert.True(lamp.GetComponent<Collider2D>().enabled);
    }

    /// <summary>A paper above the scissors' level, or needing the light before it is on, refuses and wobbles.</summary>
    [Theory]
    [InlineData("PaperHigh", true)]
    [InlineData("PaperNeedBall", false)]
    public void RefusesBelowLevelOrWithoutLight(string name, bool levelTooLow)
    {
        var paper = Load(name);
        var game = GameController.Instance;
        float x = paper.transform.position.x - 0.2f;
        Assert.Equal(0, Cut(paper, x, 1.5f, 0.2f));
        Assert.True(Play.Logged("Sound: clipNeedLevel"));
        Assert.Equal(levelTooLow, Play.Logged("Animator Msg: Show"));
        Assert.Equal(levelTooLow ? "需要更高等级的剪刀哦！" : "", game.uiMsgText.text);
        Play.Run("wait 0.3");
        Assert.Equal(new Vector3(1, 1.5f, 1), paper.transform.localScale);
        Play.Run("wait 4.8");
        Assert.Equal(levelTooLow, Play.Logged("Animator Msg: FadeOut"));
        Assert.Empty(Pieces());

        game.player.cutLevel = 2;
        game.littleBallOk = true;
        Assert.Equal(0.4f, Cut(paper, x, 1.5f, 0.2f), 3);
    }

    [Fact]
    public void HitFloorFreezeStopsOnFloor()
    {
        Load("PaperPlain");
        var paper = Object.Instantiate((GameObject)Resources.Load("Prefabs/Paper")).GetComponent<Paper>();
        paper.sprite = Play.Find<Paper>("PaperPlain").sprite;
        paper.hitFloorFreeze = true;
        paper.transform.position = new Vector3(10, 3, 0);
        paper.GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Dynamic;
        Play.Run("wait 1");
        Assert.Equal(RigidbodyType2D.Static, paper.GetComponent<Rigidbody2D>().bodyType);
        Assert.Equal(0.5f, paper.transform.position.y, 2);
    }
}
