/*
 * Plays the drop sound on any 2D collision or, when layer is set, only on collisions with that
 * named layer.
 */
using UnityEngine;

public class HitPlaySfx : MonoBehaviour
{
    public string layer;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!string.IsNullOrEmpty(layer))
        {
            if (collision.collider.gameObject.layer == LayerMask.NameToLayer(layer))
            {
                GameController.Instance.PlaySFX(GameController.Instance.clips.clipDropOnFloor);
            }
        }
        else
        {
            GameController.Instance.PlaySFX(GameController.Instance.clips.clipDropOnFloor);
        }
    }
}
