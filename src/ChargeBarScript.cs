using UnityEngine;
using UnityEngine.UI;

public class ChargeBarScript : MonoBehaviour
{
    private Image chargeBarFill;
    private Canvas chargeBarCanvas;
    private BoomerangManager boomerangManager;

    /// <summary>
    /// Full charge (percent 1) gives a fill 200 units tall and 10 wide.
    /// </summary>
    private const float barMaxHeight = 200;
    private const float barFadeInSpeed = 0.5f;
    private const float barFadeOutSpeed = 0.02f;



    void Start()
    {
        boomerangManager = GetComponent<BoomerangManager>();
        chargeBarCanvas = UIManager.ChargeBarCanvas.GetComponent<Canvas>();
        chargeBarFill = chargeBarCanvas.transform.GetChild(0).GetChild(0).GetComponent<Image>();

        // reset default values
        chargeBarFill.rectTransform.sizeDelta = Vector2.zero;
        // Starts hidden; the bar only appears while charge is above zero.
        chargeBarCanvas.GetComponent<CanvasGroup>().alpha = 0;
        chargeBarFill.color = Color.cyan;
    }

    void Update()
    {
        float percent = boomerangManager.SmoothedChargePercent;
        updateChargeBarColor(percent);
        updateChargeBarSize(percent);
        updateChargeBarFade(percent);
    }

    // Update how big or small the bar should be
    private void updateChargeBarSize(float percent)
    {
        // update height of bar as its percent of the container
        chargeBarFill.rectTransform.sizeDelta = Vector2.MoveTowards(
            chargeBarFill.rectTransform.sizeDelta,
            new Vector2(10, barMaxHeight * percent),
            5
        );
    }

    // update the bars fade, quick in while charging and slow out when empty
    private void updateChargeBarFade(float percent)
    {
        if (percent > 0)
        {
            // Steps of 0.5 reach full opacity in two frames.
            chargeBarCanvas.GetComponent<CanvasGroup>().alpha = Mathf.MoveTowards(chargeBarCanvas.GetComponent<CanvasGroup>().alpha, 1, barFadeInSpeed);
        }
        else
        {
            // Steps of 0.02 take 50 frames to fade out fully.
            chargeBarCanvas.GetComponent<CanvasGroup>().alpha = Mathf.MoveTowards(chargeBarCanvas.GetComponent<CanvasGroup>().alpha, 0, barFadeOutSpeed);
        }
    }

    // update bar color based on the percentage
    private void updateChargeBarColor(float percent)
    {
        // Interpolate between colours deending on the percentage of the meter
        Color newBarColor = Color.Lerp(Color.cyan, Color.blue, percent);
        chargeBarFill.color = newBarColor;
    }
}
