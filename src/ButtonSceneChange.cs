using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The main menu's button that changes the scene. A click (the UI button calls ChangeScene) does
/// nothing while the menu is still fading in; otherwise it fades the screen out with
/// MainMenuFadeScript.fadeOut and then loads the scene named in sceneName.
/// </summary>
public class ButtonSceneChange : MonoBehaviour
{
    /// <summary>
    /// Set by MainMenuFadeScript while the main menu fades in, and by a click while the screen
    /// fades out, so no click starts a second scene change.
    /// </summary>
    public static bool fading;

    public string sceneName;

    private MainMenuFadeScript fadeScript;

    void Start()
    {
        // Found now, while the fade image is still active; it hides itself once the fade in ends.
        fadeScript = FindObjectOfType(typeof(MainMenuFadeScript)) as MainMenuFadeScript;
    }

    public void ChangeScene()
    {
        if (fading)
        {
            return;
        }
        fading = true;
        StartCoroutine(fadeOutAndLoad());
    }

    private IEnumerator fadeOutAndLoad()
    {
        // Run from this button, since the fade image's own object is inactive until fadeOut
        // turns it on.
        yield return StartCoroutine(fadeScript.fadeOut());
        SceneManager.LoadScene(sceneName);
    }
}
