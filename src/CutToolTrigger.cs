using UnityEngine;

/// <summary>
/// Pickup: gives the cutting tool to any collider with a PlayerController, then removes itself, so
/// it is used only once.
/// </summary>
public class CutToolTrigger : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.GetComponent<PlayerController>() != null)
        {
            collision.gameObject.GetComponent<PlayerController>().GetCutTool();
            Destroy(gameObject);
        }
    }
}
