/*
 * Leaves the room in stages: changeScene flags the exit and starts a coroutine that, after a
 * frame, cancels any boomerang aim or charge, waits another frame and restores Time.timeScale to
 * 1. A second coroutine then waits for camera shake to end. On build-up levels it loads the scene
 * at once; otherwise it sends the camera in the exit direction and loads only once CameraManager
 * reports it has arrived. ReloadSceneAndResetStatics separately resets static game state and
 * reloads the active scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneChanger : MonoBehaviour
{
    /// <summary>
    /// Shared by all instances; every SceneChanger's Start clears it, and the build-up path clears
    /// it before returning.
    /// </summary>
    public static bool tryingToExit;

    public string sceneName; 

    public int sceneNumber;

    private BoomerangManager bmg;
    private PlayerController playerController;

    private CameraManager.Directions direction;

    void Start()
    {
        bmg = PlayerController.Player.GetComponent<BoomerangManager>();
        playerController = PlayerController.Player.GetComponent<PlayerController>();
        tryingToExit = false;
    }

    public void changeScene(CameraManager.Directions dir)
    {
        tryingToExit = true;
        direction = dir;
        StartCoroutine(waitTilBoomerangIsIdle());
    }

    private System.Collections.IEnumerator waitTilBoomerangIsIdle()
    {
        yield return new WaitForEndOfFrame();
        if (bmg.aimingOrCharging())
        {
            bmg.handleCancel();
            bmg.StopCharging();
        }
            

        yield return new WaitForEndOfFrame();

        Time.timeScale = 1f;
        Debug.Log("hello");

        StartCoroutine(moveCamera());
    }

    private System.Collections.IEnumerator moveCamera()
    {
        while (Camera.main.GetComponent<CameraShake>().Shaking)
        {
            yield return null;
        }

        Debug.Log("hi");

        if (playerController.buildUpLevel)
        {
            changeSceneInternal();
            tryingToExit = false;
            yield break;
        }

        CameraManager.setDirection(direction);
        while (!CameraManager.atPosition)
        {
           yield return new WaitForEndOfFrame();
        }
        changeSceneInternal();
    }

    private void changeSceneInternal()
    {
        // A non-empty sceneName wins; otherwise sceneNumber is used as the build index.
        if (sceneName != string.Empty)
        {
            SceneManager.LoadScene(sceneName);
        }
        else
        {
            SceneManager.LoadScene(sceneNumber);
        }
    }

    public static void ReloadSceneAndResetStatics()
    {
        AudioListener.pause = false;
        AudioListener.volume = 1;

        Enemy.scanLocked = false;
        PlayerState.health = 10;
        SplitPower.numActiveSplits = 0;
        
        // Both counts return to the snapshot taken in SceneController.Awake, dropping keys
        // collected since the scene started.
        SceneController.numKeys = SceneController.numKeysAtSceneStart;
        PlayerState.keyCount = SceneController.numKeysAtSceneStart;

        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    
}
