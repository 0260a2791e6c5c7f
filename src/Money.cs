using UnityEngine;

public class Money : MonoBehaviour
{
    /// <summary>
    /// Cleared on the first pickup so further overlaps during the animation do not count again.
    /// </summary>
    private bool enabling = true;
    Animator animator;

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!enabling)
        {
            return;
        }
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            enabling = false;
            GameController.Instance.GotOneMoney();
            animator.Play("moneyGot");
        }
    }

    /// <summary>
    /// Meant to be called from an animation event at the end of moneyGot, which then destroys the
    /// coin.
    /// </summary>
    void OnAnimationGotEnd()
    {
        Destroy(gameObject);
    }
}
