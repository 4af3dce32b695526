// What the boss level holds besides the example's room, and the boss's animator controller; a locked inner door.
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Kit = Room;

/// <summary>What BossLevel built.</summary>
public sealed class BossLevelObjects
{
    public RoomObjects Room;
    public BossStates Boss;
    /// <summary>The guard that throws the boss its barrels; the barrels lying in the arena at the start.</summary>
    public Enemy Thrower;
    public GameObject[] Barrels;
    public Image FadeIn;
}

public static partial class Scene
{
    public const string BossSceneName = "Boss Level";

    /// <summary>The example's room without its guard, key and door, the player's boss-level walk-in ticked, and
    /// the boss with its barrels, barrel thrower, henchmen, victory panel and fade-in.</summary>
    public static BossLevelObjects BossLevel()
    {
        var level = new BossLevelObjects();
        Room(room =>
        {
            level.Room = room;
            room.Player.GetComponent<PlayerController>().bossLevel = true;
            BuildBossLevel(level);
        });
        Host.SetScenes(BossSceneName, "MainMenu", global::Room.SceneName, global::Room.NextSceneName, BossSceneName, "CreditsScene");
        Object.Destroy(level.Room.Guard);
        Object.Destroy(level.Room.Key);
        Object.Destroy(level.Room.Door);
        return level;
    }

