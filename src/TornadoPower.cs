/*
 * Turns the thrown boomerang into a tornado when it touches a Wind trigger, then lets it carry one
 * enemy, bomb or barrel at a time. Trigger contacts and pickupBarrel start a spin coroutine that
 * reparents the carried object under spinner every frame. dropItem releases it, applies its effect
 * and sends the boomerang back through BoomerangState. childObject, type and timeSinceDrop are the
 * shared state: a drop clears childObject and restarts a one-second cooldown before anything new
 * can be caught.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TornadoPower : MonoBehaviour {
    public enum ChildType {bottle, barrel, bomb, enemy};
    /// <summary>
    /// The carried object's root transform, null when nothing is held; every pickup path requires
    /// it to be null first.
    /// </summary>
    private Transform childObject;
    public Transform ChildObject {
        get { return childObject; }
    }
    public Transform tornadoMiddle;
    public Transform spinner;
    [HideInInspector]
    public ChildType type;

    [HideInInspector]
    public bool isActive;
    private GameObject tornadoObj;
    private SpriteRenderer tornadoSprite;
    private SpriteRenderer boomerangSprite;

    private Animator tornadoAnimator;
    private BoomerangState bs;
    /// <summary>
    /// Seconds since the last drop; pickups need at least 1, which stops the tornado from
    /// re-catching what it just released.
    /// </summary>
    private float timeSinceDrop;

    void Start()
    {
        // Starting at 1 rather than 0 lets the very first pickup happen without waiting out the
        // cooldown.
        timeSinceDrop = 1;
        isActive = false;
        
        tornadoObj = transform.Find("tornado").gameObject;
        tornadoSprite = tornadoObj.GetComponent<SpriteRenderer>();
        tornadoSprite.enabled = false;
        tornadoAnimator = tornadoObj.GetComponent<Animator>();
        bs = GetComponent<BoomerangState>();

        boomerangSprite = transform.Find("sprite").GetComponent<SpriteRenderer>();
    }

    void Update()
    {
        timeSinceDrop += Time.deltaTime;
        // Resetting the tornado child's world rotation every frame keeps its sprite upright
        // however the boomerang itself is rotated.
        tornadoObj.transform.rotation = Quaternion.identity;

        if (isActive)
        {
            if (GetComponent<BoomerangCollisions>().onFire)
            {
                tornadoAnimator.SetBool("onFire", true);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Wind is checked before isActive, so the same contact that forms the tornado can already
        // pick up what it touched, if enable succeeded.
        if(other.gameObject.tag == "Wind")
        {
           enable();
        }

        if (isActive)
        {
            if (childObject == null && timeSinceDrop >= 1)
            {
                if (other.gameObject.tag == "Enemy")
                {
                    // The hit collider sits on a child, so its parent is taken as the object to
                    // carry.
                    childObject = other.transform.parent;
                    childObject.GetComponent<Enemy>().tornadoPickUp();
                    type = ChildType.enemy;
                    StartCoroutine(spinEnemy());
                }

                if (other.gameObject.tag == "Bomb")
                {
                    childObject = other.transform.parent;
                    childObject.GetComponent<Bomb>().pickUp(5, true);
                    type = ChildType.bomb;
                    StartCoroutine(spinObject());
                }
            }

            // Hitting an enemy or boss while carrying a bomb or barrel ends the carry: a bomb
            // explodes here, and dropItem explodes a barrel. type keeps its last value after a
            // drop, so only a carry still held counts.
            if(other.gameObject.tag == "Enemy" || other.gameObject.tag == "Boss")
            {
                if(childObject != null && (type == ChildType.bomb || type == ChildType.barrel))
                {
                    if (type == ChildType.bomb)
                    {
                        childObject.GetComponent<Bomb>().explode();
                    }
                    dropItem();
                }
            }
        }

    }

    public void pickupBarrel(GameObject barrel)
    {
        if(isActive && childObject==null && timeSinceDrop >=1)
        {
            childObject = barrel.transform;
            type = ChildType.barrel;
            StartCoroutine(spinObject());
        }
    }

    public void enable()
    {
        // The tornado can't form while the boomerang is already flying back.
        if (bs.State != BoomerangState.AirState.Returning)
        {
            tornadoSprite.enabled = true;
            boomerangSprite.enabled = false;
            isActive = true; 
        }
    }

    public void disable()
    {
        isActive = false;
        tornadoSprite.enabled = false;
        boomerangSprite.enabled = true;
        // Carried enemies are left to spinEnemy, which drops them itself when its timer runs out
        // or the Going state ends.
        if (type != ChildType.enemy)
        {
            dropItem();
        }
    }

    public void dropItem()
    {
        if (childObject)
        {
            StopCoroutine(spinObject());
            timeSinceDrop = 0;
            childObject.transform.position = this.transform.position;
            childObject.transform.parent = null;
            if (type == ChildType.enemy)
            {
                // A released enemy takes 4 damage, and also catches fire if the boomerang is
                // burning.
                childObject.gameObject.GetComponent<Enemy>().takeDamage(4);
                childObject.GetComponent<Enemy>().tornadoDrop();

                if (GetComponent<BoomerangCollisions>().onFire)
                {
                    childObject.GetComponent<Enemy>().setFire();
                }
            }
            if (type == ChildType.barrel)
            {
                childObject.GetComponent<BossBarrel>().explode();
            }
            // Clearing childObject ends the spin loops, and StartReturning means every drop also
            // ends the boomerang's outward flight.
            childObject = null;

            bs.StartReturning();
        }
    }

    private IEnumerator spinObject()
    {
        // Reparenting and zeroing the local position each frame pins the item to spinner while
        // tornadoMiddle turns at 1000 degrees per second; resetting the world rotation keeps the
        // item from tumbling.
        while (childObject)
        {
            childObject.transform.parent = spinner;
            childObject.transform.localPosition = Vector3.zero;
            tornadoMiddle.Rotate(0, 0, 1000 * Time.deltaTime);
            childObject.transform.rotation = Quaternion.identity;

            yield return null;
        }
    }

    private IEnumerator spinEnemy()
    {
        if(childObject == null)
        {
            yield break;
        }

        // dealDamage runs alongside with the same 2-second limit and Going check.
        StartCoroutine(dealDamage());
        float startTime = Time.time;
        float duration = 2f;
        while (Time.time - startTime < duration && bs.State.Equals(BoomerangState.AirState.Going))
        {
            if (childObject == null)
            {
                yield break;
            }
            childObject.transform.parent = spinner;
            childObject.transform.localPosition = Vector3.zero;
            tornadoMiddle.Rotate(0, 0, 1000 * Time.deltaTime);
            childObject.transform.rotation = Quaternion.identity;

            yield return null;

        }
            childObject.transform.rotation = Quaternion.identity;
            // The transform is kept in temp because dropItem sets childObject to null before the
            // knockback is applied.
            Transform temp = childObject;
            dropItem();
            // The throw points from the boomerang toward the world origin; a boomerang at (3, 4)
            // throws along (-0.6, -0.8), scaled by 10.
            Vector3 throwDirection = Vector3.zero - this.transform.position;
            temp.GetComponent<Enemy>().triggerKnockback(throwDirection.normalized * 10, 4);
    }

    public bool HoldingBomb()
    {
        // type keeps its last value after a drop, so the carried object is checked as well.
        return (isActive && childObject != null && type == ChildType.bomb);
    }

    private IEnumerator dealDamage()
    {
        if(childObject == null)
        {
            yield break;
        }
        float startTime = Time.time;
        float duration = 2f;

        // Half-second waits against a 2-second window give up to four ticks, about 2 damage in
        // total, unless the Going state ends or the enemy is dropped first.
        while(Time.time - startTime < duration && bs.State.Equals(BoomerangState.AirState.Going))
        {
            if (childObject == null)
            {
                yield break;
            }
            childObject.GetComponent<Enemy>().takeDamage(.5f);
            yield return new WaitForSeconds(.5f);
        }
    }

}
