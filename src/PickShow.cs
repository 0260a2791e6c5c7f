using UnityEngine;

/// <summary>
/// Plays a pickup animation and then calls its callback once.
/// </summary>
public class PickShow : MonoBehaviour
{
    // Start is called before the first frame update

    System.Action onEndPlay;
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void PlayBall(System.Action onEndPlay)
    {
        this.onEndPlay = onEndPlay;
        GetComponent<Animator>().Play("Ball");
    }
    public void PlayCar(System.Action onEndPlay)
    {
        this.onEndPlay = onEndPlay;
        GetComponent<Animator>().Play("Car");
    }
    /// <summary>
    /// This is meant to be called from an animation event. The callback is cleared, so a repeated
    /// event does nothing.
    /// </summary>
    public void OnAnimationEnding()
    {
        if (onEndPlay != null)
        {
            onEndPlay();
            onEndPlay = null;
        }
    }
}
