/*
 * Central scene controller reached through the static Instance. It plays sounds and owns the
 * interact button and camera focus used by the trigger scripts. LateUpdate watches for the boss to
 * be cut or destroyed; after BossDeadWaitTime it runs OpenWindowProcess, which opens the window,
 * shows the first money group, restores the "Last" camera room and starts a MoneyTime countdown.
 * The countdown ends in Win when time runs out or Skip is pressed, or in RealWin once every Money
 * in both groups is collected. Pause sets IsPause and stops the player during camera moves until
 * Resume.
 */
using Com.LuisPedroFonseca.ProCamera2D;
using DG.Tweening;
using InControl;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Links a resettable object to the rooms that trigger its reset; OnRoomChange reads both lists.
/// </summary>
[Serializable]
public class ResetObjectsRoom
{
    public ResetObjects obj;
    public List<int> rooms;
    public List<int> forceEnterRooms;
}

[Serializable]
public class Clips
{
    public AudioClip clipCut;
    public AudioClip clipWalk;
    public AudioClip clipCrush;
    public AudioClip clipUpgrade;
    public AudioClip clipInteractable;
    public AudioClip clipMoney;
    public AudioClip clipOpenDoor;
    public AudioClip clipBoom;
    public AudioClip clipNeedLevel;
    public AudioClip clipWin;
    public AudioClip bgmMoneyStage;
    public AudioClip clipButton;
    public AudioClip clipMoneyClock;
    public AudioClip clipMoneyClockEnd;
    public AudioClip clipCar;
    public AudioClip clipDropOnFloor;
    public AudioClip clipLightOn;
    public AudioClip clipOpenWindow;
    public AudioClip clipWindowWind;
    public AudioClip clipThrow;
}

public class GameController : MonoBehaviour
{
    private static GameController _instance;
    /// <summary>
    /// Assigned in Awake and never cleared, so it is null for any caller that runs before this
    /// object's Awake.
    /// </summary>
    public static GameController Instance
    {
        get
        {
            return _instance;
        }
    }

    public bool cut = false;
    public Vector3 cutPos;

    public PlayerController player;
    public Clips clips;
    public AudioSource sfxSource;
    public AudioSource bgmSource;

    /// <summary>
    /// Set true by BallPlayTrigger once the thrown ball starts falling.
    /// </summary>
    public bool littleBallOk;

    public List<ResetObjectsRoom> resetRooms;

    public void PlaySFX(AudioClip clip)
    {
        sfxSource.PlayOneShot(clip);
    }

    private Room lastRoom;

    /// <summary>
    /// &amp;&amp; binds tighter than ||, so an object resets when leaving one of its rooms if
    /// ShouldReset agrees, or on entering any forceEnterRooms room regardless. Reset returns the
    /// object that is kept from then on.
    /// </summary>
    public void OnRoomChange(int to, int from)
    {
        for (int i = 0; i < resetRooms.Count; i++)
        {
            if (resetRooms[i].rooms.Contains(from) && resetRooms[i].obj.ShouldReset() || resetRooms[i].forceEnterRooms.Contains(to))
            {
                resetRooms[i].obj = resetRooms[i].obj.Reset();
            }
        }
    }
    public MyPlayerActions playerActions;

    private void Awake()
    {
        _instance = this;
        playerActions = MyPlayerActions.CreateWithDefaultBindings();
    }

    private void OnDestroy()
    {
        playerActions.Destroy();
    }

    private void InitInput()
    {
    }

    // Use this for initialization
    void Start()
    {
        // The "Last" room is taken out of ProCamera2DRooms at start and held here, so the camera
        // cannot use it until OpenWindowProcess adds it back.
        lastRoom = ProCamera2D.Instance.GetComponent<ProCamera2DRooms>().GetRoom("Last");
        ProCamera2D.Instance.GetComponent<ProCamera2DRooms>().RemoveRoom(lastRoom.ID);

        openDoorTrigger.OnTrigger += () =>
        {
            PlaySFX(clips.clipOpenDoor);
            door.Open(null);
            ShowInnerMoney();
        };

        RefreshMoney();
        if (moneyGroup1 != null)
        {
            moneyGroup1.SetActive(false);
        }
        if (moneyGroup2 != null)
        {
            moneyGroup2.SetActive(false);
        }

        // The counts include inactive children because both groups were just hidden; money must
        // reach this total for RealWin.
        TotalMoneyCount = moneyGroup1.GetComponentsInChildren<Money>(true).Length + moneyGroup2.GetComponentsInChildren<Money>(true).Length;
        Debug.Log("money count " + TotalMoneyCount);

        moneyUIGo.SetActive(false);
        uiTimeText.gameObject.SetActive(false);
        buttonSkipToWin.gameObject.SetActive(false);
        ending.gameObject.SetActive(false);
        realWinShow.SetActive(false);
        exitButton.gameObject.SetActive(false);

        interactButton.gameObject.SetActive(false);
    }

