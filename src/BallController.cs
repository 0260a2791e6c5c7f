using UnityEngine;

/// <summary>
/// Lets the body fall or roll but never rise.
/// </summary>
public class BallController : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void FixedUpdate()
    {
        Rigidbody2D rb = GetComponent<Rigidbody2D>();

        // Any upward velocity is zeroed every physics step, so bounces and upward pushes are
        // cancelled.
        if (rb.velocity.y > 0)
        {
            rb.velocity = new Vector2(rb.velocity.x, 0);
        }
    }
}