    static void BuildBossLevel(BossLevelObjects level)
    {
        var room = level.Room;
        var fireCloud = Kit.Prefab("Fire Cloud", typeof(ParticleSystem));
        var supplyBarrel = BossBarrelPrefab(room, "Barrel", fireCloud);
        var movingBarrel = BossBarrelPrefab(room, "Moving Barrel", fireCloud);
        movingBarrel.AddComponent<BarrelMovement>();

        // AudioSources: [0] heal, [1] laugh. Child order: the sprite (first Animator and SpriteRenderer), the
        // fire overlay (second SpriteRenderer), the heal particles, the feet (a place only: the boss walks
        // through things), the hitbox.
        var go = Kit.Place("Boss", 0, 3);
        go.tag = "Boss";
        Kit.Sound(go, "heal", 1f);
        Kit.Sound(go, "laugh", 2f);
        go.AddComponent<Health>();
        Kit.Child(go, "sprite", typeof(SpriteRenderer), typeof(Animator));
        Kit.Child(go, "Fire", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().enabled = false;
        Kit.Child(go, "Heal Particles", typeof(ParticleSystem));
        Kit.At(Kit.Child(go, "Terrain Collider"), 0, -1.2f);
        var hitbox = Kit.Child(go, "Hitbox");
        hitbox.tag = "Boss";
        Kit.Box(hitbox, 1.6f, 2.4f, true);
        Kit.Sound(hitbox, "boss hit", 0.3f);
        hitbox.AddComponent<EnemyHit>().isBoss = true;

        var boss = level.Boss = go.AddComponent<BossStates>();
        boss.HurtSoundRandomizer = room.HurtSounds;
        boss.ArghSoundRandomizer = room.ArghSounds;
        boss.movingBarrel = movingBarrel.GetComponent<Rigidbody2D>();
        boss.player = room.Player.transform;
        boss.henchman = HenchmanPrefab(room, "Henchman", Enemy.AttackType.ranged, false);
        boss.bombHenchman = HenchmanPrefab(room, "Bomb Henchman", Enemy.AttackType.ranged, true);
        boss.meleeHenchman = HenchmanPrefab(room, "Melee Henchman", Enemy.AttackType.melee, false);

        level.Barrels = new[] { new Vector3(-6, 2, 0), new Vector3(6, 2, 0) }
            .Select(p => Object.Instantiate(supplyBarrel, p, Quaternion.identity)).ToArray();

        // The barrel thrower: a guard at the top of the arena; its Start takes off its colliders and health bar.
        level.Thrower = Object.Instantiate(room.Guard, new Vector3(0, 7f, 0), Quaternion.identity).GetComponent<Enemy>();
        level.Thrower.name = "Barrel Thrower";
        level.Thrower.use_waypoints = false;
        level.Thrower.barrelThrower = true;
        level.Thrower.barrelTarget = go.transform;
        level.Thrower.barrelPrefab = supplyBarrel;

        // The victory panel: child 0 the panel, its child 0 the text; AudioSources [0] explosion, [1] fire.
        var victory = Kit.Place("Victory Canvas", 0, 0, typeof(Canvas));
        Kit.Sound(victory, "explosion", 1.5f);
        Kit.Sound(victory, "fire loop", 3f);
        Kit.Child(Kit.Child(victory, "Panel", typeof(Image)), "Victory Text", typeof(TextMeshProUGUI));
        boss.victoryFadeScript = victory.AddComponent<VictoryFadeScript>();
        boss.victoryFadeScript.FireCloudParticles = fireCloud;

        var fade = Kit.Place("Boss Fade Canvas", 0, 0, typeof(Canvas), typeof(BossLevelFadeScript));
        level.FadeIn = Kit.Child(fade, "Fade", typeof(Image)).GetComponent<Image>();
    }

    /// <summary>A locked door inside a level, without a way out behind it: AudioSources [0] lock, [1] open, [2]
    /// key; its opening animation is the host's.</summary>
    public static LockedDoor InnerDoor(float x, float y)
    {
        LockedDoor door = null;
        Host.Load(() =>
        {
            var go = Kit.Place("Inner Door", x, y, typeof(Animator));
            go.tag = "Door";
            Kit.Box(go, 2, 1, false);
            Kit.Sound(go, "door lock", 0.5f);
            Kit.Sound(go, "door open", 1f);
            Kit.Sound(go, "key turn", 0.3f);
            door = go.AddComponent<LockedDoor>();
            door.isLocked = true;
        });
        return door;
    }

    static GameObject BossBarrelPrefab(RoomObjects room, string name, GameObject fireCloud)
    {
        var barrel = Kit.Prefab(name, typeof(SpriteRenderer), typeof(Rigidbody2D));
        barrel.tag = "Barrel";
        barrel.GetComponent<Rigidbody2D>().drag = 2;
        Kit.Box(barrel, 0.8f, 1, false);
        Kit.Sound(barrel, "explosion", 1.5f);
        var script = barrel.AddComponent<BossBarrel>();
        script.firePrefab = room.Fire;
        script.fireCloudPrefab = fireCloud.GetComponent<ParticleSystem>();
        return barrel;
    }

    /// <summary>A henchman of the boss's waves: the room's guard as a prefab variant.</summary>
    static GameObject HenchmanPrefab(RoomObjects room, string name, Enemy.AttackType attackType, bool bomb)
    {
        var henchman = Object.Instantiate(room.Guard, Host.Prefab(name).transform);
        var enemy = henchman.GetComponent<Enemy>();
        enemy.use_waypoints = false;
        enemy.attackType = attackType;
        enemy.isBombEnemy = bomb;
        if (bomb) enemy.projectilePrefab = BombPrefab(room);
        return henchman;
    }

    /// <summary>The boss's animator controller: the throw animation's event throwBarrel while "Throwing" is
    /// set, and the death state (tagged "Dying", with its StopDeath) once "Death" is. Call after each frame.</summary>
    public static void BossFrame(BossStates boss)
    {
        if (!boss) return;
        var animator = boss.GetComponentInChildren<Animator>();
        if (animator.GetBool("Throwing")) boss.gameObject.SendMessage("throwBarrel");
        if (animator.GetBool("Death") && !animator.GetCurrentAnimatorStateInfo(0).IsTag("Dying"))
        {
            animator.Play("Dying");
            new StopDeath().OnStateEnter(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        }
    }

    /// <summary>Runs frames, animators too, until the condition holds or the seconds run out; true if it held.</summary>
    public static bool RunBossLevel(BossStates boss, System.Func<bool> until, float seconds)
    {
        for (float t = 0; t < seconds && !until(); t += Host.FrameTime)
        {
            Host.Step();
            PlayerAnimator.Update();
            BossFrame(boss);
        }
        return until();
    }

    /// <summary>Runs the boss's intro (9.6 s of game time) at eight times the speed.</summary>
    public static void SkipBossIntro(BossStates boss)
    {
        Time.timeScale = 8;
        RunBossLevel(boss, boss.doneWaiting, 2f);
        Time.timeScale = 1;
    }
}