    public Paper boss;
    public WindowOut windowOut;
    public WindowOut door;

    public RegionTrigger openDoorTrigger;
    public Text moneyText;

    public GameObject moneyUIGo;
    public GameObject moneyGroup1;
    public GameObject moneyGroup2;

    public Animator uiMsgAnimator;
    public Text uiMsgText;

    public Text uiTimeText;
    public WinTrigger winTrigger;
    public Button buttonSkipToWin;

    public Text winTimeText;
    public GameObject realWinShow;

    public Image fadeUI;
    public Button exitButton;

    public TouchButtonControl interactButton;
    public Sprite interactButtonDefaultSprite;
    public PickShow pickShow;
    public EndingControl ending;

    public ParticleSystem floatParticle;

    public float volumeMoneyStage;

    // Update is called once per frame
    void Update()
    {
        if (Input.GetButtonDown("Restart"))
        {
            SceneManager.LoadScene("game2020");
        }

        CheckMsgUI();
        CheckTime();
        CheckInteract();

        // Checked every frame while the countdown runs; collecting everything ends it early with
        // RealWin instead of Win.
        if (isStartCounting && money >= TotalMoneyCount)
        {
            isStartCounting = false;
            RealWin();
        }

        if (Input.GetKeyDown(KeyCode.F1))
        {
            bgmSource.gameObject.SetActive(!bgmSource.gameObject.activeSelf);
        }
    }

    public float MoneyTime = 180f;

    private void LateUpdate()
    {
        CheckBoss();
    }

    [SerializeField]
    protected float BossDeadWaitTime = 5f;

    public bool IsPause { get; private set; }

    /// <summary>
    /// A destroyed boss compares equal to null through Unity's overloaded ==, so deleting it counts
    /// the same as cutting it. isBossDead latches, so the BossDeadWaitTime wait and
    /// StartOpenWindowProcess happen once.
    /// </summary>
    private void CheckBoss()
    {
        if (!isBossDead)
        {
            if (boss == null || boss.gameObject == null || boss.HasBeenCut)
            {
                isBossDead = true;
                isBossCounting = true;
            }
        }
        else
        {
            if (isBossCounting)
            {
                bossCountingTime += Time.deltaTime;
                if (bossCountingTime >= BossDeadWaitTime)
                {
                    isBossCounting = false;
                    StartOpenWindowProcess();
                }
            }
        }
    }

    private void StartOpenWindowProcess()
    {
        StartCoroutine(OpenWindowProcess());
    }

    private IEnumerator OpenWindowProcess()
    {
        // The game stays paused from here until Resume below, after the window has opened and the
        // camera has let go.
        Pause();

        if (moneyGroup1 != null)
        {
            moneyGroup1.SetActive(true);
        }

        ProCamera2D.Instance.AddCameraTarget(windowOut.transform, 10, 10, 1f);
        yield return new WaitForSeconds(1f);
        PlaySFX(clips.clipOpenWindow);
        windowOut.Open(() =>
        {
            isWindowOpend = true;
            PlaySFX(clips.clipWindowWind);
        });
        // Polls each frame until windowOut.Open calls back; until then the coroutine and the pause
        // both hold.
        while (!isWindowOpend)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        ProCamera2D.Instance.RemoveCameraTarget(windowOut.transform, 1f);

        Resume();
        PlaySFX(clips.clipWin);

        // Swaps the "Window" camera room for the "Last" room removed in Start.
        ProCamera2D.Instance.GetComponent<ProCamera2DRooms>().RemoveRoom("Window");
        ProCamera2D.Instance.GetComponent<ProCamera2DRooms>().Rooms.Add(lastRoom);

        moneyUIGo.gameObject.SetActive(true);
        uiTimeText.gameObject.SetActive(true);

        isStartCounting = true;
        // Start of the countdown for CheckTime; timeSinceLevelLoad keeps running while IsPause is
        // set.
        timeStartCount = Time.timeSinceLevelLoad;
        buttonSkipToWin.gameObject.SetActive(true);

        floatParticle.gameObject.SetActive(true);

        // Fades the music to silence over one second, then swaps in bgmMoneyStage and fades it up
        // to volumeMoneyStage.
        bgmSource.DOFade(0, 1).OnComplete(() =>
        {
            bgmSource.DOFade(volumeMoneyStage, 1f);
            bgmSource.clip = clips.bgmMoneyStage;
            bgmSource.Play();
        });
    }

