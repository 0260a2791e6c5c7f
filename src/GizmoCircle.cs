using UnityEngine;

public class GizmoCircle : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDrawGizmos()
    {
        // Marks the position in the editor with a 0.2-radius sphere.
        Gizmos.DrawSphere(transform.position, .2f);
    }
}
