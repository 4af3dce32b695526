/*
 * Marks a spawn location; index is matched against SceneController.spawnPoint.
 */
using UnityEngine;

public class Spawn : MonoBehaviour
{
    public int index;
}
