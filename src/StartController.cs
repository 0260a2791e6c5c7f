/*
 * Start menu that switches between the main panel ui1 and the about panel ui2; Play loads the game
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class StartController : MonoBehaviour
{
    public GameObject ui1;
    public GameObject ui2;
    void Awake(){
        ui1.SetActive(true);
        ui2.SetActive(false);
    }
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    public void OnClickPlay(){
        // The scene must be in the build settings to load by name.
        SceneManager.LoadScene("game2020");
    }
    public void OnClickAbout(){
        ui2.SetActive(true);
        ui1.SetActive(false);
    }
    public void OnExitAbout(){
        ui1.SetActive(true);
        ui2.SetActive(false);
    }
}
