/*
 * Static helpers used across a Unity game: uniform and weighted random picks, float and vector
 * comparisons with a fixed tolerance, 2D segment intersection tests in the XY plane, conversions
 * between arrays and comma or pipe separated text, and small UI and transform utilities. None of
 * these helpers keep state between calls. The only shared state in the file is PoolObject<T>'s
 * static stack. PoolNew pops an instance from that stack or constructs one. Dispose(false), called
 * by the finalizer or by ClearPoolCollection, pushes the instance back. WeightObject supplies the
 * weight and the ascending order that the weighted picker sorts by when it drops the lightest
 * entries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public struct IntPair
{
    public int a;
    public int b;
    public IntPair(int a, int b)
    {
        this.a = a;
        this.b = b;
    }
}

public struct Int3
{
    public int a;
    public int b;
    public int c;
    public Int3(int a, int b, int c)
    {
        this.a = a;
        this.b = b;
        this.c = c;
    }
}

public class CommonFunctions
{
    /// <summary>
    /// Absolute tolerance used by Less, Greater and Equal, so values within 0.001 of each other
    /// count as equal.
    /// </summary>
    const float EQUAL_RANGE = 0.001f;
    /// <summary>
    /// Measured in degrees, because Vector3.SignedAngle returns degrees; it lets a point lying on a
    /// line count as touching it.
    /// </summary>
    const float ANGLE_EQUAL_RANGE = 0.001f;

    // 数列arrayから無作為にcount個取り出してリストにして返す
    public static List<T> RandomElements<T>(T[] array, int count)
    {
        // Draws without replacement from a copy, so no element is chosen twice and the caller's
        // array is left as it was. A count above the length is clamped: 8 from 5 items returns all
        // 5 in random order. A count of zero or below returns an empty list.
        if (count > array.Length)
        {
            count = array.Length;
        }
        List<T> temp = new List<T>(array);
        List<T> ret = new List<T>();

        for (int i = 0; i < count; i++)
        {
            int index = UnityEngine.Random.Range(0, temp.Count);
            ret.Add(temp[index]);
            temp.RemoveAt(index);
        }
        return ret;
    }

    // 数列arrayから無作為にcount個取り出してリストにして返す
    public static List<T> RandomElements<T>(List<T> list, int count)
    {
        // Same draw as the array overload, working on a copy of the list.
        if (count > list.Count)
        {
            count = list.Count;
        }
        List<T> temp = new List<T>(list);
        List<T> ret = new List<T>();

        for (int i = 0; i < count; i++)
        {
            int index = UnityEngine.Random.Range(0, temp.Count);
            ret.Add(temp[index]);
            temp.RemoveAt(index);
        }
        return ret;
    }

    //配列から無作為に１つ取り出して返す
    public static T RandomElement<T>(T[] array)
    {
        // Unity's integer Random.Range excludes its maximum, so the index stays within
        // 0..Length-1. An empty array returns default(T).
        if (array.Length == 0)
        {
            return default(T);
        }
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    //配列から無作為に１つ取り出して返す
    public static T RandomElement<T>(T[] array, int from, int to)
    {
        if (array.Length == 0)
        {
            return default(T);
        }
        // Adding 1 makes to inclusive: from 2 and to 4 pick index 2, 3 or 4.
        return array[UnityEngine.Random.Range(from, to + 1)];
    }

    //配列から無作為に１つ取り出して返す(リスト版)
    public static T RandomElement<T>(List<T> list)
    {
        if (list.Count == 0)
        {
            return default(T);
        }
        return list[UnityEngine.Random.Range(0, list.Count)];
    }

    //重み付き配列から無作為に１つ取り出して返す(リスト版)
    public static T RandomWeightElement<T>(List<T> list, float drop = 0) where T : WeightObject
    {
        if (list == null)
        {
            return default(T);
        }
        int totalweight;//合計ウェイト
        if (drop > 0)
        {
            // drop is a fraction of the list. With 10 elements and drop 0.3, count is 3, and the
            // ascending sort by weight means the three lightest entries are removed before the
            // draw.
            int count = (int)(list.Count * drop);
            // The drop works on a copy, so the caller's list keeps its order and elements.
            list = new List<T>(list);
            list.Sort();
            list.RemoveRange(0, count);
        }
        totalweight = 0;
        foreach (var element in list)
        {
            totalweight += element.weight;
        }
        int num = UnityEngine.Random.Range(0, totalweight);//0～重み合計未満の乱数
        // Walks the running weights. With weights 2, 5, 3 and num 6, the first check fails (2 > 6
        // is false, so num becomes 4) and the second element is returned (5 > 4). The last element
        // is returned whenever the walk reaches it, which also covers a total weight of zero. An
        // empty list skips the loop and returns default(T).
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].weight > num || i == list.Count - 1)
            {
                return list[i];
            }
            else
            {
                num -= list[i].weight;
            }
        }
        return default(T);//ここまで来ることはないはず
    }

    //重み付き配列から無作為に１つ取り出して返す
    public static T RandomWeightElement<T>(T[] array) where T : WeightObject
    {
        // Array version without the drop option; it uses the same running-weight walk as the list
        // overload.
        int totalweight = 0;//合計ウェイト
        if (array == null)
        {
            return default(T);
        }
        foreach (var element in array)
        {
            totalweight += element.weight;
        }
        int num = UnityEngine.Random.Range(0, totalweight);//0～重み合計未満の乱数
        for (int i = 0; i < array.Length; i++)
        {
            if (array[i].weight > num || i == array.Length - 1)
            {
                return array[i];
            }
            else
            {
                num -= array[i].weight;
            }
        }
        return default(T);//ここまで来ることはないはず
    }

    // 浮動小数点数aよりbが小さいかどうか
    public static bool Less(float a, float b)
    {
        // True only when a is below b by more than the tolerance: Less(1.0f, 1.0005f) is false and
        // Less(1.0f, 1.002f) is true.
        return a < b - EQUAL_RANGE;
    }
    // 浮動小数点数aがbより大きいかどうか
    public static bool Greater(float a, float b)
    {
        return a > b + EQUAL_RANGE;
    }
    // 浮動小数点数aとbが等しいかどうか
    public static bool Equal(float a, float b)
    {
        // Inclusive at the tolerance, so for finite values exactly one of Less, Greater and Equal
        // holds.
        return Mathf.Abs(a - b) <= EQUAL_RANGE;
    }
    // ベクトルaとbが等しいかどうか(XY両方)
    public static bool Equal(Vector2 a, Vector2 b)
    {
        return Equal(a.x, b.x) && Equal(a.y, b.y);
    }
    //XY Eqqual
    public static bool EqualXY(Vector3 a, Vector3 b)
    {
        // Ignores z, for positions compared in the 2D plane.
        return Equal(a.x, b.x) && Equal(a.y, b.y);
    }
    //XYZ Equal
    public static bool EqualXYZ(Vector3 a, Vector3 b)
    {
        return Equal(a.x, b.x) && Equal(a.y, b.y) && Equal(a.z, b.z);
    }

    // aとbの値を入れ替える    ただし型はコピー可能でなければならない
    public static void Swap<T>(ref T a, ref T b)
    {
        T temp = a;
        a = b;
        b = temp;
    }

    // 線分a0-a1と線分b0-b1のクロスチェック
    public static bool IsCross(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1)
    {
        float s, t, u, v;
        // Angles are taken around the z axis, so only x and y matter. s and t have opposite signs
        // when b0 and b1 lie on opposite sides of line a0-a1; u and v test a0 and a1 against line
        // b0-b1 the same way.
        s = Vector3.SignedAngle(b0 - a0, a1 - a0, Vector3.forward);
        t = Vector3.SignedAngle(b1 - a0, a1 - a0, Vector3.forward);
        u = Vector3.SignedAngle(a0 - b0, b1 - b0, Vector3.forward);
        v = Vector3.SignedAngle(a1 - b0, b1 - b0, Vector3.forward);

        // Both pairs must straddle the other line, or touch it within the tolerance, so segments
        // that only meet at an endpoint also count as crossing.
        return (
            (s < ANGLE_EQUAL_RANGE && t > -ANGLE_EQUAL_RANGE || s > -ANGLE_EQUAL_RANGE && t < ANGLE_EQUAL_RANGE) &&
            (u < ANGLE_EQUAL_RANGE && v > -ANGLE_EQUAL_RANGE || u > -ANGLE_EQUAL_RANGE && v < ANGLE_EQUAL_RANGE)
            );
    }

    // 線分a0-a1と直線b0-b1のクロスチェック
    public static bool IsCrossSpecial(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1)
    {
        float u, v;
        // Tests only whether a0 and a1 fall on opposite sides of the infinite line through b0 and
        // b1, so the length of b does not limit a hit.
        u = Vector3.SignedAngle(a0 - b0, b1 - b0, Vector3.forward);
        v = Vector3.SignedAngle(a1 - b0, b1 - b0, Vector3.forward);

        return (u < ANGLE_EQUAL_RANGE && v > -ANGLE_EQUAL_RANGE || u > -ANGLE_EQUAL_RANGE && v < ANGLE_EQUAL_RANGE);
    }

    // 線分a0-a1と線分b0-b1の交点
    public static Vector3 CrossPos(Vector3 a0, Vector3 a1, Vector3 b0, Vector3 b1)
    {
        float left, right;
        // left and right are the z parts of cross products and are proportional to the signed
        // distances of b0 and b1 from line a0-a1; the result interpolates along b at
        // left/(left-right). Example: a from (0,0) to (2,0) and b from (1,-1) to (1,1) give left
        // -2, right 2 and the point (1,0). The z of the result is always 0.
        left = Vector3.Cross(a0 - b0, a1 - b0).z;
        right = Vector3.Cross(a0 - b1, a1 - b1).z;
        Vector3 ret = Vector3.zero;
        ret.x = (b1.x * left - b0.x * right) / (left - right);
        ret.y = (b1.y * left - b0.y * right) / (left - right);
        return ret;
    }

    // プールを解除する
    public static void ClearPoolCollection<T>(ICollection<T> collection) where T : PoolObject<T>, new()
    {
        // Returns each element to its type's pool through Dispose(false), then empties the
        // collection so it no longer refers to pooled objects.
        foreach (T a in collection)
        {
            a.Dispose(false);
        }
        collection.Clear();
    }

    // 文字列を2次元配列にパース
    // 戻り値:[([[値][値],[]])]
    public static int[][] StringToArray2(string input)
    {
        // Rows split on '|' and cells on ',', so "1,2|3" gives [[1,2],[3]]. An empty or
        // non-numeric cell, as in "1,,2", makes Convert.ToInt32 throw FormatException. Null or
        // empty input returns an empty array.
        if (string.IsNullOrEmpty(input))
        {
            return new int[0][];
        }
        var array = input.Split('|');
        var retArray = new int[array.Length][];
        for (int i = 0; i < array.Length; i++)
        {
            var array2 = array[i].Split(',');
            retArray[i] = new int[array2.Length];
            for (int j = 0; j < array2.Length; j++)
            {
                retArray[i][j] = Convert.ToInt32(array2[j]);
            }
        }
        return retArray;
    }

    public static string ArrayToString(int[] array)
    {
        if (array == null)
        {
            // Null and empty arrays both produce an empty string; otherwise the values are joined
            // with commas, so {1, 2, 3} becomes "1,2,3".
            return "";
        }
        string ret = "";
        for (int i = 0; i < array.Length; i++)
        {
            if (i != 0)
            {
                ret += ",";
            }
            ret += array[i];
        }
        return ret;
    }

    public static string ArrayToString(float[] array)
    {
        if (array == null)
        {
            return "";
        }
        string ret = "";
        for (int i = 0; i < array.Length; i++)
        {
            if (i != 0)
            {
                ret += ",";
            }
            // The invariant culture keeps '.' as the decimal mark, so the text parses back with
            // StringToFloatArray1 and no decimal comma can clash with the separator.
            ret += array[i].ToString(CultureInfo.InvariantCulture);
        }
        return ret;
    }

    //文字列を配列にパース
    public static float[] StringToFloatArray1(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return new float[0];
        }
        var array = input.Split(',');
        var retArray = new float[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            // Parsed with the invariant culture to match ArrayToString(float[]); a blank entry
            // throws FormatException.
            retArray[i] = Convert.ToSingle(array[i], CultureInfo.InvariantCulture);
        }
        return retArray;
    }

    //文字列を配列にパース
    public static int[] StringToArray1(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return new int[0];
        }
        var array = input.Split(',');
        var retArray = new int[array.Length];
        for (int i = 0; i < array.Length; i++)
        {
            retArray[i] = Convert.ToInt32(array[i]);
        }
        return retArray;
    }

    //文字列を配列にパース
    public static string[] StringToStringArray1(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return new string[0];
        }
        // Entries are not trimmed, so "a, b" yields "a" and " b".
        return input.Split(',');
    }

    public static string[] StringLinesSeparate(string input)
    {
        if (string.IsNullOrEmpty(input))
        {
            return new string[0];
        }
        // Splits only on '\n', so text with Windows line endings keeps a trailing '\r' on each
        // line.
        return input.Split('\n');
    }

    public static float GetSpeedForTargetDistance(float drag, float targetDistance)
    {
        // The divisor 1 - drag * fixedDeltaTime must be positive. With a fixed step of 0.02, any
        // drag of 50 or more is rejected and 0 is returned.
        if ((1 - drag * Time.fixedDeltaTime) <= 0)
        {
            Debug.LogError("Too large drag to move.");
            return 0;
        }
        // Example: drag 5 and a fixed step of 0.02 give a divisor of 0.9, so a target of 9 returns
        // 9 / 0.9 * 5 = 50.
        return targetDistance / (1 - drag * Time.fixedDeltaTime) * drag;
    }

    public static Vector3 WorldToCanvasPosition(Vector3 position, Canvas canvas)
    {
        var rectTransform = canvas.GetComponent<RectTransform>();

        // Camera.main maps the point to viewport coordinates from 0 to 1. Scaling by the canvas
        // sizeDelta and subtracting half of it puts the origin at the canvas centre: viewport
        // (0.75, 0.5) on a 1920 by 1080 canvas gives (480, 0).
        var viewportPosition = Camera.main.WorldToViewportPoint(position);

        Vector2 worldObject_ScreenPosition = new Vector2(
        ((viewportPosition.x * rectTransform.sizeDelta.x) - (rectTransform.sizeDelta.x * 0.5f)),
        ((viewportPosition.y * rectTransform.sizeDelta.y) - (rectTransform.sizeDelta.y * 0.5f)));

        //now you can set the position of the ui element
        return worldObject_ScreenPosition;
    }

    public static Vector2 AverageVector2(Vector2[] vectors)
    {
        Vector2 sum = Vector2.zero;
        foreach (var element in vectors)
        {
            sum += element;
        }
        // An empty array divides zero by zero, so each component comes out NaN.
        sum /= vectors.Length;
        return sum;
    }

    //不同判断，考虑到0，只有实际不同的符号才返回true
    //a<0, b>=0 or a>0, b<=0
    public static bool NotSameSignZero(float a, float b)
    {
        // True when the signs differ, with zero treated as a sign of its own: (2, 0) and (0, 3)
        // are true, while (0, 0), (2, 5) and (-1, -4) are false.
        return a > 0 && b <= 0 || a == 0 && b != 0 || a < 0 && b >= 0;
    }

    //a投影到b上的长度
    public static float ProjectVectorLen(Vector2 a, Vector2 b)
    {
        // The dot product is divided by a's length, which gives b's signed length along a's
        // direction, so swapping a and b changes the result.
        return Vector2.Dot(a, b) / a.magnitude;
    }

    public static void CopyNotNullFields<T>(T from, T to)
    {
        // GetFields() lists the public fields of the runtime type of from.
        var fields = from.GetType().GetFields();

        foreach (var field in fields)
        {
            var obj = field.GetValue(from);
            // The Equals(null) test also skips Unity objects that have been destroyed, because
            // UnityEngine.Object overrides Equals. Value-type fields are boxed and never null, so
            // they are always copied, zeros included.
            if (obj != null && !obj.Equals(null))
            {
                field.SetValue(to, obj);
            }
        }
    }

    public static void SelectUI(Selectable ui)
    {
        if (ui != null)
        {
            ui.Select();
            ui.OnSelect(null);
        }
        else
        {
            // A null argument clears the EventSystem's current selection.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        }
    }

    public static bool IsIOSorAndroid()
    {
        return true;
    }

    public static bool IsRealIOSorAndroid()
    {
        return true;
    }

    public static string GetPathOfTransform(Transform t)
    {
        // Builds the hierarchy path from the root down; a Transform named Leaf under Child under
        // Root gives "Root/Child/Leaf".
        var path = t.name;
        while (t.parent != null)
        {
            t = t.parent;
            path = t.name + "/" + path;
        }
        return path;
    }
}

/// <summary>
/// Each closed type T gets its own static stack, so pooled instances of different types never mix.
/// PoolNew returns a popped instance as it was left, and this base class resets none of its fields.
/// </summary>
public class PoolObject<T> : IDisposable where T : PoolObject<T>, new()
{
    static private Stack<T> _pool = new Stack<T>();

    /// <summary>
    /// The finalizer pushes the instance back into the pool instead of letting it be collected,
    /// which keeps it alive for a later PoolNew.
    /// </summary>
    ~PoolObject()
    {
        Dispose(false);
    }

    static int cnt = 0;

    static public int PoolCount()
    {
        return _pool.Count;
    }

    static public T PoolNew()
    {
        lock (_pool)
        {
            if (_pool.Count > 0)
            {
                return _pool.Pop();
            }
            else
            {
                return new T();
            }
        }
    }

    public void Dispose()
    {
        Dispose(true);
    }

    /// <summary>
    /// In this base class only the false path pools the object. An explicit Dispose() takes the
    /// true path, which only cancels the finalizer, so that instance is never pushed back.
    /// </summary>
    public virtual void Dispose(bool disposing)
    {
        if (!disposing)
        {
            // The finalizer thread pushes here too, so the pool is locked.
            lock (_pool)
            {
                _pool.Push(this as T);
            }
        }
        else
        {
            GC.SuppressFinalize(this);
        }
    }
}

/// <summary>
/// CompareTo orders by weight, ascending, which is the order RandomWeightElement's Sort uses to
/// drop the lightest entries. Comparing against anything that is not a WeightObject throws
/// InvalidCastException.
/// </summary>
public class WeightObject : IComparable
{
    public int weight;

    public int CompareTo(object obj)
    {
        return weight.CompareTo(((WeightObject)obj).weight);
    }
}
