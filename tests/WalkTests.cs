/*
 * Drives the player through scripted input and checks movement and stamina numbers. Each test
 * builds a fresh scene with Scene, feeds keys or stick axes through Host, and advances time with
 * Scene.Run or Host.RunUntil. It then reads the player's transform, the stamina bar and the
 * animator. Stamina is read through the Stamina helper on a nine-point scale, so a dash costs
 * three points and the refill is 1.6 a second. The two level tests hold keys from the start to
 * show that the scripted walk-ins ignore them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Walking and dashing on stamina, and the scripted walk-ins (job 2).</summary>
public class WalkTests
{
    /// <summary>
    /// Scales the bar's fraction onto nine points: a full bar reads 9, and one dash, a third of the
    /// bar, reads as 3.
    /// </summary>
    static float Stamina(RoomObjects room) => room.Player.GetComponent<PlayerController>().StaminaBarPercentage() * 9f;

    [Fact]
    public void WalkingThenADashSpendsAThirdOfTheStaminaBarAndLeavesFadingAfterimages()
    {
        var room = Scene.Room();
        var player = room.Player.transform;
        var segments = player.Find("Stamina Bar Canvas").GetComponent<StaminaBarScript>().staminaFillArray;
        Host.Hold(KeyCode.D);
        Scene.Run(1f);
        Assert.InRange(player.position.x, -3.6f, -3.4f);                       // 4.5 a second

        float before = player.position.x;
        Host.Press(KeyCode.Space);
        Scene.Run(0.2f);
        Assert.InRange(player.position.x - before, 3.5f, 4.0f);                // 18 a second for 0.2 s
        // Nine less the dash's three; the range above 6 allows up to 0.1 of refill during the 0.2
        // s.
        Assert.InRange(Stamina(room), 6f, 6.1f);
        var afterimages = Object.FindObjectsOfType<SpriteRenderer>().Where(s => s.name == "Dash Fade(Clone)").ToList();
        Assert.InRange(afterimages.Count, 5, 8);                               // one each 0.03 s
        Assert.All(afterimages, s => Assert.True(s.color.a < 1f));
        // Three 40-wide segments, one for each three points; the dash has emptied the third, so 6
        // of 9 reads as 40, 40, 0.
        Assert.Equal(new[] { 40f, 40f, 0f }, segments.Select(s => (float)Mathf.RoundToInt(s.rectTransform.sizeDelta.x)));
        Assert.Equal(1f, segments[0].GetComponentInParent<CanvasGroup>().alpha);   // a guard is about

        // 3.3 s more covers refilling three points at 1.6 a second, about 1.9 s, and gives every
        // afterimage time to fade out.
        Scene.Run(3.3f);
        Assert.Equal(9f, Stamina(room));
        Assert.True(segments[2].rectTransform.sizeDelta.x > 39f);
        Assert.DoesNotContain(Object.FindObjectsOfType<SpriteRenderer>(), s => s.name == "Dash Fade(Clone)");
    }

    [Fact]
    public void OutOfCombatTheStaminaBarShowsOnlyUntilTheStaminaIsBackToFull()
    {
        var room = Scene.Room();
        var bar = room.Player.transform.Find("Stamina Bar Canvas").GetComponent<CanvasGroup>();
        // With no guard about, the bar starts hidden, and only a dash brings it up.
        Object.Destroy(room.Guard);
        Scene.Run(0.5f);
        Assert.Equal(0f, bar.alpha);
        Host.Press(KeyCode.Space);
        Scene.Run(0.5f);
        Assert.Equal(1f, bar.alpha);
        Scene.Run(4.5f);                                                       // 1.9 s to refill, 2 s to fade
        Assert.Equal(0f, bar.alpha);
    }

    [Theory]
    [InlineData(1f, 0f, 4.5f)]
    [InlineData(1f, 1f, 4.5f)]          // diagonal is not faster
    [InlineData(-0.5f, 0.5f, 2.25f)]    // a half-pressed stick walks at half speed
    public void TheWalkingSpeedIsFourAndAHalfTimesTheLargerAxis(float x, float y, float speed)
    {
        var room = Scene.Room();
        var start = room.Player.transform.position;
        // The larger of |x| and |y| sets the speed: (1, 1) walks at 4.5 like (1, 0), and (-0.5,
        // 0.5) walks at 2.25.
        Host.SetAxis("Left Stick X", x);
        Host.SetAxis("Left Stick Y", y);
        Scene.Run(1f);
        Assert.InRange(Vector3.Distance(start, room.Player.transform.position), speed - 0.05f, speed + 0.05f);
    }

    [Fact]
    public void ADashNeedsThreeStaminaSoAFullBarGivesThreeDashesInARow()
    {
        var room = Scene.Room();
        var player = room.Player.transform;
        Host.Hold(KeyCode.D);
        Host.Press(KeyCode.Space);
        // One frame with D down sets the dash direction, so the later dashes go right with no key
        // held.
        Scene.Run(1f / 60);
        Host.Release(KeyCode.D);                                               // later dashes keep that way
        Scene.Run(0.25f);
        for (int dash = 2; dash <= 4; dash++)
        {
            float before = player.position.x, stamina = Stamina(room);
            Host.Press(KeyCode.Space);
            Scene.Run(0.25f);
            if (dash < 4) Assert.InRange(player.position.x - before, 3.5f, 4f);
            else
            {
                // After three dashes of three points each, only the refill from the 0.25 s gaps is
                // left, which is under the three a dash needs.
                Assert.True(stamina < 3f);
                Assert.Equal(before, player.position.x);
                // 0.4 is 1.6 a second over 0.25 s.
                Assert.InRange(Stamina(room) - stamina, 0.39f, 0.41f);        // refilled, nothing spent
            }
        }
    }

    [Fact]
    public void StaminaRefillsAtOnePointSixARealSecondWhileChargingSlowsTime()
    {
        var room = Scene.Room();
        Host.Press(KeyCode.Space);
        Scene.Run(0.5f);
        // After a dash and 0.5 s of refill, the bar is near 7 of 9, which leaves room for a 1.6
        // rise below the cap.
        float before = Stamina(room);
        Host.Hold(KeyCode.Mouse1);
        Host.Hold(KeyCode.Mouse0);
        Scene.Run(1f);
        Assert.Equal(0.3f, Time.timeScale);
        // The rise matches the unslowed 1.6 a second even though timeScale is 0.3.
        Assert.InRange(Stamina(room) - before, 1.55f, 1.65f);
    }

    [Fact]
    public void TheBuildUpWalkInWaitsThreeSecondsWalksUpStopsFrom28To31AndNeverTakesInput()
    {
        var room = Scene.BuildUpLevel();
        var player = room.Player.transform;
        var animator = room.Player.GetComponentInChildren<Animator>();
        var start = player.position;
        Host.Hold(KeyCode.D);
        // The Space press spends nothing either: stamina still reads 9 below.
        Host.Press(KeyCode.Space);
        Scene.Run(2.9f);
        Assert.Equal(start, player.position);
        Scene.Run(1.1f);                                                       // 1 s of walking up
        Assert.Equal(start.x, player.position.x);
        // 0.75 a second for the one second since the wait ended at three seconds.
        Assert.InRange(player.position.y - start.y, 0.7f, 0.8f);
        Assert.Equal(0.3f, animator.speed);
        Assert.False(animator.GetBool("Stopped"));
        Assert.Equal(9f, Stamina(room));

        // Time.time follows the scale, so the 28.5 and 31.5 checks below are in game seconds.
        Time.timeScale = 8;                                                    // the rest at eight times the speed
        Host.RunUntil(() => Time.time > 28.5f, 4f);
        // Between 28 and 31 s the walk-in stands still, and the animator plays at full speed.
        Assert.True(animator.GetBool("Stopped"));
        Assert.Equal(1f, animator.speed);
        Host.RunUntil(() => Time.time > 31.5f, 1f);
        Assert.False(animator.GetBool("Stopped"));
        Assert.Equal(0.3f, animator.speed);
        // D has been held throughout, and x has never moved.
        Assert.Equal(start.x, player.position.x);
    }

    [Fact]
    public void TheBossLevelWalkInWalksUpTwoSecondsAndWaitsForTheBossIntroBeforeTheKeysWork()
    {
        var level = Scene.BossLevel();
        var player = level.Room.Player.transform;
        var start = player.position;
        Host.Hold(KeyCode.D);
        Scene.Run(2.9f);
        Assert.Equal(start, player.position);
        // 2.9 plus 2.2 is 5.1 s: the three-second wait, then two seconds of walking up, with 0.1 s
        // to spare.
        Scene.Run(2.2f);
        Assert.Equal(start.x, player.position.x);
        Assert.InRange(player.position.y - start.y, 1.45f, 1.55f);            // 0.75 a second for 2 s
        var walkedIn = player.position;
        Scene.Run(1f);
        Assert.Equal(walkedIn, player.position);

        // Only after the intro does the still-held D move the player: 4.5 a second for 0.5 s is
        // 2.25.
        Scene.SkipBossIntro(level.Boss);
        float x = player.position.x;
        Scene.Run(0.5f);
        Assert.InRange(player.position.x - x, 2.2f, 2.3f);
    }
}
