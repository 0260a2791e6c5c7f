using UnityEngine;

/// <summary>
/// Counts `time` down by frame time and destroys its own object at zero; with `follow` set, it also
/// sticks to that transform.
/// </summary>
public class AutoDestroy : MonoBehaviour
{
    public float time = 100f;

    public Transform follow;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        time -= Time.deltaTime;
        if (time <= 0)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Runs in LateUpdate so the copy happens after the followed object has moved this frame.
    /// </summary>
    private void LateUpdate()
    {
        if (follow != null)
        {
            transform.position = follow.position;
        }
    }
}