    private bool isBossDead = false;
    private bool isBossCounting = false;
    private float bossCountingTime = 0f;

    private bool isWindowOpend = false;

    private bool isStartCounting = false;
    private float timeStartCount;

    public int TotalMoneyCount { get; private set; }

    private int money = 0;

    /// <summary>
    /// Shows the money UI on the first pickup, counts the pickup, bounces the counter and plays a
    /// sound; the check against TotalMoneyCount happens in Update.
    /// </summary>
    public void GotOneMoney()
    {
        if (!moneyUIGo.gameObject.activeSelf)
        {
            moneyUIGo.gameObject.SetActive(true);
        }

        money++;
        moneyUIGo.GetComponent<Animator>().Play("Jump");

        RefreshMoney();
        Instance.PlaySFX(clips.clipMoney);
    }

    private void RefreshMoney()
    {
        moneyText.text = money.ToString();
    }

    public void ShowInnerMoney()
    {
        if (moneyGroup2 != null)
        {
            if (!moneyGroup2.activeSelf)
            {
                moneyGroup2.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Each call restarts the five-second timer, so a new message stays up for its full time before
    /// CheckMsgUI plays FadeOut.
    /// </summary>
    public void ShowMsg(string msg)
    {
        if (!uiMsgAnimator.gameObject.activeSelf)
        {
            uiMsgAnimator.gameObject.SetActive(true);
        }

        uiMsgText.text = msg;
        uiMsgAnimator.Play("Show");

        isShowingMsg = true;
        showMsgTime = 0f;
    }

    private float ShowMsgMaxTime = 5f;

    private bool isShowingMsg = false;
    private float showMsgTime = 0f;

    private void CheckMsgUI()
    {
        if (isShowingMsg)
        {
            showMsgTime += Time.deltaTime;
            if (showMsgTime >= ShowMsgMaxTime)
            {
                uiMsgAnimator.Play("FadeOut");
                isShowingMsg = false;
            }
        }
    }

    int finalLeft = 9999;
    /// <summary>
    /// -1 makes the first frame's whole second (0) count as new, so the clock sound plays at once.
    /// </summary>
    float lastSeconds = -1;

    private void CheckTime()
    {
        if (isStartCounting)
        {
            // For example, MoneyTime 180 and 65.3 seconds elapsed give left 114.7 and seconds 114,
            // shown as "01:54".
            float totalUseTime = Time.timeSinceLevelLoad - timeStartCount;
            float left = MoneyTime - totalUseTime;
            int seconds = (int)left;
            finalLeft = seconds;
            uiTimeText.text = string.Format("{0:00}:{1:00}", seconds / 60, seconds % 60);

            if (left <= 0)
            {
                isStartCounting = false;
                PlaySFX(clips.clipMoneyClockEnd);
                Win();
            }
            else
            {
                // Ticks when the elapsed whole second changes and is even, so the clock sounds
                // about every two seconds; a frame that jumps past an even second plays nothing.
                if ((int)totalUseTime > (int)lastSeconds)
                {
                    if ((int)totalUseTime % 2 == 0)
                    {
                        PlaySFX(clips.clipMoneyClock);
                    }
                }
            }

            lastSeconds = totalUseTime;
        }
    }

    public void Skip()
    {
        Win();
    }

    bool winCalled = false;

    /// <summary>
    /// winCalled makes repeat calls do nothing. The screen fades to black over one second. While it
    /// is covered, the ending is swapped in: the player, the touch camera and the camera rooms are
    /// switched off, and the orthographic size is set to 8. The screen then fades back in, the
    /// ending plays and the exit button appears three seconds later.
    /// </summary>
    public void Win()
    {
        if (winCalled)
            return;

        isStartCounting = false;
        winCalled = true;
        buttonSkipToWin.gameObject.SetActive(false);
        uiTimeText.gameObject.SetActive(false);

        fadeUI.DOFade(1, 1).OnComplete(() =>
        {
            ending.gameObject.SetActive(true);
            realWinShow.gameObject.SetActive(false);
            TouchManager.Camera.gameObject.SetActive(false);
            Instance.player.gameObject.SetActive(false);
            ProCamera2D.Instance.GetComponent<ProCamera2DRooms>().enabled = false;

            Camera.main.orthographicSize = 8f;

            fadeUI.DOFade(0, 1).OnComplete(() =>
            {
                ending.Play();
                Invoke("ShowExitButton", 3f);
            });
        });
    }

    public void ShowExitButton()
    {
        exitButton.gameObject.SetActive(true);
    }

    public void OnClickRestart()
    {
        SceneManager.LoadScene("Start");
    }

    bool realWinCalled = false;
    /// <summary>
    /// Copies the remaining time shown before hiding the timer, then fades to black over five
    /// seconds and shows realWinShow. Unlike Win, it leaves the camera rooms on and does not play
    /// the ending.
    /// </summary>
    public void RealWin()
    {
        if (realWinCalled)
            return;

        realWinCalled = true;
        buttonSkipToWin.gameObject.SetActive(false);
        uiTimeText.gameObject.SetActive(false);

        winTimeText.text = uiTimeText.text;

        fadeUI.DOFade(1, 5).OnComplete(() =>
        {
            realWinShow.gameObject.SetActive(true);
            TouchManager.Camera.gameObject.SetActive(false);
            Instance.player.gameObject.SetActive(false);
            fadeUI.DOFade(0, 1).OnComplete(() =>
            {
            });
        });
    }

    /// <summary>
    /// Only one handler is held: each call replaces OnClickInteractButton, so the latest trigger
    /// wins. The sound plays only if the button was hidden, and a null sprite falls back to the
    /// default.
    /// </summary>
    public void ShowInteractButton(Action onClick, Sprite sprite = null, bool playSfx = false)
    {
        if (!interactButton.gameObject.activeSelf)
        {
            interactButton.gameObject.SetActive(true);
            if (playSfx)
            {
                PlaySFX(clips.clipInteractable);
            }
        }

        if (sprite == null)
        {
            interactButton.button.IdleSprite = interactButtonDefaultSprite;
            interactButton.button.BusySprite = interactButton.button.IdleSprite;
        }
        else
        {
            interactButton.button.IdleSprite = sprite;
            interactButton.button.BusySprite = interactButton.button.IdleSprite;
        }

        OnClickInteractButton = onClick;

        isInteractable = true;
    }

    private bool isInteractable = false;
    private Action OnClickInteractButton;

    /// <summary>
    /// Also clears the handler, so CheckInteract cannot run an old action.
    /// </summary>
    public void HideInteractButton()
    {
        OnClickInteractButton = null;
        interactButton.gameObject.SetActive(false);

        isInteractable = false;
    }

    private bool zoomed = false;
    private float zoomSize = 0f;

    /// <summary>
    /// Each call replaces the pending callback and restarts the timer, so only the latest
    /// onCompleted runs, time seconds later and after Resume. The zoom applies only when not
    /// already zoomed, so nested focuses zoom once.
    /// </summary>
    public void CameraFocusOnObject(GameObject go, GameObject go2, Action onCompleted, bool zoomIn = false, float time = 1f)
    {
        ProCamera2D.Instance.AddCameraTarget(go.transform, 10, 10, time);
        if (go2 != null)
        {
            ProCamera2D.Instance.AddCameraTarget(go2.transform, 10, 10, time);
        }
        this.OnCameraFocusCompleted = onCompleted;

        if (!zoomed)
        {
            if (zoomIn)
            {
                zoomed = true;
                // Kept so that CameraFocusRemoveObject can zoom by the opposite amount.
                zoomSize = -4;
                ProCamera2D.Instance.Zoom(zoomSize, time);
            }
        }

        Pause();
        CancelInvoke("CameraFocusCompleted");
        Invoke("CameraFocusCompleted", time);
    }

    private Action OnCameraFocusCompleted;

    private void CameraFocusCompleted()
    {
        Resume();
        OnCameraFocusCompleted?.Invoke();
    }

    /// <summary>
    /// The zoom is undone only when zoomOut is true and a zoom is active; BallPlayTrigger passes
    /// false to keep the zoom for its follow-up focus.
    /// </summary>
    public void CameraFocusRemoveObject(GameObject go, GameObject go2 = null, float time = 1f, bool zoomOut = true)
    {
        ProCamera2D.Instance.RemoveCameraTarget(go.transform, time);
        if (go2 != null)
        {
            ProCamera2D.Instance.RemoveCameraTarget(go2.transform, time);
        }

        if (zoomOut)
        {
            if (zoomed)
            {
                zoomed = false;
                ProCamera2D.Instance.Zoom(-zoomSize, time);
            }
        }
    }

    private void CheckInteract()
    {
        if (!isInteractable)
        {
            return;
        }

        // Fires once, on the frame the button is pressed.
        if (playerActions.Interact.WasPressed)
        {
            // Runs the handler from the latest ShowInteractButton; the handlers in UseBall and
            // UseCar hide the button themselves.
            OnClickInteractButton?.Invoke();
        }
    }

    /// <summary>
    /// Resume only clears the flag, so the player is stopped here but not restarted.
    /// </summary>
    public void Pause()
    {
        IsPause = true;
        player.StopMoving();
    }

    public void Resume()
    {
        IsPause = false;
    }
}
