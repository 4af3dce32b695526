// What the guard levels hold besides the example's room: more guards (ranged, bomb, henchmen, cloned from the
// room's guard as prefab variants), the alarm flag, cannons and their balls, barrels and crates.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Kit = Room;

public static partial class Scene
{
    /// <summary>Another guard of the room's kind, with its own id, standing at (x, y) without waypoints. A
    /// ranged guard throws the room's bottle; a bomb guard throws BombPrefab.</summary>
    public static Enemy Guard(RoomObjects room, float x, float y, int id, Enemy.AttackType attackType = Enemy.AttackType.melee, bool bomb = false)
    {
        Enemy enemy = null;
        Host.Load(() =>
        {
            enemy = UnityEngine.Object.Instantiate(room.Guard, new Vector3(x, y, 0), Quaternion.identity).GetComponent<Enemy>();
            enemy.id = id;
            enemy.use_waypoints = false;
            enemy.waypoints = null;
            enemy.attackType = attackType;
            enemy.isBombEnemy = bomb;
            if (bomb) enemy.projectilePrefab = BombPrefab(room);
        });
        return enemy;
    }

    /// <summary>The bomb a bomb guard throws: it slides to a stop and, armed by the guard, blows up.</summary>
    public static GameObject BombPrefab(RoomObjects room)
    {
        var bomb = Kit.Prefab("Bomb", typeof(SpriteRenderer), typeof(Rigidbody2D));
        bomb.tag = "Bomb";
        bomb.GetComponent<Rigidbody2D>().drag = 6;
        Kit.Circle(bomb, 0.25f, true);
        Kit.Sound(bomb, "bomb explosion", 1f);
        var script = bomb.AddComponent<Bomb>();
        script.fireCloudPrefab = Kit.Prefab("Fire Cloud", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        script.smokeCloudPrefab = Kit.Prefab("Smoke Cloud", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        script.firePrefab = room.Fire;
        script.bombPrefab = bomb;
        return bomb;
    }

    /// <summary>The alarm flag, named "Flag" as the guards find it: child 0 the idle sprite, child 1 the waving
    /// one (up high, hidden), then the timer. Its henchmen are the room's guard as a prefab.</summary>
    public static Flag Flag(RoomObjects room, float x, float y, int maxWaves, params Vector2[] spawnPoints)
    {
        Flag flag = null;
        Host.Load(() =>
        {
            var henchman = HenchmanPrefab(room, "Henchman", Enemy.AttackType.melee, false);
            var go = Kit.Place("Flag", x, y);
            Kit.Box(go, 1, 2, true);
            Kit.Child(go, "Idle Flag", typeof(SpriteRenderer));
            Kit.At(Kit.Child(go, "Waving Flag", typeof(SpriteRenderer)), 0, 1.5f).SetActive(false);
            Kit.Child(Kit.At(Kit.Child(go, "Timer Canvas", typeof(Canvas)), 0, 2.5f), "Timer", typeof(Image));
            flag = go.AddComponent<Flag>();
            flag.maxWaves = maxWaves;
            flag.waveLinePrefab = room.WaveLine;
            flag.enemyPrefabs = new List<GameObject> { henchman };
            flag.spawnPoints = spawnPoints.Select((p, i) => Kit.Place("Henchman Spawn " + (i + 1), p.x, p.y).transform).ToList();
        });
        return flag;
    }

    /// <summary>A cannon facing direction. Its sprite renderers are the base [0], child 0 the shooter [1] and
    /// the fire [2]; its hitbox takes boomerang hits; the animation's events are the host's (CannonFrame).</summary>
    public static Cannon Cannon(RoomObjects room, float x, float y, bool cannonLevel, Cannon.Directions direction = global::Cannon.Directions.down)
    {
        Cannon cannon = null;
        Host.Load(() =>
        {
            var ball = Kit.Prefab("Cannon Ball", typeof(SpriteRenderer), typeof(Rigidbody2D));
            ball.tag = "Cannon Ball";
            Kit.Circle(ball, 0.3f, false);
            ball.AddComponent<CannonBall>();

            var go = Kit.Place("Cannon", x, y, typeof(SpriteRenderer), typeof(Animator));
            go.tag = "Cannon";
            Kit.Box(go, 1, 1, false);
            Kit.Sound(go, "cannon blast", 1f);
            cannon = go.AddComponent<Cannon>();
            cannon.isCannonLevel = cannonLevel;
            cannon.direction = direction;
            cannon.cannonBall = ball;
            Kit.Child(go, "shooter", typeof(SpriteRenderer));
            Kit.Child(go, "Fire", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>().enabled = false;
            Kit.Child(go, "Blast Particles", typeof(ParticleSystem));
            var hitbox = Kit.Child(go, "Hitbox", typeof(SpriteRenderer));
            Kit.Box(hitbox, 1.2f, 1.2f, true);
            Kit.Sound(hitbox, "cannon hit", 0.3f);
            hitbox.AddComponent<EnemyHit>().isCannonEnemy = true;
            var bar = Kit.At(Kit.Child(go, "Health Bar Canvas", typeof(Canvas)), 0, 1);
            cannon.healthBar = Kit.Child(bar, "Health Fill", typeof(Image)).GetComponent<Image>();
        });
        return cannon;
    }

    /// <summary>The cannon's animator controller: while "Lit" is set, the fire animation runs its events,
    /// fire then resetState. Call after each frame.</summary>
    public static void CannonFrame(Cannon cannon)
    {
        if (!cannon.GetComponent<Animator>().GetBool("Lit")) return;
        cannon.fire();
        cannon.resetState();
    }

    /// <summary>An explosive barrel; it leaves an explosion that hurts, pushes and is heard.</summary>
    public static Barrel Barrel(RoomObjects room, float x, float y)
    {
        Barrel barrel = null;
        Host.Load(() =>
        {
            var explosion = Kit.Prefab("Barrel Explosion", typeof(SpriteRenderer));
            Kit.Circle(explosion, 0.5f, true);
            Kit.Sound(explosion, "explosion", 1.5f);
            var blast = explosion.AddComponent<BarrelExplosion>();
            blast.firePrefab = room.Fire;
            blast.fireCloudPrefab = Kit.Prefab("Fire Cloud", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            blast.smokeCloudPrefab = Kit.Prefab("Smoke Cloud", typeof(ParticleSystem)).GetComponent<ParticleSystem>();

            var go = Kit.Place("Barrel", x, y, typeof(SpriteRenderer));
            go.tag = "Barrel";
            Kit.Box(go, 0.8f, 1, false);
            barrel = go.AddComponent<Barrel>();
            barrel.explodeObject = explosion;
        });
        return barrel;
    }

    /// <summary>A stack of two crates: the group's trigger around solid crates, each with its sprite.</summary>
    public static BreakCratesScript Crates(RoomObjects room, float x, float y)
    {
        BreakCratesScript crates = null;
        Host.Load(() =>
        {
            var go = Kit.Place("Crates", x, y, typeof(ParticleSystem));
            Kit.Box(go, 2.4f, 1.4f, true);
            Kit.Sound(go, "crate break", 0.5f);
            crates = go.AddComponent<BreakCratesScript>();
            for (int i = 0; i < 2; i++) Kit.Box(Kit.At(Kit.Child(go, "Crate " + (i + 1), typeof(SpriteRenderer)), i - 0.5f, 0), 1, 1, false);
        });
        return crates;
    }

    /// <summary>A wall of the room that the guards' AStar walks around, tagged as the room's inner walls.</summary>
    public static GameObject InnerWall(RoomObjects room, float x, float y, float width, float height)
    {
        GameObject wall = null;
        Host.Load(() =>
        {
            wall = Kit.Place("Wall", x, y);
            wall.tag = "Inner Wall";
            Kit.Box(wall, width, height, false);
            room.Player.GetComponent<AStar>().Obstacles.Add(wall.GetComponent<Collider2D>());
        });
        return wall;
    }
}
