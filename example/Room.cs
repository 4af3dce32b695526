// The host's part (what a Unity scene and its prefabs hold): one room built in code, object by object, with
// the names, tags, layers, child order and component order that the game's scripts look up.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;

/// <summary>What Room.Load built: the scene's objects, and the prefab assets that their fields point at.</summary>
public sealed class RoomObjects
{
    public GameObject Camera, UI, PauseMenu, Player, Guard, Key, Door, SpawnPoint;
    /// <summary>AStar's corners of the play area.</summary>
    public GameObject TopLeft, TopRight, BottomLeft, BottomRight;
    public GameObject[] OuterWalls, InnerWalls, Waypoints;

    /// <summary>Prefabs: assets, not part of the scene; only their clones run.</summary>
    public Rigidbody2D BoomerangPrefab;
    public GameObject HurtSounds, ArghSounds, DashFade, Smoke, WaveLine, LastSeenMarker, Sword, Bottle, Puddle, Fire, Banana, Coconut;
}

public static class Room
{
    public const string SceneName = "Room 1";
    /// <summary>The scene behind the locked door.</summary>
    public const string NextSceneName = "Room 2";
    /// <summary>The scenes of the build, by build index.</summary>
    public static readonly string[] Scenes = { "MainMenu", SceneName, NextSceneName, "CreditsScene" };

    /// <summary>The player's layer. BoomerangManager's aim mask (-19578629) leaves out layers 2, 8-13, 15,
    /// 17, 19, 21 and 24, so the aim line passes the player; walls stay on layer 0, which it takes in.</summary>
    public const int PlayerLayer = 8;
    /// <summary>The layer of the boomerang's body.</summary>
    public const int BoomerangLayer = 10;
    /// <summary>The layer of the player's retrieve trigger: Ignore Raycast, which raycasts and overlaps leave out
    /// by default; the layer collision matrix lets it meet the boomerang's body alone, so a guard's sword or a
    /// bottle does not reach the player through it.</summary>
    public const int RetrieveLayer = 2;
    /// <summary>The layer SwordPickupScript looks for swords on.</summary>
    public const int SwordLayer = 22;
    /// <summary>The layer of the boomerang's solid bounce collider. The project's layer collision matrix keeps
    /// it off its own, the player's and the swords' layers: it bounces off walls, not its thrower's feet nor a
    /// boomerang split from it, and a splitter hears of a boomerang once, through the body's own trigger.</summary>
    public const int BounceLayer = 9;

    /// <summary>Empties the world, names the build's scenes with this room's open, and builds the room as
    /// its scene holds it (Awake runs once everything is built). A level with more in it adds it through more.</summary>
    public static RoomObjects Load(Action<RoomObjects> more = null)
    {
        Host.Reset();
        Host.SetScenes(SceneName, Scenes);
        Physics2D.IgnoreLayerCollision(BounceLayer, BounceLayer);
        Physics2D.IgnoreLayerCollision(BounceLayer, PlayerLayer);
        Physics2D.IgnoreLayerCollision(BounceLayer, SwordLayer);
        for (int layer = 0; layer < 32; layer++)
            if (layer != BoomerangLayer) Physics2D.IgnoreLayerCollision(RetrieveLayer, layer);
        var room = new RoomObjects();
        Host.Load(() => { Build(room); more?.Invoke(room); });
        return room;
    }

    static void Build(RoomObjects room)
    {
        BuildPrefabs(room);

        var camera = room.Camera = Place("Main Camera", 0, 0, typeof(Camera), typeof(CameraShake), typeof(CameraManager),
            typeof(OldCameraController), typeof(PostProcessingBehaviour));
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0, 0, -10);
        camera.GetComponent<Camera>().orthographicSize = 10;

        BuildUI(room);
        room.PauseMenu = Place("Pause Menu", 0, 0, typeof(PauseMenuScript));
        foreach (var name in new[] { "Pause Menu Canvas", "Controls Menu Canvas", "Death Screen Canvas" })
            Child(room.PauseMenu, name, typeof(Canvas));

