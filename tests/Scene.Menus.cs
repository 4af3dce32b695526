// What the tutorial, menu and credits scenes hold besides the example's room: the parrot guide and its tutorial
// boxes (room-enter texts and checklist steps), the moving wall, the main menu, the level music, the credits;
// the characters' sorting colliders, a flame, and the text package's Benchmark03 example.
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Tilemaps;
using UnityEngine.UI;
using Kit = Room;

/// <summary>What MainMenu built.</summary>
public sealed class MainMenuObjects
{
    public Image Fade;
    public ButtonSceneChange PlayButton;
    public AudioSource TitleMusic;
}

public static partial class Scene
{
    /// <summary>The characters' sorting colliders' layer; the project's layer matrix lets it meet itself alone.</summary>
    public const int CharacterLayer = 23;

    /// <summary>The parrot guide, tagged as the tutorials find it, playing the room-enter texts, then the checklist
    /// steps; the tutorial level's player holds the TutorialRoutines that the steps wait on.</summary>
    public static Parrot ParrotGuide(RoomObjects room, float x, float y, DisplayText[] intros, ChecklistText[] steps)
    {
        Parrot parrot = null;
        Host.Load(() =>
        {
            var sounds = Kit.Prefab("Parrot Sounds", typeof(AudioSource));
            sounds.AddComponent<PlayRandomSound>().sounds = new List<AudioClip> { Host.Clip("squawk 1", 0.4f), Host.Clip("squawk 2", 0.5f) };
            var go = Kit.Place("Parrot", x, y, typeof(SpriteRenderer), typeof(Animator));
            go.tag = "Parrot";
            parrot = go.AddComponent<Parrot>();
            parrot.ParrotRandomizer = sounds;
            parrot.roomEnterTutorials = intros.ToList();
            parrot.checklistTutorials = steps.ToList();
            room.Player.AddComponent<TutorialRoutines>();
        });
        return parrot;
    }

    /// <summary>A parrot's text box at (x, y), opened with Dash near it when interactable.</summary>
    public static DisplayText TutorialText(float x, float y, bool interactable)
    {
        DisplayText text = null;
        Host.Load(() =>
        {
            text = TutorialBox("Tutorial Text", x, y).AddComponent<DisplayText>();
            text.interactable = interactable;
        });
        return text;
    }

    /// <summary>A checklist step at (x, y) in its trigger zone; once done it moves the wall away.</summary>
    public static ChecklistText ChecklistStep(TutorialRoutines.State type, float x, float y, MovingWallScript wall = null)
    {
        ChecklistText step = null;
        Host.Load(() =>
        {
            var go = TutorialBox(type + " Step", x, y);
            Kit.Box(go, 3, 3, true);
            step = go.AddComponent<ChecklistText>();
            step.tutorialType = type;
            step.movingWallScript = wall;
        });
        return step;
    }

    /// <summary>The tutorial's script object beside its info panel (panel, text, blinking prompt), world prompt,
    /// parrot portrait and the parrot's waypoint.</summary>
    static GameObject TutorialBox(string name, float x, float y)
    {
        var box = Kit.Place(name, x, y);
        var info = Kit.Child(box, "TutorialInfo", typeof(Canvas));
        Kit.Child(Kit.Child(info, "Panel", typeof(Image)), "Text", typeof(TextMeshProUGUI));
        Kit.Child(Kit.Child(info, "Prompt Canvas", typeof(Canvas)), "Prompt", typeof(TextMeshProUGUI));
        Kit.Child(Kit.Child(box, "World Prompt Canvas", typeof(Canvas)), "World Prompt", typeof(TextMeshProUGUI));
        Kit.Child(Kit.Child(box, "Parrot Canvas", typeof(Canvas)), "Parrot Portrait", typeof(Image));
        Kit.At(Kit.Child(box, "waypoint"), 1, 1.5f);
        return Kit.Child(box, name + " Zone");
    }

    /// <summary>The tutorial guard's attack, every two seconds, on a target at (x, y) until the text has played.</summary>
    public static ShowAttackForTutorial AttackDemo(GameObject guard, float x, float y, DisplayText text)
    {
        ShowAttackForTutorial demo = null;
        Host.Load(() =>
        {
            demo = guard.AddComponent<ShowAttackForTutorial>();
            demo.AttackTarget = Kit.Place("Attack Target", x, y).transform;
            demo.AttackFrequency = 2;
            demo.DisplayText = text;
        });
        return demo;
    }

    /// <summary>A solid wall at (x, y) that fades away with its tilemaps, the floor under it fading in.</summary>
    public static MovingWallScript MovingWall(float x, float y)
    {
        MovingWallScript wall = null;
        Host.Load(() =>
        {
            var go = Kit.Place("Moving Wall", x, y);
            Kit.Box(go, 1, 4, false);
            wall = go.AddComponent<MovingWallScript>();
            wall.mw1 = Kit.Place("Moving Wall Tiles 1", x, y, typeof(Tilemap)).GetComponent<Tilemap>();
            wall.mw2 = Kit.Place("Moving Wall Tiles 2", x, y, typeof(Tilemap)).GetComponent<Tilemap>();
            wall.fBefore = Kit.Place("Floor Before", x, y, typeof(Tilemap)).GetComponent<Tilemap>();
            wall.fAfter = Kit.Place("Floor After", x, y, typeof(Tilemap)).GetComponent<Tilemap>();
            wall.fBefore.color = new Color(0.6f, 0.5f, 0.4f, 1);
        });
        return wall;
    }

