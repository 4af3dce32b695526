/*
 * Lets the player carry one sword: toggleSword picks one up when none is held and drops the held
 * one otherwise. Picking up hides the sword object and fades a UI icon in. Dropping moves the same
 * object to the player, reactivates it and fades the icon out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class SwordPickupScript : MonoBehaviour
{
    private Image swordIcon;
    
    private const float pickUpRange = 1.5f;
    private const int layerMask = 1 << 22; // use sword layer
    
    private GeneralButtonPrompts buttonPrompts;
    private GameObject curSword;
    private bool pickedUpSword;

    private Color fadeIn;
    private Color fadeOut;

    // Start is called before the first frame update
    void Start()
    {
        swordIcon = UIManager.SwordCanvas.GetComponentInChildren<Image>();
        // The icon's authored colour is kept as the visible colour, and a zero-alpha copy of it as
        // the hidden one.
        fadeIn = swordIcon.color;
        fadeOut = new Color(fadeIn.r, fadeIn.g, fadeIn.b, 0);
        swordIcon.color = fadeOut;

        pickedUpSword = false;
        buttonPrompts = GetComponent<GeneralButtonPrompts>();
    }

    // Update is called once per frame
    void Update()
    {
        // The prompt follows what the sword button would do: drop the carried sword, or pick up
        // one within reach.
        buttonPrompts.setText(pickedUpSword ? GeneralButtonPrompts.State.DropSword
            : swordInReach() != null ? GeneralButtonPrompts.State.PickUpSword : GeneralButtonPrompts.State.None);
    }

    public void toggleSword()
    {
        if (pickedUpSword)
        {
            tryDroppingSword();
        }
        else
        {
            tryPickingUpSword();
        }
    }

    private void tryPickingUpSword()
    {
        if (!canPickUpSword()) return;

        // The whole root is stored and deactivated.
        GameObject sword = swordInReach();
        if (sword == null) return;
        curSword = sword;
        pickedUpSword = true;
        curSword.SetActive(false);
        StartCoroutine(fadeInSword());
        Debug.Log("Picked Up Sword");       
    }

    /// <summary>
    /// Only colliders on the mask's layer within 1.5 units count; the sword is the root object of
    /// the first one whose root is tagged Splitter, or null when there is none.
    /// </summary>
    private GameObject swordInReach()
    {
        Collider2D[] cols = Physics2D.OverlapCircleAll(transform.position, pickUpRange, layerMask);
        foreach (Collider2D col in cols)
        {
            if (col.transform.root.tag.Equals("Splitter"))
            {
                return col.transform.root.gameObject;
            }
        }
        return null;
    }

    private void tryDroppingSword()
    {
        if (!canDropSword()) return;
        StartCoroutine(fadeOutSword());
        curSword.transform.position = transform.position;
        curSword.SetActive(true);
        pickedUpSword = false;
        Debug.Log("Dropped Sword");
    }

    public bool canPickUpSword()
    {
        return !pickedUpSword;
    }

    public bool canDropSword()
    {
        return pickedUpSword && curSword != null;
    }

    private IEnumerator fadeInSword()
    {
        // The fade steps 0.05 per frame, so it lasts about 20 frames and its length in seconds
        // depends on the frame rate.
        for (float t = 0; t <= 1; t += 0.05f)
        {
            swordIcon.color = Color.Lerp(fadeOut, fadeIn, t);
            yield return null;
        }
        swordIcon.color = fadeIn;
    }

    private IEnumerator fadeOutSword()
    {
        for (float t = 0; t <= 1; t += 0.05f)
        {
            swordIcon.color = Color.Lerp(fadeIn, fadeOut, t);
            yield return null;
        }
        swordIcon.color = fadeOut;
    }
}
