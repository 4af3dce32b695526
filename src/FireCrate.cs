/*
 * Turns a crate into a burning one by spawning a fire object as its child, either at scene start
 * or on a later setFire call. When the flag is set, it also lowers the fire count on a shared
 * manager object each time a crate catches.
 */
using UnityEngine;

public class FireCrate : MonoBehaviour
{
    public bool onFire;
    public bool useFireManager;
    public GameObject firePrefab;
    public GameObject fireManager;

    private AudioSource audio;


    void Start()
    {
        audio = GetComponent<AudioSource>();
        if (onFire)
        {
            if (useFireManager)
            {
                fireManager.GetComponent<FireManager>().fireCount--;
            }//if useFireManager
            Instantiate(firePrefab, transform);

        }//if onfire
    }
    void Update()
    {

    }//update

    public void setFire()
    {
        // The guard makes repeat calls do nothing, so each crate lowers the counter and plays its
        // sound at most once, and one already lit in Start is never counted twice.
        if (!onFire)
        {
            onFire = true;
            if (useFireManager)
            {
                fireManager.GetComponent<FireManager>().fireCount--;
            }//if fireManager
            audio.Play();
            Instantiate(firePrefab, transform);
        }//if onfire
    }//setFire()



}
