/*
 * Puts a touching player into a slide, and ends the slide once contact has been missing for two
 * physics steps.
 */
using UnityEngine;
using UnityEngine.UIElements;

public class SlideController : MonoBehaviour
{
    private int touchStepsLeft;
    private PlayerController player;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void FixedUpdate()
    {
        if(touchStepsLeft > 0){
            touchStepsLeft--;
            if(touchStepsLeft <= 0 && player != null){
                Debug.Log("Touch Out Slide");
                player.StopSlide();
            }
        }
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        PlayerController player = collision.collider.GetComponent<PlayerController>();
        if (player != null)
        {
            this.player = player;
            player.StartSlide();
            // Contact refreshes this counter to 2 and FixedUpdate counts it down. After the player
            // leaves, it goes 2→1 then 1→0, and at 0 StopSlide is called.
            touchStepsLeft = 2;
            Debug.Log("TouchSlide");
        }
    }

    void OnCollisionStay2D(Collision2D collision){
        PlayerController player = collision.collider.GetComponent<PlayerController>();
        if (player != null){
            touchStepsLeft = 2;
        }
    }
}
