using UnityEngine;

public class RegionTrigger : MonoBehaviour
{
    public bool once;
    public System.Action OnTrigger;

    private bool enabling = true;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!enabling)
            return;
        // Only objects on the Player layer fire the trigger. With once set, later entries are
        // ignored.
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            if (once)
                enabling = false;
            // OnTrigger may be unset; the entry is then still used up when once is set.
            OnTrigger?.Invoke();
        }
    }
}
