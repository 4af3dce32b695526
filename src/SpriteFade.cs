/*
 * Leaves an afterimage trail while the player dashes. DashFadeEffect spawns a copy of fadeSprite
 * every 0.03 seconds for as long as PlayerController.InDash holds. Update fades each copy's alpha
 * every frame and drops copies that were destroyed after their three-second lifetime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SpriteFade : MonoBehaviour
{
    public SpriteRenderer fadeSprite;
    private List<SpriteRenderer> oldSprites;
    private BoomerangManager bmg;
    private SpriteRenderer ourSR;
    private PlayerController playerController;
    
    void Start()
    {
        bmg = PlayerController.Player.GetComponent<BoomerangManager>();
        oldSprites = new List<SpriteRenderer>();
        ourSR = GetComponent<SpriteRenderer>();
        playerController = GetComponentInParent<PlayerController>();
    }

    void Update()
    {
        // Keeping fadeSprite on the current frame makes each new copy match the pose at the moment
        // it is spawned.
        fadeSprite.sprite = ourSR.sprite;

        List<SpriteRenderer> newSpriteList = new List<SpriteRenderer>();
        foreach (SpriteRenderer sr in oldSprites)
        {
            if (sr != null)
            {    
                newSpriteList.Add(sr);
                Color c1 = sr.color;
                // Lerping by deltaTime*8 shrinks alpha geometrically; at 60 fps each frame keeps
                // about 87%, leaving roughly 9% after 17 frames.
                sr.color = Color.Lerp(c1, new Color(c1.r, c1.g, c1.b, 0), Time.deltaTime * 8);
            }
        }

        oldSprites.Clear();
        oldSprites = newSpriteList;
    }
    
    private void OnDestroy()
    {
        // Remaining copies are passed to BoomerangManager.finishFadingSprites, since this Update
        // no longer runs to fade them.
        if (this.enabled)
        {
            StopCoroutine(fadeSprites()); 
            bmg.finishFadingSprites(oldSprites);
        }
    }

    public void DashFadeEffect()
    {
        StartCoroutine(fadeSprites());
    }
    

    private IEnumerator fadeSprites()
    {
        float timeSinceListAdd = 0f;
        while (playerController.InDash)
        {
            SpriteRenderer newSR = Instantiate(fadeSprite, transform.position, transform.rotation);
            oldSprites.Add(newSR);
            Destroy(newSR.gameObject, 3f);
            timeSinceListAdd = 0f;
            yield return new WaitForSeconds(0.03f);
        }
    }
}
