/*
 * Opens a door when the player touches it while holding a key: the key is used, and the collider
 * is turned off so the player can pass. The door then grows to double size while fading out over
 * one second.
 */
using UnityEngine;

using DG.Tweening;

public class KeyDoor : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            var player = collision.gameObject.GetComponent<PlayerController>();
            if (player.HasItem(ItemPick.ItemType.Key))
            {
                player.UseItem(ItemPick.ItemType.Key, 0f);
                GetComponent<Collider2D>().enabled = false;
                transform.DOScale(transform.localScale * 2f, 1f);
                GetComponent<SpriteRenderer>().DOFade(0f, 1f);
            }
        }
    }
}
