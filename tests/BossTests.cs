/*
 * Drives the boss level through Scene.BossLevel and Scene.RunBossLevel. Where an animation event
 * would fire, the tests call the boss's own methods instead (gainHealth, dealMeleeDamage,
 * exitMeleeState, explode). They then check the boss's state, health, animator flags, the enemies
 * it spawns and which scene loads. Each test builds a fresh level, and Scene.SkipBossIntro skips
 * the intro where it would only cost time. Time.timeScale is global: the throw test raises it to 4
 * for the intro and sets it back to 1 before the throw is measured.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>The boss fight (job 12).</summary>
public class BossTests
{
    static float BossHealth(BossLevelObjects level) => level.Boss.GetComponent<Health>().health;
    static Animator BossAnimator(BossLevelObjects level) => level.Boss.GetComponentInChildren<Animator>();

    /// <summary>
    /// Returns whatever Scene.RunBossLevel returns for the condition. Run passes a condition that
    /// is never true, so it always spends the whole time.
    /// </summary>
    static bool RunUntil(BossLevelObjects level, System.Func<bool> until, float seconds) => Scene.RunBossLevel(level.Boss, until, seconds);
    static void Run(BossLevelObjects level, float seconds) => Scene.RunBossLevel(level.Boss, () => false, seconds);

    [Fact]
    public void AfterItsIntroTheBossFetchesABarrelAndThrowsItAtThePlayer()
    {
        var level = Scene.BossLevel();
        var boss = level.Boss;
        // At scale 4, one second of running covers four seconds of game time, so the intro's stand
        // and laugh fit in short waits.
        Time.timeScale = 4;
        Run(level, 1f);                                     // 4 s: standing
        Assert.Equal(new Vector3(0, 3, 0), boss.transform.position);
        Assert.Equal(0f, level.FadeIn.color.a);             // the level has faded in
        // The check uses the boss's second AudioSource and allows 0.7 s, which is 2.8 s of game
        // time at this scale.
        Assert.True(RunUntil(level, () => boss.GetComponents<AudioSource>()[1].isPlaying, 0.7f));   // the laugh
        Assert.Equal(new Vector3(0, 5.58f, 0), boss.transform.position);
        Assert.Equal(2, Object.FindObjectsOfType<BossBarrel>().Length);
        Assert.True(RunUntil(level, boss.doneWaiting, 1f));
        Time.timeScale = 1;

        Assert.True(RunUntil(level, () => Object.FindObjectsOfType<BarrelMovement>().Any(), 2f));
        var thrown = Object.FindObjectsOfType<BarrelMovement>().Single().GetComponent<Rigidbody2D>();
        var toPlayer = (level.Room.Player.transform.position - thrown.transform.position).normalized;
        // A dot product above 0.95 between the unit velocity and the unit direction to the player
        // means the throw points within about 18 degrees of the player.
        Assert.True(Vector2.Dot(thrown.velocity.normalized, toPlayer) > 0.95f);
        // The thrower's barrel comes in for the next throw.
        Assert.Contains(Object.FindObjectsOfType<BossBarrel>(), b => b.GetComponent<BarrelMovement>() == null && b.GetComponent<Rigidbody2D>().velocity.magnitude > 1f);
    }

    [Fact]
    public void EachHealthCheckpointCallsAWaveAndTheBossHealsUpToItsCapOrUntilTheWaveIsDead()
    {
        var level = Scene.BossLevel();
        var boss = level.Boss;
        Scene.SkipBossIntro(boss);

        // From the full 100 this leaves 84, which crosses the first checkpoint, so one short run
        // is enough for healing to start and the wave to spawn.
        boss.takeDamage(16);
        Run(level, 0.1f);
        Assert.Equal(BossStates.States.healing, boss.bossState);
        Assert.True(BossAnimator(level).GetBool("Healing"));
        // The thrower is in the level from the start, so leaving it out counts only the enemies
        // this checkpoint called.
        var wave = Object.FindObjectsOfType<Enemy>().Where(e => e != level.Thrower).ToList();
        Assert.Equal(2, wave.Count);
        Assert.All(wave, e => Assert.Equal(Enemy.AttackType.ranged, e.attackType));
        Assert.All(wave, e => Assert.True(e.InCombat));
        // Each call adds 2, as the 64 to 66 step below shows. Nine calls from 84 would reach 102,
        // so reading 100 shows the heal stops at its cap and clears Healing.
        for (int i = 0; i < 9; i++) boss.gainHealth();     // the heal animation's events
        Assert.Equal(100f, BossHealth(level));
        Assert.False(BossAnimator(level).GetBool("Healing"));

        boss.takeDamage(36);                                // 64: the second checkpoint
        Run(level, 0.1f);
        Assert.Equal(BossStates.States.healing, boss.bossState);
        var secondWave = Object.FindObjectsOfType<Enemy>().Where(e => e != level.Thrower && !wave.Contains(e)).ToList();
        Assert.Equal(2, secondWave.Count);
        Assert.All(secondWave, e => Assert.Equal(Enemy.AttackType.melee, e.attackType));
        boss.gainHealth();
        Assert.Equal(66f, BossHealth(level));
        // Here the heal ends because the second wave is destroyed, not because health reaches the
        // cap, and the boss goes back to fetching a barrel.
        foreach (var e in secondWave) Object.Destroy(e.gameObject);
        Run(level, 0.1f);
        Assert.Equal(BossStates.States.movingToBarrel, boss.bossState);
        Assert.False(BossAnimator(level).GetBool("Healing"));
    }

    [Fact]
    public void WithNoBarrelLeftTheBossChasesThePlayerAndStrikes()
    {
        var level = Scene.BossLevel();
        var boss = level.Boss;
        foreach (var barrel in level.Barrels) Object.Destroy(barrel);
        Object.Destroy(level.Thrower.gameObject);
        Scene.SkipBossIntro(boss);
        level.Room.Player.transform.position = new Vector3(-4, 4, 0);

        Assert.True(RunUntil(level, () => boss.bossState == BossStates.States.melee, 2f));
        Assert.True(BossAnimator(level).GetBool("Melee"));
        boss.dealMeleeDamage();                             // the strike's animation events
        boss.exitMeleeState();
        Assert.Equal(7f, level.Room.Player.GetComponent<Health>().health);
        Assert.True(level.Room.Player.GetComponent<Rigidbody2D>().velocity.magnitude > 10f);
        Run(level, 0.1f);
        Assert.NotEqual(BossStates.States.melee, boss.bossState);
    }

    [Fact]
    public void ABarrelBlastHurtsTheBossAndSetsOffTheBarrelNextToItAndFireBurnsItTwice()
    {
        var level = Scene.BossLevel();
        Host.Step();
        var boss = level.Boss.transform.position;
        // Barrel 0 sits 1.5 units right of the boss and barrel 1 one unit further out. Barrel 1 is
        // close to the first blast but further from the boss.
        level.Barrels[0].transform.position = boss + new Vector3(1.5f, 0, 0);
        level.Barrels[1].transform.position = boss + new Vector3(2.5f, 0, 0);
        level.Barrels[0].GetComponent<BossBarrel>().explode();
        Assert.True(level.Barrels[1].GetComponent<BossBarrel>().hasExploded);
        // From 100, the one blast costs the boss 6. The player, left where it started, keeps its
        // 10.
        Assert.Equal(94f, BossHealth(level));
        Assert.Equal(10f, level.Room.Player.GetComponent<Health>().health);
        Assert.True(Camera.main.GetComponent<CameraShake>().Shaking);

        var fire = level.Boss.transform.Find("Fire").GetComponent<SpriteRenderer>();
        level.Boss.setFire();
        // Burning takes 2 at a time: 92 after 1.1 s and 90 after another second, and by then the
        // flame sprite is off.
        Run(level, 1.1f);
        Assert.True(fire.enabled);
        Assert.Equal(92f, BossHealth(level));
        Run(level, 1f);
        Assert.Equal(90f, BossHealth(level));
        Assert.False(fire.enabled);
    }

    [Fact]
    public void ABarrelSetOffInTheFrameItSpawnsPushesThePlayerAwayAtAFiniteSpeed()
    {
        var level = Scene.BossLevel();
        var player = level.Room.Player;
        level.Barrels[0].transform.position = player.transform.position + new Vector3(1, 0, 0);
        Host.Step();                                        // the barrel's first frame
        level.Barrels[0].GetComponent<BossBarrel>().explode();
        var push = player.GetComponent<Rigidbody2D>().velocity;
        Assert.True(push.x < 0 && push.magnitude < 1000f, push.ToString());
    }

    [Fact]
    public void AtZeroHealthTheVictorySequenceRemovesEveryGuardAndLoadsTheCredits()
    {
        var level = Scene.BossLevel();
        var boss = level.Boss;
        Scene.SkipBossIntro(boss);
        Run(level, 0.5f);
        Host.Hold(KeyCode.Mouse1);                          // aiming as the boss falls
        Run(level, 0.1f);
        boss.takeDamage(100);
        Run(level, 0.9f);
        Assert.False(level.Room.Player.transform.Find("Line Renderer 1").GetComponent<LineRenderer>().enabled);
        Assert.True(boss.Dying);
        Assert.True(Camera.main.orthographicSize < 7f);      // zooming in on the boss
        Assert.True(Vector2.Distance(Camera.main.transform.position, boss.transform.position) < 2f);
        Assert.True(RunUntil(level, () => BossAnimator(level).GetBool("Death"), 0.5f));
        Assert.Empty(Object.FindObjectsOfType<Enemy>());
        Assert.True(PauseMenuScript.GamePaused);

        // False means the boss scene is still active after 7.5 s; the credits must then load
        // within the next 1.5 s.
        Assert.False(RunUntil(level, () => SceneManager.GetActiveScene().name != Scene.BossSceneName, 7.5f));
        Assert.InRange(Camera.main.orthographicSize, 5f, 5.2f);   // still zoomed in on the boss
        Assert.True(Vector2.Distance(Camera.main.transform.position, boss.transform.position) < 0.5f);
        Assert.True(RunUntil(level, () => SceneManager.GetActiveScene().name == "CreditsScene", 1.5f));
    }
}
