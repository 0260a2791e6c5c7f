/*
 * Drives the player character. FixedUpdate turns the Move and Jump actions from GameController's
 * playerActions into Rigidbody2D velocity and chooses the Walk, Jump or Idle animation, while
 * Update starts cut attacks once the cut tool is held. Ground contact comes from collision
 * callbacks: OnCollisionStay2D sets onFloor and FixedUpdate clears it after use, so it reflects
 * only the latest contacts. Landing on a Ball-layer collider opens a short window for a higher
 * jump. Items are kept in a set and shown through matching itemGos objects, and both sliding and
 * GameController's pause suspend input handling.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using InControl;
using DG.Tweening;

public class PlayerController : MonoBehaviour
{
    public Transform cutPoint;
    public float runSpeed;
    public float jumpSpeed;
    public float ballJumpSpeed;
    public Transform footPoint;
    public Transform nearFootPoint;
    public tk2dSpriteAnimator cutAnimator;
    public GameObject cut;

    [Serializable]
    public class ItemGo
    {
        public ItemPick.ItemType type;
        public GameObject go;
    }
    public List<ItemGo> itemGos;

    private bool flipX = false;
    private Rigidbody2D rgBody;
    private bool onFloor = true;
    private HashSet<ItemPick.ItemType> itemGot;
    private bool hasCut;
    public int cutLevel;
    public int maxLevel = 4;
    /// <summary>
    /// Seconds after touching a Ball-layer collider during which holding Jump gives ballJumpSpeed.
    /// </summary>
    private const float BallJumpTimeWindow = 0.2f;
    /// <summary>
    /// Time since level load of the last ball landing. -100 keeps the window closed at start and
    /// after JumpOnBall.
    /// </summary>
    private float onBall = -100f;
    private tk2dSpriteAnimator animator;
    private bool attacking = false;
    private MyPlayerActions playerActions;
    private bool isSliding;
    private GameObject gettingItem;
    /// <summary>
    /// Set while standing on a zero-friction material. Zero input then leaves the x velocity
    /// untouched, so the body keeps sliding.
    /// </summary>
    private bool disableXControll;
    private Vector2 backupSmooth;

    // Use this for initialization
    void Awake()
    {
        // The cut tool and item objects start hidden; GetCutTool and GetItem make them visible.
        // itemGot and animator are set here rather than in Start so HasItem works early and Start
        // can subscribe to the animator.
        cut.SetActive(false);
        foreach (var itemGo in itemGos)
        {
            itemGo.go.SetActive(false);
        }
        itemGot = new HashSet<ItemPick.ItemType>();
        animator = GetComponent<tk2dSpriteAnimator>();
    }

    void Start()
    {
        rgBody = GetComponent<Rigidbody2D>();
        cutAnimator.AnimationCompleted += OnCutAnimationEnd;
        animator.AnimationCompleted += OnAnimationEnd;
        animator.AnimationEventTriggered += OnAnimationTrigger;
 
        // GameController.Instance must already exist when Start runs.
        playerActions = GameController.Instance.playerActions;

    }

    private void OnAnimationTrigger(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
    {
        // Animation frames tagged "Step" play the walk sound.
        if (clip.frames[frame].eventInfo == "Step")
        {
            GameController.Instance.PlaySFX(GameController.Instance.clips.clipWalk);
        }
    }

    private void OnCutAnimationEnd(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        // The animator parameter here is the cut tool's animator, which returns to CutIdle after
        // each cut.
        animator.Play("CutIdle");
    }

    private void OnAnimationEnd(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        // Clearing attacking lets Update start a new cut and lets FixedUpdate pick movement
        // animations again.
        if (clip.name == "Attack")
        {
            attacking = false;
            animator.Play("Idle");
        }
    }

    internal void GetItem(ItemPick.ItemType itemType)
    {
        // Any type other than Ball plays the car show. The game stays paused until the show calls
        // AfterGetItemEnd, and the type is recorded even when no itemGos entry matches.
        var go = itemGos.Find(p => p.type == itemType);
        if (go != null)
        {
            go.go.SetActive(true);
            gettingItem = go.go;
            if (itemType == ItemPick.ItemType.Ball)
            {
                GameController.Instance.pickShow.PlayBall(AfterGetItemEnd);
            }
            else
            {
                GameController.Instance.pickShow.PlayCar(AfterGetItemEnd);
            }
            GameController.Instance.PlaySFX(GameController.Instance.clips.clipInteractable);
            GameController.Instance.Pause();
        }
        if (!itemGot.Contains(itemType))
        {
            itemGot.Add(itemType);
        }
    }

    void AfterGetItemEnd()
    {
        GameController.Instance.Resume();
    }

    void AfterGetItemZoom()
    {
        Invoke("AfterGetItemShow", 0);
    }

    void AfterGetItemShow()
    {
        GameController.Instance.CameraFocusRemoveObject(gettingItem, null, 1f, true);
        animator.Play("Idle");
    }

    internal GameObject ReadyUseItem(ItemPick.ItemType itemType, float direction = 0)
    {
        animator.Play("GetItem");
        // An Attack cut short by another clip never ends, so it is ended here.
        attacking = false;
        var item = itemGos.Find(p => p.type == itemType);
        if (item != null)
        {
            // A direction of 0 keeps the current facing; a negative one faces left.
            if (direction != 0)
            {
                SetFlipX(direction < 0);
            }
            return item.go;
        }
        return null;
    }

    internal void UseItem(ItemPick.ItemType itemType, float direction = 0)
    {
        var item = itemGos.Find(p => p.type == itemType);
        if (item != null)
        {
            // Only Ball plays Throw; every type is hidden and removed from the owned set.
            item.go.SetActive(false);
            if (itemType == ItemPick.ItemType.Ball)
            {
                animator.Play("Throw");
            }
        }
        if (itemGot.Contains(itemType))
        {
            itemGot.Remove(itemType);
        }
        if (direction != 0)
        {
            SetFlipX(direction < 0);
        }
    }

    public void GetCutTool()
    {
        if (!hasCut)
        {
            hasCut = true;
            cut.SetActive(true);
        }
        // cutLevel rises on every call, but the sound, spin and scale run only up to maxLevel.
        // Spin is 5 turns in 1.1 s, with FastBeyond360 so the full turns are kept. Scale pops to 1
        // + (cutLevel + 1) * 0.3 and settles at 1 + (cutLevel - 1) * 0.3, so level 2 gives 1.9,
        // then 1.3.
        cutLevel++;
        if (cutLevel <= maxLevel)
        {
            GameController.Instance.PlaySFX(GameController.Instance.clips.clipUpgrade);
            cut.transform.DOLocalRotate(new Vector3(0, 0, 360 * 5), 1.1f, RotateMode.FastBeyond360);
            cut.transform.DOScale(1 + (cutLevel + 2 - 1) * 0.3f, 0.7f).OnComplete(() =>
            {
                cut.transform.DOScale(1 + (cutLevel - 1) * 0.3f, 0.4f);
            });
        }

    }

    internal void StopMoving()
    {
        rgBody.velocity = Vector2.zero;
    }


    void Update()
    {
        if (GameController.Instance.IsPause)
        {
            return;
        }
        if (isSliding)
        {
            return;
        }
        // Reset every frame, so GameController's cut flag is true only on the frame an attack
        // starts.
        GameController.Instance.cut = false;
        // WasPressed reacts only to a new press, and attacking blocks another cut until Attack
        // ends or ReadyUseItem or StartSlide clears it.
        if (hasCut && playerActions.Cut.WasPressed && !attacking)
        {
            GameController.Instance.cut = true;
            GameController.Instance.cutPos = cutPoint.position;
            cutAnimator.Play("Cut");
            animator.Play("Attack");
            attacking = true;
            GameController.Instance.PlaySFX(GameController.Instance.clips.clipCut);
        }
    }

    void FixedUpdate()
    {
        if (GameController.Instance.IsPause)
        {
            return;
        }

        if (!isSliding)
        {
            float horizontal = playerActions.Move.Value;
            Vector2 curSpeed = rgBody.velocity;
            // On a zero-friction floor with no input, x keeps its momentum: moving at 4 stays at 4
            // until input overwrites it.
            if (horizontal != 0 || !disableXControll)
            {
                curSpeed.x = horizontal * runSpeed;
            }
            if (!attacking)
            {
                if (!onFloor)
                {
                    animator.Play("Jump");
                }
                else
                {
                    if (horizontal != 0)
                    {
                        animator.Play("Walk");
                    }
                    else
                    {
                        animator.Play("Idle");
                    }
                }
            }

            // Plays the landing sound when onFloor turns true after being false on the previous
            // step.
            if (onFloor && !lastOnFloor)
            {
                GameController.Instance.PlaySFX(GameController.Instance.clips.clipWalk);
            }

            // The floor jump wins over the ball jump. IsPressed is true while the button is held,
            // so holding Jump jumps again on each grounded step.
            if (onFloor && playerActions.Jump.IsPressed)
            {
                curSpeed.y = jumpSpeed;
            }
            else if ((Time.timeSinceLevelLoad - onBall) <= BallJumpTimeWindow && playerActions.Jump.IsPressed)
            {
                curSpeed.y = ballJumpSpeed;
            }
            rgBody.velocity = curSpeed;
            lastOnFloor = onFloor;
            // Cleared so that only contacts reported after this step can mark the player as
            // grounded again.
            onFloor = false;
        }

        // Outside the sliding check, so facing follows velocity during slides too; zero x velocity
        // keeps the current facing.
        if (rgBody.velocity.x != 0)
        {
            SetFlipX(rgBody.velocity.x < 0);
        }
    }

    private bool lastOnFloor;

    private void SetFlipX(bool flipX)
    {
        if (this.flipX != flipX)
        {
            this.flipX = flipX;
            // GetComponent runs only when the facing changes.
            GetComponent<tk2dSprite>().FlipX = flipX;
        }
    }

    void OnCollisionStay2D(Collision2D collision)
    {
        // A contact counts as ground when it lies at or below nearFootPoint and its normal points
        // up.
        disableXControll = false;
        foreach (ContactPoint2D contact in collision.contacts)
        {
            if (contact.point.y <= nearFootPoint.position.y && contact.normal.y > 0)
            {
                onFloor = true;
                if (collision.collider.sharedMaterial != null)
                {
                    if (collision.collider.sharedMaterial.friction == 0)
                    {
                        disableXControll = true;
                    }
                }
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        foreach (ContactPoint2D contact in collision.contacts)
        {
            // Records the time of a landing on a Ball-layer collider. If Jump is already held, the
            // bounce happens at once instead of waiting for FixedUpdate.
            if (contact.point.y <= nearFootPoint.position.y && contact.normal.y > 0 && collision.collider.gameObject.layer == LayerMask.NameToLayer("Ball"))
            {
                onBall = Time.timeSinceLevelLoad;
                if (playerActions.Jump.IsPressed)
                {
                    JumpOnBall();
                }
            }
        }
    }

    private void JumpOnBall()
    {
        // Closes the window so FixedUpdate does not apply the ball jump a second time.
        onBall = -100f;
        Vector2 curSpeed = rgBody.velocity;
        float horizontal = playerActions.Move.Value;
        if (horizontal != 0 || !disableXControll)
        {
            curSpeed.x = horizontal * runSpeed;
        }
        curSpeed.y = ballJumpSpeed;

        rgBody.velocity = curSpeed;
    }

    public bool HasItem(ItemPick.ItemType itemType)
    {
        return itemGot.Contains(itemType);
    }

    internal void StartSlide()
    {
        // While sliding, Update and FixedUpdate leave movement and cutting alone. Calling this
        // again during a slide changes nothing.
        if (!isSliding)
        {
            isSliding = true;
            animator.Play("Slide");
            attacking = false;
        }
    }

    internal void StopSlide()
    {
        if (isSliding)
        {
            isSliding = false;
            animator.Play("Idle");
        }
    }
}
