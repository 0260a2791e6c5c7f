/*
 * Calls the CommonFunctions helpers, the PoolObject pool and WeightObject picks directly, with
 * known inputs. Random tests seed with Random.InitState(1) so their counts repeat, and use Picks
 * to collect the distinct results of many draws for comparison with an expected set. Tests that
 * need a canvas, camera or event system load the "Start" scene first.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The rules of CommonFunctions, PoolObject and WeightObject, called directly.
/// </summary>
public class LibraryTests
{
    /// <summary>
    /// A bare subclass gives the generic pool a type; only this test uses Pooled, so its pool
    /// starts empty.
    /// </summary>
    class Pooled : PoolObject<Pooled>
    {
    }

    /// <summary>
    /// One reference field, one value field and one engine Object field, to show how
    /// CopyNotNullFields treats each kind.
    /// </summary>
    class Fields
    {
        public string text;
        public int count;
        public Object target;
    }

    static WeightObject[] Weights(params int[] weights) => weights.Select(w => new WeightObject { weight = w }).ToArray();

    /// <summary>The distinct results of n picks, in order.</summary>
    static IEnumerable<T> Picks<T>(int n, System.Func<T> pick) => Enumerable.Range(0, n).Select(_ => pick()).Distinct().OrderBy(t => t);

    [Fact]
    public void RandomElementsPickDistinctWithinRange()
    {
        Random.InitState(1);
        var array = new[] { 1, 2, 3, 4 };
        var some = CommonFunctions.RandomElements(array.ToList(), 3);
        Assert.Equal(3, some.Distinct().Count());
        Assert.Subset(array.ToHashSet(), some.ToHashSet());
        // Asking for 9 of 4 gives all four, in some order.
        Assert.Equal(array, CommonFunctions.RandomElements(array, 9).OrderBy(i => i));
        // An empty array gives default(int), 0, and an empty list gives null.
        Assert.Equal(0, CommonFunctions.RandomElement(new int[0]));
        Assert.Null(CommonFunctions.RandomElement(new List<string>()));
        Assert.Equal(array, Picks(50, () => CommonFunctions.RandomElement(array)));
        Assert.Equal(array, Picks(50, () => CommonFunctions.RandomElement(array.ToList())));
        // The bounds 1 and 2 are indices, inclusive at both ends, so the values are array[1] = 2
        // and array[2] = 3.
        Assert.Equal(new[] { 2, 3 }, Picks(50, () => CommonFunctions.RandomElement(array, 1, 2)));
    }

    [Fact]
    public void RandomWeightElementFollowsWeightsAndDrop()
    {
        Random.InitState(1);
        var items = Weights(3, 0, 1);
        var picks = Enumerable.Range(0, 400).Select(_ => CommonFunctions.RandomWeightElement(items)).ToList();
        Assert.DoesNotContain(items[1], picks);
        // Weight 3 of a total 4 expects 300 of 400 picks; 260 to 340 allows for chance, and weight
        // 0 is never picked.
        Assert.InRange(picks.Count(p => p == items[0]), 260, 340);
        // drop 0.5 leaves out the lighter half; the caller's list stays as it was.
        var list = Weights(4, 1, 2, 3).ToList();
        // Of weights 4, 1, 2 and 3, dropping half leaves out 1 and 2, so only 3 and 4 come back.
        Assert.Equal(new[] { 3, 4 }, Picks(50, () => CommonFunctions.RandomWeightElement(list, 0.5f).weight));
        Assert.Equal(new[] { 4, 1, 2, 3 }, list.Select(w => w.weight));
        // All weights zero: the last one.
        var zeros = Weights(0, 0);
        Assert.Same(zeros[1], CommonFunctions.RandomWeightElement(zeros));
        Assert.Same(zeros[1], CommonFunctions.RandomWeightElement(zeros.ToList()));
        Assert.Null(CommonFunctions.RandomWeightElement((WeightObject[])null));
        Assert.Null(CommonFunctions.RandomWeightElement((List<WeightObject>)null));
    }

    [Fact]
    public void FloatAndVectorComparisonsAllowATolerance()
    {
        Assert.True(CommonFunctions.Equal(1f, 1.0009f));
        // A difference of 0.0009 counts as equal and 0.002 does not; Less and Greater are true
        // only beyond that tolerance.
        Assert.False(CommonFunctions.Equal(1f, 1.002f));
        Assert.False(CommonFunctions.Less(1f, 1.0009f));
        Assert.True(CommonFunctions.Less(1f, 1.002f));
        Assert.False(CommonFunctions.Greater(1.0009f, 1f));
        Assert.True(CommonFunctions.Greater(1.002f, 1f));
        Assert.True(CommonFunctions.Equal(new Vector2(1, 2), new Vector2(1.0005f, 2)));
        Assert.False(CommonFunctions.Equal(new Vector2(1, 2), new Vector2(1, 2.01f)));
        // EqualXY ignores z, while EqualXYZ compares it to the same tolerance.
        Assert.True(CommonFunctions.EqualXY(new Vector3(1, 2, 3), new Vector3(1, 2, 9)));
        Assert.False(CommonFunctions.EqualXYZ(new Vector3(1, 2, 3), new Vector3(1, 2, 9)));
        Assert.True(CommonFunctions.EqualXYZ(new Vector3(1, 2, 3), new Vector3(1, 2, 3.0005f)));
    }

    [Fact]
    public void SegmentsCrossAndCrossingPoint()
    {
        Vector3 a0 = Vector3.zero, a1 = new Vector3(2, 2, 0);
        Assert.True(CommonFunctions.IsCross(a0, a1, new Vector3(0, 2, 0), new Vector3(2, 0, 0)));
        // The two diagonals of the square from 0 to 2 cross at its centre, (1, 1).
        Assert.Equal(new Vector3(1, 1, 0), CommonFunctions.CrossPos(a0, a1, new Vector3(0, 2, 0), new Vector3(2, 0, 0)));
        // b0-b1 meets a0-a1's line at (4, 4), past a1: only the segment b0-b1 crosses the line a0-a1.
        Vector3 b0 = new Vector3(5, 3, 0), b1 = new Vector3(3, 5, 0);
        Assert.False(CommonFunctions.IsCross(a0, a1, b0, b1));
        Assert.False(CommonFunctions.IsCross(b0, b1, a0, a1));
        Assert.False(CommonFunctions.IsCrossSpecial(a0, a1, b0, b1));
        // IsCrossSpecial is not symmetric: b0 lies below the line y = x and b1 above it, so b's
        // segment spans a's line, but a's segment stops short of b's line x + y = 8.
        Assert.True(CommonFunctions.IsCrossSpecial(b0, b1, a0, a1));
        // CrossPos returns the meeting point of the two lines even when the segments don't meet.
        Assert.Equal(new Vector3(4, 4, 0), CommonFunctions.CrossPos(a0, a1, b0, b1));
    }

    [Fact]
    public void PoolReusesOnlyObjectsReturnedToIt()
    {
        var a = Pooled.PoolNew();
        // Dispose(false) puts the object back in the pool; the plain Dispose() calls below leave
        // the count at 0, so they don't.
        a.Dispose(false);
        Assert.Equal(1, Pooled.PoolCount());
        Assert.Same(a, Pooled.PoolNew());
        a.Dispose();
        Assert.Equal(0, Pooled.PoolCount());
        var b = Pooled.PoolNew();
        Assert.NotSame(a, b);
        b.Dispose();
        var list = new List<Pooled> { new Pooled(), new Pooled() };
        CommonFunctions.ClearPoolCollection(list);
        Assert.Empty(list);
        // ClearPoolCollection returns both items to the pool and empties the list.
        Assert.Equal(2, Pooled.PoolCount());
    }

    [Fact]
    public void StringsParseAndArraysJoin()
    {
        // A culture whose decimal separator is the list separator.
        var comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        CultureInfo.CurrentCulture = comma;
        // The parsers still read "." as the decimal point and "," as the separator under this
        // culture, and ArrayToString writes "1.5", so neither follows CurrentCulture; rows are
        // split on '|'.
        Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3 } }, CommonFunctions.StringToArray2("1,2|3"));
        Assert.Equal(new[] { 4, -5 }, CommonFunctions.StringToArray1("4,-5"));
        Assert.Equal(new[] { 1.5f, -2f }, CommonFunctions.StringToFloatArray1("1.5,-2"));
        Assert.Equal(new[] { "a", "b" }, CommonFunctions.StringToStringArray1("a,b"));
        Assert.Equal(new[] { "a", "b" }, CommonFunctions.StringLinesSeparate("a\nb"));
        // Empty or null input gives an empty result rather than an error.
        Assert.Empty(CommonFunctions.StringToArray2(""));
        Assert.Empty(CommonFunctions.StringToArray1(null));
        Assert.Empty(CommonFunctions.StringToFloatArray1(""));
        Assert.Empty(CommonFunctions.StringToStringArray1(""));
        Assert.Empty(CommonFunctions.StringLinesSeparate(null));
        Assert.Equal("1,2,3", CommonFunctions.ArrayToString(new[] { 1, 2, 3 }));
        Assert.Equal("1.5,2", CommonFunctions.ArrayToString(new[] { 1.5f, 2f }));
        Assert.Equal("", CommonFunctions.ArrayToString((int[])null));
        Assert.Equal("", CommonFunctions.ArrayToString((float[])null));
    }

    [Fact]
    public void VectorHelpers()
    {
        Play.Load("Start");
        // Drag 2 loses 4% a step: 10 / 0.96 · 2.
        Assert.Equal(20.833f, CommonFunctions.GetSpeedForTargetDistance(2, 10), 3);
        // With drag 50 no speed can reach the distance, so the result is 0 and an error is logged.
        Assert.Equal(0, CommonFunctions.GetSpeedForTargetDistance(50, 10));
        Assert.True(Play.Logged("Error: Too large drag to move."));
        var canvas = Play.Find<Canvas>("Canvas");
        var camera = Camera.main;
        Assert.Equal(Vector3.zero, CommonFunctions.WorldToCanvasPosition(Vector3.zero, canvas));
        var corner = new Vector3(camera.aspect * 5, -2.5f, 0);
        // Both axes scale by 108 canvas units per world unit: -2.5 maps to -270.
        Assert.Equal(new Vector3(960, -270, 0), CommonFunctions.WorldToCanvasPosition(corner, canvas));
        Assert.Equal(new Vector2(2, 3), CommonFunctions.AverageVector2(new[] { new Vector2(1, 2), new Vector2(3, 4) }));
        // The average of no vectors is 0 / 0, which is NaN.
        Assert.True(float.IsNaN(CommonFunctions.AverageVector2(new Vector2[0]).x));
        // The length of (3, 4) along (2, 0) is its x, 3.
        Assert.Equal(3, CommonFunctions.ProjectVectorLen(new Vector2(2, 0), new Vector2(3, 4)));
        var signs = new[] { (1f, 0f), (1f, 2f), (0f, 5f), (0f, 0f), (-1f, 0f), (-1f, -2f) };
        // With these inputs the result is true exactly when one value is zero and the other isn't;
        // same signs and both zero give false.
        Assert.Equal(new[] { true, false, true, false, true, false }, signs.Select(s => CommonFunctions.NotSameSignZero(s.Item1, s.Item2)));
    }

    [Fact]
    public void CopyNotNullFieldsSkipsNullAndDestroyed()
    {
        Play.Load("Start");
        var gone = new GameObject("Gone");
        Object.Destroy(gone);
        // The wait lets the destroy take effect, so gone then compares equal to null.
        Play.Run("wait 0.02");
        var kept = Play.Find("Canvas");
        var to = new Fields { text = "kept", count = 1, target = kept };
        CommonFunctions.CopyNotNullFields(new Fields { text = null, count = 5, target = gone }, to);
        // A null string and a destroyed Object are skipped, while the int is copied.
        Assert.Equal(("kept", 5), (to.text, to.count));
        Assert.Same(kept, to.target);
        CommonFunctions.CopyNotNullFields(new Fields { text = "new", target = kept.transform }, to);
        // A value field is copied even at its default 0, and a live Object replaces the old one.
        Assert.Equal(("new", 0), (to.text, to.count));
        Assert.Same(kept.transform, to.target);
    }

    [Fact]
    public void SelectUIAndTransformPath()
    {
        Play.Load("Start");
        var play = Play.Find<Button>("Play");
        CommonFunctions.SelectUI(play);
        Assert.Same(play.gameObject, EventSystem.current.currentSelectedGameObject);
        // Passing null clears the selection.
        CommonFunctions.SelectUI(null);
        Assert.Null(EventSystem.current.currentSelectedGameObject);
        // The path runs from the root to the transform, joined with '/'.
        Assert.Equal("Canvas/ui1/Play", CommonFunctions.GetPathOfTransform(play.transform));
    }
}
