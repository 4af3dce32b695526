using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lights each listed crate when the player's y is within 0.1 of the crate's, a per-row trigger.
/// </summary>
public class FireWalkScript : MonoBehaviour
{
    Transform player;
    public List<FireCrate> fires = new List<FireCrate>();


    // Start is called before the first frame update
    void Start()
    {
        player = PlayerController.Player.transform;
        foreach (FireCrate f in fires)
        {
            // Clears onFire after the crates' own Start may already have run, so inspector onFire
            // values are not relied on here.
            f.onFire = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        foreach (FireCrate f in fires)
        {
            if (f.onFire)
                continue;
            if (Mathf.Abs(player.position.y - f.transform.position.y) < .1f)
            {
                f.setFire();
            }//if player level
        }//foreach

    }//update
}