        // The play area is x -12..12, y -7.5..7.5; the locked door sits in a gap of the top wall.
        room.TopLeft = Place("Top Left", -12, 7.5f);
        room.TopRight = Place("Top Right", 12, 7.5f);
        room.BottomLeft = Place("Bottom Left", -12, -7.5f);
        room.BottomRight = Place("Bottom Right", 12, -7.5f);
        room.OuterWalls = new[]
        {
            Wall("Outer Wall", "Bottom Wall", 0, -8, 26, 1),
            Wall("Outer Wall", "Left Wall", -12.5f, 0, 1, 17),
            Wall("Outer Wall", "Right Wall", 12.5f, 0, 1, 17),
            Wall("Outer Wall", "Top Wall Left", -7, 8, 12, 1),
            Wall("Outer Wall", "Top Wall Right", 7, 8, 12, 1),
        };
        room.InnerWalls = new[] { Wall("Inner Wall", "Pillar", 0, 2, 2, 2) };

        var door = room.Door = Place("Door", 0, 8, typeof(Animator));
        door.tag = "Door";
        Box(door, 2, 1, false);
        var lockedDoor = door.AddComponent<LockedDoor>();
        lockedDoor.isLocked = true;
        lockedDoor.spawnIndex = 1;
        lockedDoor.direction = CameraManager.Directions.Up;
        door.AddComponent<SceneChanger>().sceneName = NextSceneName;

        room.SpawnPoint = Place("Spawn Point 1", -8, -4);
        room.SpawnPoint.tag = "spawnPoint";
        room.SpawnPoint.AddComponent<Spawn>().index = 1;

        var key = room.Key = Place("Key", -4, -4, typeof(SpriteRenderer));
        key.tag = "Key";
        Box(key, 0.6f, 0.6f, true);
        Sound(key, "key pickup", 1f);
        key.AddComponent<Key>();

        room.Waypoints = new[] { Place("Waypoint 1", 6, -5), Place("Waypoint 2", 6, 4) };

