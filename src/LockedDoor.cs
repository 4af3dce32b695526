/*
 * A door that, while the player keeps touching it, takes one key if locked. Then it either opens
 * through its animator or, with a scene changer on the same object, sets the player's spawn point
 * and changes scene. The sound methods and destroyThis act only when called from outside this
 * class.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LockedDoor : MonoBehaviour
{
    public bool isLocked;
    public int spawnIndex;
    private Animator animator;
    public CameraManager.Directions direction;
    private AudioSource doorLock;
    private AudioSource doorOpen;
    private AudioSource key;


    private bool changed;

    // Use this for initialization
    void Start()
    {
        changed = false;
        animator = GetComponent<Animator>();
        // The three sounds are read by component order only for locked doors without a scene
        // changer; on other doors these fields stay null, and the sound methods rely on them.
        if (isLocked && GetComponent<SceneChanger>() == null)
        {
            doorLock = GetComponents<AudioSource>()[0];
            doorOpen = GetComponents<AudioSource>()[1];
            key = GetComponents<AudioSource>()[2];
        }
    }//start

    // Update is called once per frame
    void Update()
    {

    }//update

    public void playLockSound()
    {
        StartCoroutine(lockPlay());
    }
    /// <summary>
    /// The key sound plays first and the lock sound a tenth of a second later.
    /// </summary>
    IEnumerator lockPlay()
    {
        key.Play();
        yield return new WaitForSeconds(.1f);
        doorLock.Play();
    }
    public void playOpenSound()
    {
        doorOpen.Play();
    }

    public void destroyThis()
    {
        Destroy(gameObject);
    }
    void OnCollisionStay2D(Collision2D other)
    {
        if (other.gameObject.tag == "Player" && enabled && !changed)
        {
            if (isLocked)
            {
                // keyCount is static on PlayerState; with no keys the door stays shut and is
                // checked again on the next stay frame.
                if (PlayerState.keyCount < 1)
                {
                    return;
                }
                // One key unlocks the door for good, so later stay frames take no more keys.
                other.gameObject.GetComponent<PlayerState>().removeKey();
                isLocked = false;
            }

            // The spawn is set on every stay frame, but changed lets the scene change only once,
            // on the first frame canLeave allows it.
            if (GetComponent<SceneChanger>() != null)
            {
                other.gameObject.GetComponent<PlayerState>().setSpawn(spawnIndex);
                if (other.gameObject.GetComponent<SceneController>().canLeave())
                {
                    changed = true;
                    GetComponent<SceneChanger>().changeScene(direction);
                }
            }
            else
            {
                // Setting Open on each stay frame only keeps it true.
                animator.SetBool("Open", true);
            }
        }//if player
    }//on collision 

}
