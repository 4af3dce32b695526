/*
 * Shows stamina as three bar segments of a third each, and hides the whole bar outside combat.
 * Update reads PlayerController.StaminaBarPercentage and moves segment widths toward their
 * targets. A coroutine polling every 0.03 real seconds fades the canvas group in whenever enemies
 * or a boss exist or stamina is at or below 99%, and out otherwise. Unscaled time keeps both
 * working when Time.timeScale changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class StaminaBarScript : MonoBehaviour
{
    public Image[] staminaFillArray;

    private Canvas staminaBarCanvas;
    private CanvasGroup canvasGroup;

    private const float barHeight = 8f;
    private const float barMaxWidth = 40f;

    private const float barFadeInSpeed = 4f;
    private const float barFadeOutSpeed = 0.5f;
    private const float barFillSpeed = 200f;

    private PlayerController playerController;

    void Start()
    {
        playerController = PlayerController.Player.GetComponent<PlayerController>();

        staminaBarCanvas = GetComponent<Canvas>();
        canvasGroup = GetComponent<CanvasGroup>();

        foreach (Image img in staminaFillArray)
        {
            img.rectTransform.sizeDelta = new Vector2(barMaxWidth, barHeight);
        }

        // The bar starts invisible; the coroutine decides on its first pass whether to show it.
        canvasGroup.alpha = 0f;

        StartCoroutine(fadeWithCombat());
    }

    private System.Collections.IEnumerator fadeWithCombat()
    {
        while (true)
        {
            yield return new WaitForSecondsRealtime(0.03f);
            GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
            GameObject boss = GameObject.FindGameObjectWithTag("Boss");

            if (boss == null)
            {
                if (enemies == null || enemies.Length == 0)
                {
                    if (playerController.StaminaBarPercentage() > 0.99f)
                    {
                        // Fading out takes two seconds at 0.5 per second and isn't interrupted,
                        // because enemies and stamina are rechecked only once alpha reaches 0.
                        // Fading in takes a quarter second.
                        while (canvasGroup.alpha > 0f)
                        {
                            canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 0f, barFadeOutSpeed * Time.unscaledDeltaTime);
                            yield return null;
                        }
                        continue;
                    }
                }
            }
            while (canvasGroup.alpha < 1f)
            {
                canvasGroup.alpha = Mathf.MoveTowards(canvasGroup.alpha, 1f, barFadeInSpeed * Time.unscaledDeltaTime);
                yield return null;
            }
        }
    }

    void Update()
    {
        if (PauseMenuScript.GamePaused)
            return;

        float percent = playerController.StaminaBarPercentage();
        updateStaminaBarSize(percent);
    }

    /// <summary>
    /// Segment 2 covers stamina 2/3 to 1, segment 1 covers 1/3 to 2/3, and segment 0 covers 0 to
    /// 1/3. Each maps to a width of 0 to 40 moving at 200 units per second, so a full segment
    /// empties in 0.2 seconds. At 0.5 stamina the targets are 0, 20 and 40, but segment 1 moves
    /// only once segment 2 has reached 0, and segment 0 only once segment 1 has.
    /// </summary>
    private void updateStaminaBarSize(float percent)
    {
        // update third stamina bar first if percent < 1
        if (percent < 0.9999999f)
        {
            staminaFillArray[2].rectTransform.sizeDelta = 
                Vector2.MoveTowards(staminaFillArray[2].rectTransform.sizeDelta, 
                new Vector2(barMaxWidth * Mathf.Clamp((percent - 0.666666666f) / 0.33333333f, 0, 1), barHeight), barFillSpeed * Time.unscaledDeltaTime);
        }
        // update second one once the third one is empty
        if (staminaFillArray[2].rectTransform.sizeDelta.x < 0.00001f)
        {
            staminaFillArray[1].rectTransform.sizeDelta =
                Vector2.MoveTowards(staminaFillArray[1].rectTransform.sizeDelta,
                new Vector2(barMaxWidth * Mathf.Clamp((percent - 0.333333333f) / 0.33333333f, 0, 1), barHeight), barFillSpeed * Time.unscaledDeltaTime);
        }
        // update first one once the second one is empty
        if (staminaFillArray[1].rectTransform.sizeDelta.x < 0.00001f)
        {
            staminaFillArray[0].rectTransform.sizeDelta =
                Vector2.MoveTowards(staminaFillArray[0].rectTransform.sizeDelta,
                new Vector2(barMaxWidth * Mathf.Clamp(percent / 0.33333333f, 0, 1), barHeight), barFillSpeed * Time.unscaledDeltaTime);
        }
    }
}