        BuildPlayer(room);
        BuildGuard(room);
    }

    /// <summary>The UI root and its canvases, found by name (UIManager) and by child index (the bars).</summary>
    static void BuildUI(RoomObjects room)
    {
        var ui = room.UI = Place("UI", 0, 0, typeof(UIManager));
        Child(Child(ui, "Sword Canvas", typeof(Canvas)), "Sword Icon", typeof(Image));

        var chargeBar = Child(ui, "Charge Bar Canvas", typeof(Canvas), typeof(CanvasGroup));
        Child(Child(chargeBar, "Charge Bar", typeof(Image)), "Charge Fill", typeof(Image));

        var hearts = Child(Child(ui, "Health Bar Canvas", typeof(Canvas)), "Hearts");
        for (int i = 1; i <= 5; i++) Child(hearts, "Heart " + i, typeof(Image));
        hearts.transform.GetChild(0).gameObject.AddComponent<Animator>();

        Child(Child(ui, "Instruction Canvas", typeof(Canvas)), "Instruction Text", typeof(TextMeshProUGUI));

        var keyCanvas = Child(ui, "Key Canvas", typeof(Canvas));
        Child(keyCanvas, "Key Panel", typeof(Image));
        Child(keyCanvas, "Key Label", typeof(TextMeshProUGUI));
        Child(keyCanvas, "Key Icon", typeof(Image));

        var fireCanvas = Child(Child(ui, "Fire Vignette", typeof(FireVignetteScript)), "Fire Canvas", typeof(Canvas));
        Child(fireCanvas, "Fire Top", typeof(Image));
        Child(fireCanvas, "Fire Bottom", typeof(Image));
    }

    static void BuildPlayer(RoomObjects room)
    {
        var player = room.Player = Place("Player", -8, -4);
        player.tag = "Player";
        player.layer = PlayerLayer;
        player.AddComponent<Rigidbody2D>().drag = 10;
        Box(player, 0.8f, 1.2f, true);
        // GetComponents<AudioSource>()[i]: BoomerangManager [0]..[3], PlayerState [4], PlayerController [1], [6].
        Sound(player, "throw", 0.4f);
        Sound(player, "walking", 0.5f, true);
        Sound(player, "slow down", 1f);
        Sound(player, "exit slow down", 1f);
        Sound(player, "heart beat", 0.8f, true);
        Sound(player, "catch", 0.3f);
        Sound(player, "dash", 0.3f);
        player.AddComponent<Health>();
        player.AddComponent<PlayerController>();
        player.AddComponent<PlayerState>().HurtSoundRandomizer = room.HurtSounds;
        player.AddComponent<BoomerangManager>().boomerangPrefab = room.BoomerangPrefab;
        player.AddComponent<ChargeBarScript>();
        player.AddComponent<HealthBarScript>();
        player.AddComponent<SpriteSwitching>();
        player.AddComponent<SwordPickupScript>();
        var prompts = player.AddComponent<GeneralButtonPrompts>();
        prompts.keyboardSprites = new TMP_SpriteAsset { name = "Keyboard Prompts" };
        prompts.controllerSprites = new TMP_SpriteAsset { name = "Controller Prompts" };
        player.AddComponent<SceneController>();
        player.AddComponent<PostProcessingChanges>();
        var pickups = player.AddComponent<HealthPickupManager>();
        pickups.BananaHealthPickupPrefab = room.Banana;
        pickups.CoconutHealthPickupPrefab = room.Coconut;
        var aStar = player.AddComponent<AStar>();
        aStar.topLeft = room.TopLeft.transform;
        aStar.topRight = room.TopRight.transform;
        aStar.bottomLeft = room.BottomLeft.transform;
        aStar.bottomRight = room.BottomRight.transform;
        aStar.Obstacles = room.InnerWalls.Select(w => w.GetComponent<Collider2D>()).ToList();

        // Child order: the first Animator and SpriteRenderer are the sprite's, the second SpriteRenderer is
        // the fire overlay; the heal particles are the first active ParticleSystem.
        var sprite = Child(player, "sprite", typeof(SpriteRenderer), typeof(Animator));
        sprite.AddComponent<SpriteFade>().fadeSprite = room.DashFade.GetComponent<SpriteRenderer>();
        Child(player, "Fire", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().enabled = false;
        var feet = At(Child(player, "Terrain Collider"), 0, -0.5f);
        feet.layer = PlayerLayer;
        Box(feet, 0.6f, 0.3f, false);
        Child(player, "Heal Particles", typeof(ParticleSystem));
        Child(player, "Charging Particles Right", typeof(ParticleSystem));
        Child(player, "Charging Particles Left", typeof(ParticleSystem));
        Child(player, "Line Renderer 1", typeof(LineRenderer));
        Child(player, "Line Renderer 2", typeof(LineRenderer));
        var staminaBar = At(Child(player, "Stamina Bar Canvas", typeof(Canvas), typeof(CanvasGroup)), 0, 1);
        staminaBar.AddComponent<StaminaBarScript>().staminaFillArray = Enumerable.Range(1, 3)
            .Select(i => Child(staminaBar, "Stamina " + i, typeof(Image)).GetComponent<Image>()).ToArray();
        // The trigger that takes the keys a returning boomerang brings.
        var retrieve = Child(player, "Boomerang Retrieve");
        retrieve.layer = RetrieveLayer;
        Circle(retrieve, 2, true);
        retrieve.AddComponent<BoomerangRetrieve>();
    }

    /// <summary>A melee guard patrolling between the waypoints.</summary>
    static void BuildGuard(RoomObjects room)
    {
        var guard = room.Guard = Place("Guard", 6, -3);
        guard.tag = "Enemy";
        guard.AddComponent<Rigidbody2D>().drag = 15;
        Sound(guard, "guard death", 1f);
        guard.AddComponent<Health>();
        var enemy = guard.AddComponent<Enemy>();
        enemy.id = 1;
        enemy.use_waypoints = true;
        enemy.waypoints = room.Waypoints.Select(w => w.transform).ToArray();
        enemy.attackType = Enemy.AttackType.melee;
        enemy.HurtSoundRandomizer = room.HurtSounds;
        enemy.ArghSoundRandomizer = room.ArghSounds;
        enemy.waveLinePrefab = room.WaveLine;
        enemy.swordPrefab = room.Sword;
        enemy.projectilePrefab = room.Bottle;
        guard.AddComponent<StealthDetection>().lastSeenMarkerPrefab = room.LastSeenMarker;
        var healthBar = guard.AddComponent<EnemyHealthBar>();
        guard.AddComponent<DashTrailEffect>();

        // Child order: sprite, fire overlay, feet, hitbox, then GetChild(4), the health bar.
        Child(guard, "sprite", typeof(SpriteRenderer), typeof(Animator), typeof(EnemyAttackAnimation));
        Child(guard, "Fire", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().enabled = false;
        Box(At(Child(guard, "Terrain Collider"), 0, -0.7f), 0.8f, 0.3f, false);
        var hitbox = Child(guard, "Hitbox");
        hitbox.tag = "Enemy";
        Box(hitbox, 1, 1.6f, true);
        Sound(hitbox, "guard hit", 0.3f);
        hitbox.AddComponent<EnemyHit>();
        var barCanvas = At(Child(guard, "Health Bar Canvas", typeof(Canvas)), 0, 1.1f);
        healthBar.healthBarFill = Child(barCanvas, "Health Fill", typeof(Image)).GetComponent<Image>();
        Child(At(Child(guard, "Stealth Text", typeof(Canvas)), 0, 1.5f), "Text", typeof(TextMeshProUGUI));
        Child(guard, "Trail", typeof(TrailRenderer));
    }

    static void BuildPrefabs(RoomObjects room)
    {
        room.HurtSounds = SoundRandomizer("Hurt Sounds", "hurt");
        room.ArghSounds = SoundRandomizer("Argh Sounds", "argh");
        room.DashFade = Prefab("Dash Fade", typeof(SpriteRenderer));
        room.Smoke = Prefab("Smoke", typeof(SpriteRenderer));
        room.WaveLine = Prefab("Wave Line", typeof(LineRenderer));
        room.LastSeenMarker = Prefab("Last Seen Marker", typeof(SpriteRenderer));

        var sword = room.Sword = Prefab("Sword", typeof(SpriteRenderer));
        sword.tag = "Splitter";
        sword.layer = SwordLayer;
        Box(sword, 0.4f, 1.2f, true);

        var fire = room.Fire = Prefab("Fire", typeof(SpriteRenderer));
        fire.tag = "Fire";
        Box(fire, 1, 1, true);
        var puddle = room.Puddle = Prefab("Puddle", typeof(SpriteRenderer));
        Box(puddle, 1.2f, 0.8f, true);
        puddle.AddComponent<Puddle>().firePrefab = fire;
        var bottle = room.Bottle = Prefab("Bottle");
        bottle.tag = "Bottle";
        Box(bottle, 0.3f, 0.3f, true);
        Sound(bottle, "bottle break", 0.5f);
        bottle.AddComponent<Bottle>().puddle = puddle;
        Child(Child(bottle, "sprite", typeof(SpriteRenderer), typeof(BottleSpin)), "Trail", typeof(TrailRenderer));

        room.Banana = HealthPickup("Banana");
        room.Coconut = HealthPickup("Coconut");

        // The boomerang: its sounds by index [0] normal, [1] fire, [2] fire tornado, [3] tornado;
        // GetChild(0) is the spinning sprite; the solid bounce collider is a child with a fully bouncy
        // material, the body's own collider a trigger.
        var boomerang = Prefab("Boomerang");
        boomerang.tag = "Boomerang";
        boomerang.layer = BoomerangLayer;
        room.BoomerangPrefab = boomerang.AddComponent<Rigidbody2D>();
        Circle(boomerang, 0.35f, true);
        Sound(boomerang, "boomerang", 0.8f, true);
        Sound(boomerang, "fire boomerang", 0.8f, true);
        Sound(boomerang, "fire tornado", 0.8f, true);
        Sound(boomerang, "tornado", 0.8f, true);
        boomerang.AddComponent<BoomerangState>().smokePrefab = room.Smoke;
        boomerang.AddComponent<BoomerangCollisions>();
        var tornado = boomerang.AddComponent<TornadoPower>();
        boomerang.AddComponent<SplitPower>();
        Child(boomerang, "sprite", typeof(SpriteRenderer));
        var bounce = Child(boomerang, "Bounce Collider");
        bounce.layer = BounceLayer;
        Circle(bounce, 0.25f, false);
        bounce.GetComponent<Collider2D>().sharedMaterial = new PhysicsMaterial2D { name = "Bouncy", bounciness = 1 };
        Sound(bounce, "boomerang bounce", 0.3f);
        bounce.AddComponent<BoomerangBounce>();
        Child(boomerang, "tornado", typeof(SpriteRenderer), typeof(Animator)).GetComponent<SpriteRenderer>().enabled = false;
        var middle = Child(boomerang, "Tornado Middle");
        tornado.tornadoMiddle = middle.transform;
        tornado.spinner = At(Child(middle, "Spinner"), 0, 0.5f).transform;
        Child(boomerang, "Fire Trails", typeof(ParticleSystem));
        Child(boomerang, "Regular Trails", typeof(TrailRenderer));
        Child(boomerang, "Burst Ring of Fire", typeof(ParticleSystem));
    }

    static GameObject SoundRandomizer(string name, string clip)
    {
        var go = Prefab(name, typeof(AudioSource));
        go.AddComponent<PlayRandomSound>().sounds = new List<AudioClip> { Host.Clip(clip + " 1", 0.5f), Host.Clip(clip + " 2", 0.6f) };
        return go;
    }

    static GameObject HealthPickup(string name)
    {
        var go = Prefab(name, typeof(SpriteRenderer));
        go.tag = "HealthPickup";
        Box(go, 0.5f, 0.5f, true);
        return go;
    }

    static GameObject Wall(string tag, string name, float x, float y, float width, float height)
    {
        var go = Place(name, x, y);
        go.tag = tag;
        Box(go, width, height, false);
        return go;
    }

    // ---- small helpers -------------------------------------------------------------------------

    public static GameObject Place(string name, float x, float y, params Type[] components) =>
        At(Child(null, name, components), x, y);

    public static GameObject Prefab(string name, params Type[] components)
    {
        var go = Host.Prefab(name);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    /// <summary>A new object under parent (none: at the scene's root), then its components in order.</summary>
    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent?.transform, false);
        foreach (var type in components) go.AddComponent(type);
        return go;
    }

    public static GameObject At(GameObject go, float x, float y)
    {
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    public static void Box(GameObject go, float width, float height, bool trigger)
    {
        var box = go.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
    }

    public static void Circle(GameObject go, float radius, bool trigger)
    {
        var circle = go.AddComponent<CircleCollider2D>();
        circle.radius = radius;
        circle.isTrigger = trigger;
    }

    public static void Sound(GameObject go, string clip, float seconds, bool loop = false)
    {
        var source = go.AddComponent<AudioSource>();
        source.clip = Host.Clip(clip, seconds);
        source.loop = loop;
    }
}

/// <summary>
/// The player's animator controller (an asset in Unity): its state follows the parameters, and the throw state
/// lasts a quarter of a second, then runs its StopThrowing behaviour on exit. Call Update after each frame.
/// </summary>
public sealed class PlayerAnimator
{
    readonly Animator animator;
    string state = "idle";
    float throwEnds;

    public PlayerAnimator(Animator animator) { this.animator = animator; }

    public void Update()
    {
        if (state == "throw" && Time.time < throwEnds) return;
        if (state == "throw") new StopThrowing().OnStateExit(animator, animator.GetCurrentAnimatorStateInfo(0), 0);
        string next = animator.GetBool("Throwing") ? "throw" : animator.GetBool("Charging") ? "charge"
            : animator.GetBool("Stopped") ? "idle" : "walk";
        if (next == "throw") throwEnds = Time.time + 0.25f;
        if (next != state) animator.Play(state = next);
    }
}
