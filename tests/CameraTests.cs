/*
 * Checks two scripted camera moves made through CameraShake, OldCameraController and
 * CameraManager. Leaving a room waits for a running shake, pans with following switched off, then
 * loads the next scene. A tutorial box takes the camera to itself and back. The flags
 * SceneChanger.tryingToExit, CameraManager.atPosition and DisplayText.InTutorial show each stage.
 */
using UnityEngine;
using Xunit;

/// <summary>The camera's scripted moves: the pan out of a room (after any shake), the zoom on a tutorial box.</summary>
public class CameraTests
{
    [Fact]
    public void LeavingARoomWaitsForTheShakeThenLoadsTheNextSceneOnceThePanHasEnded()
    {
        var room = Scene.Room();
        var camera = Camera.main.transform;
        var shake = camera.GetComponent<CameraShake>();
        var follow = camera.GetComponent<OldCameraController>();
        RoomExitTests.PickUpTheKey();
        room.Guard.GetComponent<Health>().health = 0;

        shake.Shake(CameraShake.ShakeType.Normal, 3f);      // a big blast: about a second
        RoomExitTests.WalkIntoTheDoor(room, 0.5f);
        Assert.True(SceneChanger.tryingToExit);
        Assert.True(shake.Shaking);
        // On every frame of the shake the follow controller stays on and the room stays loaded, so
        // the pan cannot start early.
        while (shake.Shaking)
        {
            Assert.True(follow.enabled);                    // no pan yet
            Assert.Equal(Room.SceneName, RoomExitTests.ActiveScene);
            Scene.Run(Host.FrameTime);
        }

        float startY = camera.position.y;
        Scene.Run(0.8f);
        Assert.False(follow.enabled);
        // A rise of more than 10 units in 0.8 s shows the pan has taken over from following.
        Assert.True(camera.position.y > startY + 10f);
        Assert.False(CameraManager.atPosition);
        Assert.Equal(Room.SceneName, RoomExitTests.ActiveScene);
        Assert.True(Host.RunUntil(() => CameraManager.atPosition, 0.5f));
        // The next scene becomes active only one frame after the camera reports it is in place.
        Host.Step();
        Assert.Equal(Room.NextSceneName, RoomExitTests.ActiveScene);
    }

    [Fact]
    public void ATutorialBoxZoomsTheCameraOnItsObjectAndBringsItBack()
    {
        var room = Scene.Room();
        var text = Scene.TutorialText(-8, -2.5f, true);
        Scene.ParrotGuide(room, -10, 5, new DisplayText[0], new ChecklistText[0]);
        var camera = Camera.main;
        Scene.Run(1f);
        var start = camera.transform.position;
        float startSize = camera.orthographicSize;

        Host.Press(KeyCode.Space);
        Scene.Run(1f);
        Assert.True(text.Playing);
        Assert.Equal(6f, camera.orthographicSize);
        Assert.Equal((Vector2)text.transform.position, (Vector2)camera.transform.position);
        Assert.False(camera.GetComponent<OldCameraController>().enabled);

        Scene.Run(2f);                                      // the box has faded in and prompts
        Host.Press(KeyCode.Space);
        Scene.Run(0.7f);
        Assert.True(text.Playing);                          // the camera is on its way back
        Assert.True(Host.RunUntil(() => !text.Playing, 1f));
        // Position and size return exactly to their values from before the box, not merely close
        // to them.
        Assert.Equal(start, camera.transform.position);
        Assert.Equal(startSize, camera.orthographicSize);
        Assert.True(camera.GetComponent<CameraManager>().atStartPos);
        Assert.True(camera.GetComponent<OldCameraController>().enabled);
        Assert.False(DisplayText.InTutorial);
    }
}
