using UnityEngine;

using DG.Tweening;

public class LikeEffect : MonoBehaviour
{

    public float yAdd = 300f;
    public float time = 1f;
    public float scaleTime = 0.3f;
    public float scale = 1.5f;

    // Start is called before the first frame update
    void Start()
    {
        var localY = transform.localPosition.y;
        // The rise lasts time and destroys the object at the end, so the fade must finish within
        // it.
        transform.DOLocalMoveY(localY + yAdd, time)
            .OnComplete(() => {
                Destroy(gameObject);
            });

        transform.DOScale(scale, scaleTime)
            .OnComplete(() => {
                transform.DOScale(1f, scaleTime);
                // The fade takes the rest of the time; with defaults it is 1 - 0.3 = 0.7 s after
                // the 0.3 s grow.
                GetComponent<UnityEngine.UI.Image>().DOFade(0f, time - scaleTime);
            });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
