/*
 * Plays a clip at random intervals between intervalMin and intervalMax seconds, either through
 * GameController's global SFX or through an audio source spawned as a child from a Resources
 * prefab.
 */
using UnityEngine;

public class RandomPlaySfx : MonoBehaviour
{
    public AudioClip clip;
    public float intervalMin = 5;
    public float intervalMax = 10;
    public bool useGlobalAudio;

    private AudioSource source;
    private float time;

    // Start is called before the first frame update
    void Start()
    {
        if (source == null && !useGlobalAudio)
        {
            // The audio source is parented at this object's local origin, so the sound plays from
            // its position.
            var go = Instantiate(Resources.Load<GameObject>("Prefabs/ObjAudioSource"), transform);
            go.transform.localPosition = Vector3.zero;
            source = go.GetComponent<AudioSource>();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (time > 0)
        {
            time -= Time.deltaTime;
            if (time <= 0)
            {
                if (useGlobalAudio)
                {
                    GameController.Instance.PlaySFX(clip);
                }
                else
                {
                    source.PlayOneShot(clip);
                }
            }
        }
        else if(time <= 0)
        {
            // Runs when the countdown is at or below zero, which is on the first frame and on the
            // frame after each play, so one silent frame separates intervals.
            time = Random.Range(intervalMin, intervalMax);
        }
    }
}
