/*
 * Collects keyboard, gamepad and on-screen touch input into per-command state that gameplay code
 * reads through the shared Instance. Awake builds the command tables, Update refreshes the button
 * flags and the left stick each frame, and the touch handlers write into the same dictionaries. A
 * press can be read three ways: down this frame, held, or down within a recent time window. That
 * window stays open until ConsumeCmd clears it, which lets a press be buffered briefly.
 */
using System.Collections.Generic;
using UnityEngine;
using InControl;

public enum InputCmd
{
    Jump,
}

public class InputController : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake, and read through Instance, which is null until then.
    /// </summary>
    private static InputController _instance;

    Vector2 axisL = Vector2.zero;
    Vector2 axisR = Vector2.zero;
    Vector2 axisLRaw = Vector2.zero;
    Vector2 axisRRaw = Vector2.zero;

    /// <summary>
    /// Seconds since each command's last press; the entry is absent before the first press and
    /// after ConsumeCmd.
    /// </summary>
    Dictionary<InputCmd, float> cmdLastDown = new Dictionary<InputCmd, float>();
    Dictionary<InputCmd, bool> cmdCurrentDown = new Dictionary<InputCmd, bool>();
    Dictionary<InputCmd, bool> cmdCurrentPressing = new Dictionary<InputCmd, bool>();
    Dictionary<InputCmd, bool> cmdTouchCurrentFrame = new Dictionary<InputCmd, bool>();

    /// <summary>
    /// Commands linked by SetCmdSame, so consuming one also consumes its partners.
    /// </summary>
    Dictionary<InputCmd, List<InputCmd>> cmdSame = new Dictionary<InputCmd, List<InputCmd>>();

    Dictionary<InputCmd, string> inputCmdButton;
    Dictionary<InputCmd, AxisCmd> inputCmdAxis;

    Dictionary<string, float> lastAxis = new Dictionary<string, float>();

    public static InputController Instance { get { return _instance; } }

    private struct AxisCmd
    {
        public string name;
        public float sign;
    }

    private void Awake()
    {
        // A later duplicate destroys its whole GameObject, and the first instance stays.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _instance = this;

        InitButtons();
    }

    void InitButtons()
    {
        inputCmdButton = new Dictionary<InputCmd, string>()
        {
            { InputCmd.Jump, "Jump" },
        };

        inputCmdAxis = new Dictionary<InputCmd, AxisCmd>()
        {
        };

        // Every command in either table gets an entry here. The getters and ConsumeCmd index these
        // dictionaries directly, so a command missing from both tables throws
        // KeyNotFoundException.
        foreach (var pair in inputCmdButton)
        {
            cmdCurrentPressing[pair.Key] = false;
            cmdCurrentDown[pair.Key] = false;
            cmdTouchCurrentFrame[pair.Key] = false;
            cmdSame[pair.Key] = new List<InputCmd>();
        }

        foreach (var pair in inputCmdAxis)
        {
            cmdCurrentPressing[pair.Key] = false;
            cmdCurrentDown[pair.Key] = false;
            cmdTouchCurrentFrame[pair.Key] = false;
            cmdSame[pair.Key] = new List<InputCmd>();
            lastAxis[pair.Value.name] = 0.0f;
        }
    }

    /// <summary>
    /// Links both ways; ConsumeCmd follows links only one level deep, so the two-way link forms no
    /// loop.
    /// </summary>
    void SetCmdSame(InputCmd a, InputCmd b)
    {
        cmdSame[a].Add(b);
        cmdSame[b].Add(a);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        foreach (var pair in inputCmdButton)
        {
            // A touch press skips one Update so the cmdCurrentDown set by TouchCmdDown survives
            // it; the Update after that clears it.
            if (cmdTouchCurrentFrame[pair.Key])
            {
                // 触屏按下，当前只有触屏状态
                cmdTouchCurrentFrame[pair.Key] = false;
                continue;
            }

            cmdCurrentDown[pair.Key] = false;
            if (cmdLastDown.ContainsKey(pair.Key))
            {
                // Aging happens before the down check, so a press in this frame reads 0.
                cmdLastDown[pair.Key] += Time.deltaTime;
            }

            // 键盘、手柄按键
            if (Input.GetButtonDown(pair.Value))
            {
                cmdCurrentDown[pair.Key] = true;
                cmdCurrentPressing[pair.Key] = true;
                cmdLastDown[pair.Key] = 0;
            }
            else if (Input.GetButtonUp(pair.Value))
            {
                cmdCurrentPressing[pair.Key] = false;
            }
        }

        axisL.x = Input.GetAxis("Horizontal");
        axisL.y = Input.GetAxis("Vertical");
        // Clamps diagonals: (1, 1) has magnitude about 1.414 and becomes about (0.707, 0.707).
        if (axisL.magnitude > 1)
        {
            axisL.Normalize();
        }
        axisLRaw.x = Input.GetAxisRaw("Horizontal");
        axisLRaw.y = Input.GetAxisRaw("Vertical");
        if (axisLRaw.magnitude > 1)
        {
            axisLRaw.Normalize();
        }
    }

    /// <summary>
    /// 判断按键在本帧是否按下
    /// </summary>
    /// <param name="cmd"></param>
    /// <returns></returns>
    public bool GetCmdDown(InputCmd cmd, float time = 0f)
    {
        if (time == 0f)
        {
            return cmdCurrentDown[cmd];
        }
        // With a window, this is true while the last unconsumed press is at most time seconds old.
        // For example, a press 0.05 s ago with time 0.1 gives true, and past 0.1 s it gives false.
        return cmdLastDown.ContainsKey(cmd) && cmdLastDown[cmd] <= time;
    }

    /// <summary>
    /// 清除输入
    /// </summary>
    /// <param name="cmd"></param>
    public void ConsumeCmd(InputCmd cmd, bool includeSame = true)
    {
        // Clears both the buffered press and this frame's down flag, but leaves cmdCurrentPressing
        // unchanged.
        if (cmdLastDown.ContainsKey(cmd))
        {
            cmdLastDown.Remove(cmd);
        }
        cmdCurrentDown[cmd] = false;
        if (includeSame)
        {
            foreach (var item in cmdSame[cmd])
            {
                // Passing false stops the recursion after one level.
                ConsumeCmd(item, false);
            }
        }
    }

    /// <summary>
    /// 判断按键是否被按住中
    /// </summary>
    /// <param name="cmd"></param>
    /// <returns></returns>
    public bool GetCmdPressing(InputCmd cmd)
    {
        return cmdCurrentPressing[cmd];
    }

    /// <summary>
    /// 获取左摇杆输入
    /// </summary>
    /// <returns></returns>
    public Vector2 GetAxisL()
    {
        return axisL;
    }

    public Vector2 GetAxisLRaw()
    {
        return axisLRaw;
    }

    public Vector2 GetAxisR()
    {
        return axisR;
    }

    public bool GetAxisLPressing()
    {
        // Reads the smoothed axis rather than the raw one, so any small leftover value counts as
        // pressing.
        return axisL.x != 0f || axisL.y != 0f;
    }

    public bool GetAxisRPressing()
    {
        return axisR.x != 0f || axisR.y != 0f;
    }

    /// <summary>
    /// 触屏按键按下
    /// </summary>
    /// <param name="cmd"></param>
    public void TouchCmdDown(InputCmd cmd)
    {
        cmdCurrentPressing[cmd] = true;
        cmdCurrentDown[cmd] = true;
        cmdTouchCurrentFrame[cmd] = true;
        // Resets the timer like a keyboard press, so GetCmdDown with a window also sees touch
        // presses.
        cmdLastDown[cmd] = 0;
    }

    /// <summary>
    /// 触屏按键抬起
    /// </summary>
    /// <param name="cmd"></param>
    public void TouchCmdUp(InputCmd cmd)
    {
        // Release only ends holding; the down flag and the timer run out on their own.
        cmdCurrentPressing[cmd] = false;
    }

    /// <summary>
    /// 触屏按键脱离区域
    /// </summary>
    /// <param name="cmd"></param>
    public void TouchCmdExit(InputCmd cmd)
    {
        cmdCurrentPressing[cmd] = false;
    }
}
