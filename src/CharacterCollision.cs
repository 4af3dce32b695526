using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterCollision : MonoBehaviour
{
    private int charactersInFront;

    /// <summary>
    /// Handle wether a character should be rendered in front or behind another
    /// </summary>

    private void OnTriggerEnter2D(Collider2D other)
    {
        // if the changer has a collider, is not null and if this collider is in contact with anyone
        if (other)
        {
            Transform otherRoot;

            // if there is colliding with a boss use a specific case as bosses are stored in the hierarchy differently to normal enemies
            if (other.tag == "Boss")
            {
                // Bosses keep their collider one level below the root, other characters two.
                otherRoot = other.transform.parent; // get bosses root
            }
            else if (other.transform.parent != null)
            {
                otherRoot = other.transform.parent.parent; // get char root as other colliding char is the same
            }
            else
            {
                // A collider with no parent is not a character and is ignored.
                return; //collider is irrelevant
            }

            // A collider that is not on a character with a terrain collider is ignored as well.
            if (otherRoot == null || otherRoot.Find("Terrain Collider") == null)
            {
                return;
            }

            Transform root;
            if (tag == "Boss")
            {
                root = transform.parent; // get bosses root
            }
            else
            {
                // Assumes this object sits two levels below its character root.
                root = transform.parent.parent; // get char root
            }


            //get the y co-ord of the other terrain collider that is constant throughout game
            float parentTerrainBoundary = root.Find("Terrain Collider").position.y;
            float otherTerrainBoundary = otherRoot.Find("Terrain Collider").position.y;
            // Lower terrain collider y means the other character is nearer the viewer, so this one
            // is drawn behind.
            if (otherTerrainBoundary < parentTerrainBoundary)
            {
                // send to routine that will handle the rendering for duration of being behind (in the forground)
                StartCoroutine(goBehind(otherRoot, root));
            }
        }

    }

    /// <summary>
    /// Make a character behind another by changing their sorting odrder
    /// </summary>
    /// <param name="otherRoot">The character in front (the see thought character)</param>
    /// <param name="root">the character beind (the blocking character)</param>
    /// <returns></returns>
    IEnumerator goBehind(Transform otherRoot, Transform root)
    {
        // Order 0 draws this character behind; 1 is restored once every character in front has
        // moved back or been destroyed.
        charactersInFront++;
        GetComponentInParent<SpriteRenderer>().sortingOrder = 0;

        //wait while the other character stays in front
        yield return new WaitWhile(() => otherRoot != null && otherRoot.Find("Terrain Collider").position.y < root.Find("Terrain Collider").position.y);

        // Another character may still stand in front of this one.
        if (--charactersInFront == 0)
        {
            GetComponentInParent<SpriteRenderer>().sortingOrder = 1;
        }
    }
}
