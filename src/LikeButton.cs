using UnityEngine;
using UnityEngine.UI;

public class LikeButton : MonoBehaviour
{

    public GameObject prefab;

    // Start is called before the first frame update
    void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => {
            // The icon is parented to the button and placed on it, and reuses the button's sprite.
            var go = Instantiate(prefab, transform);
            go.transform.position = transform.position;
            go.GetComponent<Image>().sprite = GetComponent<Image>().sprite;
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
