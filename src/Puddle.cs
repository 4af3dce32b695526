/*
 * A timed hazard. On Start it reads the play-area corners from the player's AStar component and
 * moves itself inside them, and Update destroys it when its lifetime runs out. A hit from a
 * burning boomerang spawns one fire child, adds the fire's collider to the path-finding obstacles
 * and sets the remaining life to three seconds.
 */
using UnityEngine;

public class Puddle : MonoBehaviour
{
    public GameObject firePrefab;

    private float aliveTime = 12.0f;
    private bool onFire;
    private AStar aStar;
    private float screenMaxY;
    private float screenMinY;
    private float screenMaxX;
    private float screenMinX;

    private void Start()
    {
        onFire = false;
        aStar = PlayerController.Player.GetComponent<AStar>();
        screenMaxX = aStar.bottomRight.position.x;
        screenMinX = aStar.bottomLeft.position.x;
        screenMinY = aStar.bottomLeft.position.y;
        screenMaxY = aStar.topLeft.position.y;
        transform.position = clampLoc(transform.position);

    }

    private void Update()
    {
        aliveTime -= Time.deltaTime;

        if (aliveTime <= 0) Destroy(gameObject);
    }

    Vector3 clampLoc(Vector3 loc)
    {

        // An out-of-range coordinate lands one unit inside the edge: x = 12 with a maximum of 10
        // becomes 9.
        if (loc.x > screenMaxX){loc.x = screenMaxX - 1;}
        if (loc.x < screenMinX){loc.x = screenMinX + 1;}
        if (loc.y > screenMaxY){loc.y = screenMaxY - 1;}
        if (loc.y < screenMinY){loc.y = screenMinY + 1;}

        return loc;
    }

    void setFire() {
        if (!onFire)
        {
            onFire = true;
            GameObject fire = Instantiate(firePrefab, transform);
            Collider2D newObstacle = fire.GetComponent<Collider2D>();
            PlayerController.Player.GetComponent<AStar>().Obstacles.Add(newObstacle);
            aliveTime = 3.0f;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if(other.gameObject.tag == "Boomerang" && other.gameObject.GetComponent<BoomerangCollisions>().onFire){setFire();}
    }
}
