/*
 * Plays the example's room from a fresh start; afterwards the boomerang must be in hand and the
 * guard hurt or chasing.
 */
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void TheExampleRoomEndsWithTheBoomerangInHandAndTheGuardHurtOrChasing()
    {
        var room = Scene.Room();
        Example.Play(room, Scene.PlayerAnimator, second => { });
        Assert.True(Example.BoomerangInHand(room));
        Assert.True(Example.GuardHurtOrChasing(room));
    }
}
