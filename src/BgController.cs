/*
 * Lays a row of backgrounds out for parallax: they move at moveFactor of the camera's x and jump
 * whole widths to stay near it.
 */
using UnityEngine;

public class BgController : MonoBehaviour
{
    public Transform[] bgs;

    public float moveFactor = 0.5f;

    public float width = 19.2f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void LateUpdate()
    {
        var pos = Camera.main.transform.position;

        var y = pos.y;
        var x = pos.x;

        // For example, camera x 50, factor 0.5 and width 19.2 give x2 25 and offset 1, so the
        // tiles sit at 25, 44.2 and 63.4.
        var x2 = x * moveFactor;
        var offset = (x - x2) / width;
        offset = (int)offset;

        x2 = x2 + offset * width;

        for (int i = 0; i < bgs.Length; i++)
        {
            bgs[i].position = new Vector3(x2 + (i - 1) * width, y);
        }
    }
}
