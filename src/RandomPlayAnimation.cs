using UnityEngine;

public class RandomPlayAnimation : MonoBehaviour
{
    public string ani = "";
    public float minTime = 1f;
    public float maxTime = 5f;

    private float time;

    // Start is called before the first frame update
    void Start()
    {
        // The delay is picked once, so the animation plays only once, after minTime to maxTime
        // seconds.
        time = Random.Range(minTime, maxTime);
    }

    // Update is called once per frame
    void Update()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
            if (time <= 0)
            {
                // Needs an Animator on the same object.
                GetComponent<Animator>().Play(ani);
            }
        }
    }
}
