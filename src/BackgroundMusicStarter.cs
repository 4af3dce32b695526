/*
 * Crossfades between a calm track and a combat track, choosing combat whenever any Enemy-tagged
 * object reports being in combat. Start keeps one music object, takes the two AudioSources and
 * remembers their inspector volumes as fade targets. Each frame TransitionAndPlayDesiredMusic
 * fades out and stops the old track before it starts and ramps up the new one, and a dying boss
 * overrides this with a fixed fade toward a quieter level.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackgroundMusicStarter : MonoBehaviour
{
    private const float combatFadeSpeed = 0.2f;
    private const float normalFadeSpeed = 0.05f;

    private AudioSource backgroundMusic;
    private AudioSource combatMusic;
    public bool permanent = false;
    private BossStates bossStates;
    private PlayerController playerController;

    private AudioSource curMusic;
    private float combatMusicVolume;
    private float backgroundMusicVolume;

    private bool victory;


    // Start is called before the first frame update
    private void Start()
    {
        if (permanent)
        {
            DontDestroyOnLoad(gameObject);
        }

        // Each started instance destroys every other object tagged Music, so the one that ran
        // Start last is the one left.
        var musics = GameObject.FindGameObjectsWithTag("Music");
        foreach (var music in musics)
        {
            if (music != gameObject)
            {
                Destroy(music);
            }
        }

        playerController = PlayerController.Player.GetComponent<PlayerController>();
        // Component order matters: the first AudioSource is the calm track and the second the
        // combat track, so the object needs at least two.
        backgroundMusic = GetComponents<AudioSource>()[0];
        combatMusic = GetComponents<AudioSource>()[1];

        backgroundMusicVolume = backgroundMusic.volume;
        combatMusicVolume = combatMusic.volume;

        // Both start silent so the first selected track fades in from zero.
        backgroundMusic.volume = 0;
        combatMusic.volume = 0;
    }

    // Update is called once per frame
    private void Update()
    {
        if (playerController.bossLevel && bossStates == null)
        {
            bossStates = GameObject.Find("Boss").GetComponent<BossStates>();
        }

        // Boss death fades the current track toward 30% of the combat volume at 0.3 per second and
        // skips normal selection.
        if (bossStates != null && bossStates.Dying)
        {
            curMusic.volume = Mathf.MoveTowards(curMusic.volume, 0.3f * combatMusicVolume, Time.deltaTime * 0.3f);
            return;
        }

        var desiredMusic = whichMusicToPlay();
        var desiredVolume = whichVolumeToPlay();


        TransitionAndPlayDesiredMusic(curMusic, desiredMusic, desiredVolume);
    }

    private void TransitionAndPlayDesiredMusic(AudioSource cur, AudioSource desired, float desiredVolume)
    {
        // A different track that is still playing is faded at fadeSpeed and stopped one frame
        // after reaching zero; curMusic switches only after it has stopped.
        if (cur != null && cur != desired && cur.isPlaying)
        {
            if (cur.volume > 0)
            {
                cur.volume = Mathf.MoveTowards(cur.volume, 0, Time.deltaTime * fadeSpeed());
            }
            else
            {
                cur.Stop();
            }
        }
        else
        {
            curMusic = desired;
            if (!desired.isPlaying)
            {
                desired.volume = 0;
                desired.Play();
            }
            else
            {
                if (playerController.bossLevel && !bossStates.doneWaiting())
                {
                    // Until the boss is done waiting, the target is 0.1 instead of the full
                    // volume.
                    desired.volume = Mathf.MoveTowards(desired.volume, .1f, Time.deltaTime * fadeSpeed() *
                                                                            desiredVolume);
                }
                else
                {
                    // The step is scaled by the target volume, so reaching it takes a fixed time:
                    // 1/0.05 = 20 s for calm music, 1/0.2 = 5 s for combat.
                    desired.volume = Mathf.MoveTowards(desired.volume, desiredVolume, Time.deltaTime * fadeSpeed() *
                        desiredVolume);
                }
            }
        }
    }

    /// <summary>
    /// Scans every Enemy-tagged object on each call, and the three selectors below each call it
    /// once per frame.
    /// </summary>
    private bool shouldPlayCombatMusic()
    {
        var enemies = GameObject.FindGameObjectsWithTag("Enemy");
        foreach (var obj in enemies)
        {
            var enemy = obj.GetComponent<Enemy>();
            if (enemy != null && enemy.InCombat)
            {
                return true;
            }
        }


        return false;
    }

    private AudioSource whichMusicToPlay()
    {
        if (shouldPlayCombatMusic())
        {
            return combatMusic;
        }

        return backgroundMusic;
    }

    private float whichVolumeToPlay()
    {
        if (shouldPlayCombatMusic())
        {
            return combatMusicVolume;
        }

        return backgroundMusicVolume;
    }

    private float fadeSpeed()
    {
        if (shouldPlayCombatMusic())
        {
            return combatFadeSpeed;
        }

        return normalFadeSpeed;
    }
}
