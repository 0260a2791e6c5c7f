/*
 * Lets a player carrying a Ball item throw it at a target to switch on a light. Entering the
 * trigger offers the interact button for UseBall, which readies the item and zooms the camera onto
 * it. When that focus ends, GameController calls BallThrow to spawn and launch the thrown body.
 * Update then waits for it to start falling before setting littleBallOk, fading sprites, flipping
 * the switch and releasing the camera.
 */
using DG.Tweening;
using UnityEngine;

public class BallPlayTrigger : MonoBehaviour
{
    public GameObject carPrefab;
    public float speed;

    public Transform pos;
    public Transform targetPos;

    public GameObject focus;

    private Transform bakFocus;

    public float time;

    private bool used = false;

    public SpriteRenderer[] fadeTexture;

    public Sprite interactButtonSprite;

    public Animator switchAnimator;

    public string switchAni;

    public Animator blackAnimator;

    public string blackAni;

    private GameObject readyBallGo;
    private GameObject ballGo;
    private bool ballThrowing = false;

    private float g = -9.81f;

    // Use this for initialization
    void Start()
    {
        // Activated at start so that blackAnimator can later play blackAni from RealTurnOnLight.
        blackAnimator.gameObject.SetActive(true);
    }

    // Update is called once per frame
    void Update()
    {
        if (used)
        {
            // used turns true in UseBall, before BallThrow creates ballGo, so ballThrowing is
            // tested first and ballGo is never read while still null. A negative y velocity means
            // the throw has passed its peak.
            if (ballThrowing && ballGo.GetComponent<Rigidbody2D>().velocity.y < 0)
            {
                used = false;
                ballThrowing = false;

                GameController.Instance.littleBallOk = true;

                foreach (SpriteRenderer sr in fadeTexture)
                {
                    if (sr.GetComponent<Animator>() != null)
                    {
                        sr.GetComponent<Animator>().enabled = false;
                    }
                    sr.DOFade(0, 1);
                }
                switchAnimator.Play(switchAni);

                GameController.Instance.PlaySFX(GameController.Instance.clips.clipLightOn);
                GameController.Instance.CameraFocusRemoveObject(ballGo, targetPos.gameObject);
                // Called by name, so renaming RealTurnOnLight stops the light with no compile
                // error.
                Invoke("RealTurnOnLight", 0.5f);
            }
        }
    }

    private void RealTurnOnLight()
    {
        blackAnimator.Play(blackAni);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            PlayerController pc = collision.GetComponent<PlayerController>();
            if (pc.HasItem(ItemPick.ItemType.Ball))
            {
                GameController.Instance.ShowInteractButton(UseBall, interactButtonSprite);
            }
        }
    }

    private void UseBall()
    {
        used = true;
        PlayerController pc = GameController.Instance.player;
        readyBallGo=pc.ReadyUseItem(ItemPick.ItemType.Ball, targetPos.position.x - pc.transform.position.x);
        GameController.Instance.CameraFocusOnObject(readyBallGo, null, BallThrow, true);
        GameController.Instance.HideInteractButton();
    }

    private void BallThrow()
    {
        // zoomOut is false so the zoom from UseBall stays on while the ball flies.
        GameController.Instance.CameraFocusRemoveObject(readyBallGo, null, 1f, false);
        ballGo = Instantiate(carPrefab);
        PlayerController pc= GameController.Instance.player;
        ballGo.transform.position = new Vector3(readyBallGo.transform.position.x, pos.position.y);
        ballThrowing = true;
        pc.UseItem(ItemPick.ItemType.Ball, targetPos.position.x - pc.transform.position.x);
        GameController.Instance.CameraFocusOnObject(ballGo, targetPos.gameObject, null, true);

        // Horizontal speed makes the ball cover the player-to-target distance in time seconds; for
        // example, a target 6 units right with time 2 gives 3 units per second. time must not be
        // zero.
        float x = (targetPos.position.x - pc.transform.position.x) / time;
        ballGo.GetComponent<Rigidbody2D>().velocity = new Vector2(x, speed);

        GameController.Instance.PlaySFX(GameController.Instance.clips.clipThrow);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            GameController.Instance.HideInteractButton();
        }
    }
}
