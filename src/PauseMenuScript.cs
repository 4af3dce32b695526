/*
 * Pause, controls and death screens are driven by public static flags that other scripts also read
 * and set; PlayerState's death sequence sets them directly before calling OpenDeathMenu through
 * Instance. Awake resets the flags, time scale and audio, then finds three child canvases by name
 * and hides them. Update handles the Pause button: unpaused it pauses, in the controls menu it
 * returns to the pause menu, otherwise it resumes, and on the death screen it does nothing. The
 * button handlers check the flags so each acts only from the screen it belongs to.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseMenuScript : MonoBehaviour
{
    public static PauseMenuScript Instance;
    /// <summary>
    /// Also read by PlayerController and PlayerState, whose Update does nothing while this is true.
    /// </summary>
    public static bool GamePaused;
    /// <summary>
    /// While true, Update stops forcing the time scale to zero, so a death sequence can play at
    /// normal speed even though GamePaused is set.
    /// </summary>
    public static bool WaitingToDie;
    public static bool InControlsMenu;
    public static bool InDeathScreen;

    private Canvas PauseMenuCanvas;
    private Canvas ControlsMenuCanvas;
    private Canvas DeathScreenCanvas;

    private ControlsManager controls;

    private BoomerangManager bmg;

    void Awake()
    {
        Instance = this;
        GamePaused = false;
        InControlsMenu = false;
        InDeathScreen = false;
        WaitingToDie = false;
        AudioListener.pause = false;
        Time.timeScale = 1f;
        // Children are found by exact name; renaming one makes these lines throw a
        // NullReferenceException.
        this.PauseMenuCanvas = this.transform.Find("Pause Menu Canvas").GetComponent<Canvas>();
        this.ControlsMenuCanvas = this.transform.Find("Controls Menu Canvas").GetComponent<Canvas>();
        this.DeathScreenCanvas = this.transform.Find("Death Screen Canvas").GetComponent<Canvas>();
        this.PauseMenuCanvas.gameObject.SetActive(false);
        this.ControlsMenuCanvas.gameObject.SetActive(false);
        this.DeathScreenCanvas.gameObject.SetActive(false);
    }

    void Start()
    {
        GamePaused = false;
        WaitingToDie = false;
        InControlsMenu = false;
        InDeathScreen = false;

        controls = PlayerController.Player.GetComponent<PlayerController>().controls;
        bmg = PlayerController.Player.GetComponent<BoomerangManager>();
    }

    private void Update()
    {
        // Re-pins the time scale to zero every paused frame, so code that sets it back does not
        // unpause the game.
        if (GamePaused && !WaitingToDie) {
            Time.timeScale = 0f;
        }
        if (controls.GetButtonDown(ControlsManager.ButtonType.Pause))
        {
            if (PauseMenuScript.GamePaused){
                if (InDeathScreen) {
                    return;
                }
                if (InControlsMenu) {
                    CloseControlsMenu();
                } else {
                    this.ResumeGame();
                }
            } else {
                this.PauseGame();
            }
            
        }
    }

    public void PauseGame()
    {
        if (GamePaused) { return; }
        if (InControlsMenu) { return; }
        GamePaused = true;
        Time.timeScale = 0;
        AudioListener.pause = true;

        // An aim or charge in progress is cancelled so the throw does not stay pending across the
        // pause.
        if (bmg.aimingOrCharging())
        {
            bmg.handleCancel();
            bmg.StopCharging();
            bmg.stopAimingBoomerang();
        }

        Time.timeScale = 0f;

        
        this.PauseMenuCanvas.gameObject.SetActive(true);
    }

    public void SkipLevel()
    {
        if (!GamePaused) { return; }
        if (InControlsMenu) { return; }
        DisplayText.InTutorial = false;
        AudioListener.pause = false;
        AudioListener.volume = 1;
        PlayerState.health = 10;
        // Loads the next scene in build order with health restored to 10.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
    }
    public void ResumeGame()
    {
        if (!GamePaused) { return; }
        if (InControlsMenu) { return; }
        this.PauseMenuCanvas.gameObject.SetActive(false);
        AudioListener.pause = false;
        AudioListener.volume = 1;
        Time.timeScale = 1;
        GamePaused = false;
    }

    public void OpenControlsMenu()
    {
        if (InControlsMenu) { return; }
        InControlsMenu = true;
        this.PauseMenuCanvas.gameObject.SetActive(false);
        this.ControlsMenuCanvas.gameObject.SetActive(true);
    }

    public void CloseControlsMenu()
    {
        if (!InControlsMenu) { return; }
        this.ControlsMenuCanvas.gameObject.SetActive(false);
        this.PauseMenuCanvas.gameObject.SetActive(true);
        InControlsMenu = false;
    }

    public void ReloadScene()
    {
        if (!GamePaused) { return; }
        if (InControlsMenu) { return; }
        SceneChanger.ReloadSceneAndResetStatics();
    }

    /// <summary>
    /// Has no guards, so it works from any state, and it leaves GamePaused set so TryAgain and
    /// GoToMainMenu pass their checks.
    /// </summary>
    public void OpenDeathMenu()
    {
        GamePaused = true;
        Time.timeScale = 0;
        AudioListener.pause = true;
        this.DeathScreenCanvas.gameObject.SetActive(true);
        InDeathScreen = true;
    }

    public void TryAgain()
    {
        if (!InDeathScreen) { return; }
        SceneChanger.ReloadSceneAndResetStatics();
    }

    public void GoToMainMenu()
    {
        if (!GamePaused) { return; }
        AudioListener.pause = false;
        AudioListener.volume = 1;
        // Static values that persist between scenes are reset by hand before loading the menu, and
        // every Music-tagged object is destroyed so none survives the load.
        Enemy.scanLocked = false;
        SplitPower.numActiveSplits = 0;
        SceneController.numKeys = 0;
        PlayerState.health = 10;
        PlayerState.keyCount = 0;
        var objects = GameObject.FindGameObjectsWithTag("Music");
        foreach (var obj in objects) {
            Destroy(obj);
        }
        SceneManager.LoadScene("MainMenu");
    }

    public void ControlsMenu()
    {
        if (!GamePaused) { return; }
        if (InControlsMenu) { return; }
        // Only hides the pause canvas; InControlsMenu is left unchanged.
        this.PauseMenuCanvas.gameObject.SetActive(false);
    }

    public void QuitGame()
    {
        if (!GamePaused) { return; }
        if (InControlsMenu) { return; }
        Application.Quit();
    }
}
