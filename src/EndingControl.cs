/*
 * Plays the "end" animation, then after 2.5 seconds keeps spawning effectPrefab children at random
 * points around this object, with one boom sound per four to seven effects.
 */
using UnityEngine;
using Com.LuisPedroFonseca.ProCamera2D;
using InControl;

public class EndingControl : MonoBehaviour
{
    public GameObject effectPrefab;

    public float effectInterval = 1f;

    // Use this for initialization
    void Start()
    {

    }

    private bool playEffects = false;
    private float time = 0;

    private int playSfxCount = 0;
    // Update is called once per frame
    void Update()
    {
        if (playEffects)
        {
            time -= Time.deltaTime;
            if (time <= 0)
            {

                // The next delay is random between half and all of effectInterval, which is 0.5 to
                // 1 second by default.
                time = Random.Range(effectInterval / 2f, effectInterval);

                GameObject go = Instantiate(effectPrefab);
                go.transform.parent = transform;

                var cameraY = Camera.main.orthographicSize * 0.8f;
                // The spawn area is 80% of the orthographic view, with its width scaled by the
                // screen aspect and offset from this object rather than from the camera.
                float cameraX = cameraY * Screen.width / Screen.height;

                go.transform.position = new Vector3(Random.Range(-cameraX, cameraX), Random.Range(-cameraY, cameraY))+transform.position;

                if (playSfxCount <= 0)
                {
                    GameController.Instance.PlaySFX(GameController.Instance.clips.clipBoom);
                    playSfxCount = Random.Range(3, 7);
                }
                else
                {
                    playSfxCount--;
                }
            }
        }
    }

    public void Play()
    {
        GetComponent<Animator>().Play("end");
        Invoke("StartEffects", 2.5f);
    }

    private void StartEffects()
    {
        playEffects = true;
    }
}
