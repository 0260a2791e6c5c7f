using UnityEngine;

public class LightBreak : MonoBehaviour
{

    public GameObject show;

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
        // Only objects on the Light layer break this; the object is swapped for the show object.
        if (collision.gameObject.layer == LayerMask.NameToLayer("Light"))
        {
            GameController.Instance.PlaySFX(GameController.Instance.clips.clipCrush);
            gameObject.SetActive(false);
            show.SetActive(true);
        }
    }

}
