/*
 * Holds the level's static key and spawn state and answers whether the room may be left. Awake
 * snapshots the current key count so a reload can restore it. Update fades the key icon in while
 * at least one key is held and out when none are.
 */
using UnityEngine;
using UnityEngine.UI;

public class SceneController : MonoBehaviour
{
    public static int spawnPoint = 1;
    public static int numKeysAtSceneStart;
    public static int numKeys;

    // each level will have a unique Canvas for the goal of having 
    // different keys per level
    private Canvas keyCanvas;
    private Image keyImage;

    void Awake()
    {
        numKeysAtSceneStart = numKeys;
    }

    void Start()
    {
        keyCanvas = UIManager.KeyCanvas.GetComponent<Canvas>();
        // The key icon is taken as the third child of the key canvas. Its alpha starts at 0, so it
        // stays hidden until a key is held.
        keyImage = keyCanvas.transform.GetChild(2).GetComponent<Image>();
        Color c = new Color(keyImage.color.r, keyImage.color.g, keyImage.color.b, 0);
        keyImage.color = c;
    }

    void Update()
    {
        UpdateColor();
    }

    private void UpdateColor()
    {
        float newOpacity = keyImage.color.a;
        float target;
        if (numKeys == 0) target = 0;
        else target = 1;

        // Alpha moves 0.5 per second, so a full fade in or out takes two seconds.
        newOpacity = Mathf.MoveTowards(newOpacity, target, 0.5f * Time.deltaTime);
        Color c = new Color(keyImage.color.r, keyImage.color.g, keyImage.color.b, newOpacity);
        keyImage.color = c;
    }

    /// <summary>
    /// Moves this object to the spawnPoint-tagged object whose Spawn.index equals the static
    /// spawnPoint. With several matches the last one wins; with none the position is left alone.
    /// </summary>
    public void setInitialPosition()
    {
        GameObject[] spawnPoints = GameObject.FindGameObjectsWithTag("spawnPoint");
        foreach (GameObject point in spawnPoints)
        {
            if (point.GetComponent<Spawn>().index == spawnPoint)
                transform.position = point.transform.position;
        }
        return;
    }

    /// <summary>
    /// True only when no Enemy-tagged object has a living Enemy and no Key-tagged object has an
    /// unpicked Key. Tagged objects lacking the component are ignored, so a room with neither
    /// always passes.
    /// </summary>
    public bool canLeave()
    {
        if (allEnemiesGone() == true && allKeysGone() == true)
            return true;
        else
            return false;
    }

    private bool allEnemiesGone()
    {
        GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (GameObject o in enemies)
        {
            Enemy e = o.GetComponent<Enemy>();
            if (e != null && e.Alive)
            {
                Debug.Log("enemy one");
                return false;
            }
        }
        return true;
    }

    private bool allKeysGone()
    {
        GameObject[] keys = GameObject.FindGameObjectsWithTag("Key");
        foreach (GameObject o in keys)
        {
            Key e = o.GetComponent<Key>();
            if (e != null && !e.PickedUp)
            {
                Debug.Log("key one");
                return false;
            }
        }
        return true;
    }
}
