/*
 * Waits for the fire count, lowered by the crates, to reach zero or below. The first frame it
 * does, spawns one object at the world origin, and only once.
 */
using UnityEngine;

public class FireManager : MonoBehaviour
{
    public int fireCount;
    public GameObject spawnObject;
    private bool spawned;
    void Start()
    {
        spawned = false;
    }
    void Update()
    {
        if (fireCount <= 0 && !spawned)
        {
            spawned = true;
            Quaternion rot = Quaternion.Euler(new Vector3(0, 0, 0));
            Instantiate(spawnObject, Vector2.zero, rot);
        }//spawn object
    }//update
}
