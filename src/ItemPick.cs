/*
 * Offers a pickup to the player through the shared interact button, but only while no object on
 * the Mask layer overlaps it. When used, it gives the item to the player and removes the pickup.
 */
using UnityEngine;

public class ItemPick : MonoBehaviour
{
    public enum ItemType
    {
        Car,
        Ball,
        Key,
    }

    /// <summary>
    /// 这一帧是不是被Mask
    /// </summary>
    private bool isMasked;
    /// <summary>
    /// isMasked = false 的帧计数
    /// </summary>
    private int maskedFalseCount;

    public ItemType itemType;

    public Sprite interactButtonSprite;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    /// <summary>
    /// Counts physics steps in a row with no Mask overlap. isMasked is reset here, so the next
    /// step's trigger callbacks must set it again.
    /// </summary>
    private void FixedUpdate()
    {
        if (!isMasked)
        {
            ++maskedFalseCount;
        }
        isMasked = false;
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Mask"))
        {
            isMasked = true;
            maskedFalseCount = 0;
            return;
        }
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            // Requires two such steps, so the button stays hidden while the mask has only just
            // left.
            if (maskedFalseCount >= 2)
            {
                GameController.Instance.ShowInteractButton(PickThis, interactButtonSprite, false);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            GameController.Instance.HideInteractButton();
        }
    }

    void PickThis()
    {
        GameController.Instance.player.GetItem(itemType);
        GameController.Instance.HideInteractButton();
        Destroy(gameObject);
    }

}
