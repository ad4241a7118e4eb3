using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

namespace Game
{
public class PauseSystem : MonoBehaviour
{
    public EventSystem system;

    /// <summary>
    /// Starts true, meaning the game is running.
    /// </summary>
    bool isNotPaused;

    public GameObject PauseMenuPanel;

    // Start is called before the first frame update
    void Start()
    {
        isNotPaused = true;
    }

    // Update is called once per frame
    void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            // Pausing only works in the scene named "Gameplay"; that name must match the scene
            // asset.
            if (SceneManager.GetActiveScene().name == "Gameplay")
            {
                // Escape toggles the pause. A timeScale of 0 stops scaled time, and the panel is
                // shown only while paused.
                isNotPaused = !isNotPaused;

                if (isNotPaused == true)
                    Time.timeScale = 1.0f;

                else
                    Time.timeScale = 0f;


                PauseMenuPanel.SetActive(!isNotPaused);
                Debug.Log(isNotPaused);
            }
        }
    }

    /// <summary>
    /// Always restores normal time, as the buttons that load a scene do.
    /// </summary>
    public void Resume()
    {
        isNotPaused = true;
        Time.timeScale = 1.0f;

        PauseMenuPanel.SetActive(false);
    }

    public void QuitGame()
    {
        Debug.Log("QuitGame");
        Application.Quit();
    }

    public void MainMenu()
    {
        Time.timeScale = 1.0f;
        SceneManager.LoadScene("MainMenu");
    }

    public void StartGame()
    {
        Time.timeScale = 1.0f;
        SceneManager.LoadScene("Gameplay");
    }
}
}
