// The tests' one place for what a scene or prefab holds: the example's room, plus the objects of other levels
// (in the Scene.*.cs files beside this one). Nothing a scene holds is built twice.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static partial class Scene
{
    /// <summary>The game's static fields as a fresh start of the game has them.</summary>
    static readonly List<(FieldInfo field, object value)> initialStatics = typeof(PlayerController).Assembly.GetTypes()
        .Where(t => !t.ContainsGenericParameters)
        .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
        .Where(f => !f.IsLiteral && !f.IsInitOnly)
        .Select(f => (f, f.GetValue(null))).ToList();

    /// <summary>Starts the game afresh on the example's room, with what more a level holds.</summary>
    public static RoomObjects Room(System.Action<RoomObjects> more = null)
    {
        foreach (var (field, value) in initialStatics) field.SetValue(null, value);
        Random.InitState(1);
        var room = global::Room.Load(more);
        playerAnimator = new PlayerAnimator(room.Player.GetComponentInChildren<Animator>());
        return room;
    }

    static PlayerAnimator playerAnimator;

    /// <summary>The player's animator controller of the room that Room() loaded.</summary>
    public static PlayerAnimator PlayerAnimator => playerAnimator;

    /// <summary>Runs frames with the player's animator controller following its parameters.</summary>
    public static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.RoundToInt(seconds / Host.FrameTime); i++) { Host.Step(); playerAnimator.Update(); }
    }
}