    /// <summary>The main menu scene: the fade over the play button, which starts the example's room, and the
    /// title music.</summary>
    public static MainMenuObjects MainMenu()
    {
        EmptyWorld("MainMenu");
        var menu = new MainMenuObjects();
        Host.Load(() =>
        {
            var canvas = Kit.Place("Canvas", 0, 0, typeof(Canvas));
            menu.PlayButton = Kit.Child(canvas, "Play Button", typeof(Image)).AddComponent<ButtonSceneChange>();
            menu.PlayButton.sceneName = global::Room.SceneName;
            menu.Fade = Kit.Child(canvas, "Fade", typeof(Image)).GetComponent<Image>();
            menu.Fade.color = new Color(0, 0, 0, 1);
            menu.Fade.gameObject.AddComponent<MainMenuFadeScript>();
            menu.TitleMusic = Music(Kit.Place("Title Music", 0, 0), "title", 1f);
            menu.TitleMusic.gameObject.AddComponent<TitleMusicFadeIn>();
        });
        return menu;
    }

    /// <summary>The level's music, kept across scene loads: [0] calm at 0.6, [1] combat at 0.8.</summary>
    public static BackgroundMusicStarter LevelMusic()
    {
        BackgroundMusicStarter music = null;
        Host.Load(() =>
        {
            var go = Kit.Place("Music", 0, 0);
            go.tag = "Music";
            Music(go, "calm", 0.6f);
            Music(go, "combat", 0.8f);
            music = go.AddComponent<BackgroundMusicStarter>();
            music.permanent = true;
        });
        return music;
    }

    /// <summary>The credits scene: the scrolling credits and their music.</summary>
    public static CreditsScript Credits()
    {
        EmptyWorld("CreditsScene");
        CreditsScript credits = null;
        Host.Load(() =>
        {
            var canvas = Kit.Place("Credits Canvas", 0, 0, typeof(Canvas));
            credits = Kit.Child(canvas, "Credits Text", typeof(TextMeshProUGUI)).AddComponent<CreditsScript>();
            credits.music = Music(canvas, "credits", 1f);
        });
        return credits;
    }

    /// <summary>No objects, the game's statics as at its start, that scene of the example's build open.</summary>
    static void EmptyWorld(string scene)
    {
        Host.Reset();
        foreach (var (field, value) in initialStatics) field.SetValue(null, value);
        Host.SetScenes(scene, global::Room.Scenes);
    }

    static AudioSource Music(GameObject go, string clip, float volume)
    {
        var source = go.AddComponent<AudioSource>();
        source.clip = Host.Clip(clip, 60f);
        source.loop = true;
        source.volume = volume;
        return source;
    }

    /// <summary>The trigger under each character's sprite by which CharacterCollision sorts it by its feet (order 1
    /// in front); the host's set-up applies the project's layer matrix.</summary>
    public static void CharacterColliders(params GameObject[] characters)
    {
        Host.Load(() =>
        {
            foreach (var character in characters)
            {
                var sprite = character.transform.Find("sprite").gameObject;
                sprite.GetComponent<SpriteRenderer>().sortingOrder = 1;
                var go = Kit.Child(sprite, "Character Collider");
                go.layer = CharacterLayer;
                Kit.Box(go, 1, 1.6f, true);
                go.AddComponent<CharacterCollision>();
            }
        });
        for (int layer = 0; layer < 32; layer++)
            if (layer != CharacterLayer) Physics2D.IgnoreLayerCollision(CharacterLayer, layer);
    }

    /// <summary>A torch's flickering light at (x, y).</summary>
    public static DynamicFlame Flame(float x, float y)
    {
        DynamicFlame flame = null;
        Host.Load(() =>
        {
            var light = Kit.Place("Torch", x, y, typeof(Light)).GetComponent<Light>();
            light.intensity = 1.2f;
            light.range = 6;
            flame = light.gameObject.AddComponent<DynamicFlame>();
        });
        return flame;
    }

    /// <summary>The text package's Benchmark03 example: labels as TextMeshPro (0) or as TextMesh with the font.</summary>
    public static TMPro.Examples.Benchmark03 Benchmark03(int spawnType, Font font)
    {
        TMPro.Examples.Benchmark03 benchmark = null;
        Host.Load(() =>
        {
            benchmark = Kit.Place("Benchmark", 0, 0).AddComponent<TMPro.Examples.Benchmark03>();
            benchmark.SpawnType = spawnType;
            benchmark.TheFont = font;
        });
        return benchmark;
    }
}
