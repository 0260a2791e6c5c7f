/*
 * Starts a countdown of count seconds when a Player-layer collider enters the trigger, then calls
 * GameController.Instance.Win once it reaches zero.
 */
using UnityEngine;

public class WinTrigger : MonoBehaviour
{
    public float count = 10;
    private bool startCount, endCount, canRestart;


    private void Awake()
    {
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (startCount && !endCount)
        {
            count -= Time.deltaTime;
            if (count <= 0)
            {
                // Setting endCount stops further countdown steps, so Win runs only once.
                endCount = true;
                Win();
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Only the first entry starts the countdown; later entries do not reset count.
        if (!startCount && collision.gameObject.layer ==
            LayerMask.NameToLayer("Player")) startCount = true;
    }

    public void Win()
    {
        GameController.Instance.Win();
    }

    public void ShowButton()
    {
    }
}
