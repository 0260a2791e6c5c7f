/*
 * Lets a player carrying a Car item launch a car. UseCar consumes the item, spawns the car at the
 * player's x and pos's y, and zooms the camera onto it. When the focus ends, CarRun gives the car
 * a horizontal speed. Update releases the camera once that speed falls to 0.1 or less.
 */
using UnityEngine;

public class CarPlayTrigger : MonoBehaviour
{
    public GameObject carPrefab;
    public float speed;

    public Transform pos;

    public GameObject focus;

    private Transform bakFocus;

    private bool used = false;

    public Animator ballAnimator;

    public Sprite interactButtonSprite;

    // Use this for initialization
    void Start()
    {

    }

    private bool carRunning = false;
    // Update is called once per frame
    void Update()
    {
        if (used)
        {
            if (carRunning)
            {
                // carRunning is set only by CarRun, so a car still waiting for the camera focus,
                // with zero velocity, is not taken as stopped.
                if (Mathf.Abs(carGo.GetComponent<Rigidbody2D>().velocity.x) <= 0.1f)
                {
                    used = false;
                    carRunning = false;
                    GameController.Instance.CameraFocusRemoveObject(carGo);
                }
            }
        }
    }

    private GameObject carGo;
    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            PlayerController pc = collision.GetComponent<PlayerController>();
            if (pc.HasItem(ItemPick.ItemType.Car))
            {
                GameController.Instance.ShowInteractButton(UseCar, interactButtonSprite);
            }
        }
    }

    private void UseCar()
    {
        used = true;
        PlayerController pc = GameController.Instance.player;
        pc.UseItem(ItemPick.ItemType.Car, 0f);

        carGo = Instantiate(carPrefab);
        carGo.transform.position = new Vector3(pc.transform.position.x, pos.position.y);
        // Plays "empty" on ballAnimator; CarRun then disables that animator once the car moves.
        ballAnimator.Play("empty");

        GameController.Instance.PlaySFX(GameController.Instance.clips.clipCar);

        GameController.Instance.CameraFocusOnObject(carGo, null, CarRun, true);
        GameController.Instance.HideInteractButton();
    }

    private void CarRun()
    {
        ballAnimator.enabled = false;
        carRunning = true;
        // speed is signed, so a negative value sends the car left.
        carGo.GetComponent<Rigidbody2D>().velocity = new Vector2(speed, 0f);
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.gameObject.layer == LayerMask.NameToLayer("Player"))
        {
            GameController.Instance.HideInteractButton();
        }
    }
}
