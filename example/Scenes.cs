// The host's part, as Unity's scenes would do it: builds the MainMenu and Gameplay scenes in code,
// sets every serialized field, and registers them in build order. Art is blank placeholders.
using System;
using System.Collections.Generic;
using System.Reflection;
using Game;
using PridaVik.Tools;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.U2D;
using UnityEngine.UI;

public static class Scenes
{
    public const int WallLayer = 6, PlayerLayer = 7, SheepLayer = 8, EyeLayer = 9, MouthLayer = 10;
    public static readonly List<GameObject> Panels = new List<GameObject>();
    public static readonly List<Button> Buttons = new List<Button>();
    public static TMP_Text WaveText, TimerText;

    public static void Register()
    {
        LayerMask.Names[WallLayer] = "Wall";
        LayerMask.Names[PlayerLayer] = "Player";
        LayerMask.Names[SheepLayer] = "Sheep";
        LayerMask.Names[EyeLayer] = "Eye";
        LayerMask.Names[MouthLayer] = "Mouth";
        Engine.AddScene("MainMenu", MainMenu);
        Engine.AddScene("Gameplay", Gameplay);
    }

    static void MainMenu()
    {
        Panels.Clear();
        Buttons.Clear();
        var pause = Make("PauseSystem", 0, 0, null, typeof(PauseSystem)).GetComponent<PauseSystem>();
        pause.PauseMenuPanel = Panel("Menu", true, ("Start", pause.StartGame), ("Quit", pause.QuitGame));
    }

    // The arena is x -16..16, y -9..9; the camera (orthographic size 10) sits over its centre.
    static void Gameplay()
    {
        Panels.Clear();
        Buttons.Clear();
        var cam = Make("Main Camera", 0, 0, null, typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        cam.GetComponent<Camera>().orthographicSize = 10;
        foreach (var (x, y, w, h) in new[] { (0f, 9.5f, 34f, 1f), (0f, -9.5f, 34f, 1f), (-16.5f, 0f, 1f, 20f), (16.5f, 0f, 1f, 20f) })
        {
            var wall = Make("Wall", x, y, null, typeof(BoxCollider2D));
            wall.layer = WallLayer;
            wall.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
        }

        var player = Make("Player", 0, -6, null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BouncingObject), typeof(PlayerController));
        player.tag = "Player";
        player.layer = PlayerLayer;
        player.GetComponent<CircleCollider2D>().radius = 1.25f;
        Set(player.GetComponent<BouncingObject>(), "_drag", 18f);
        var visual = Make("Visual", 0, -6, player.transform, typeof(PlayerRollingVisual));
        Set(visual.GetComponent<PlayerRollingVisual>(), "_playerRb", player.GetComponent<Rigidbody2D>(), "_rollingTrans", Make("Roll", 0, -6, visual.transform).transform,
            "_rollingFX", Make("Trail", 0, -6, visual.transform).transform, "_rollingMaxVel", 30f, "_rollingMaxSpeed", 1000f);
        Set(player.GetComponent<PlayerController>(), "_maxForce", 30f, "_maxDistance", 4f, "_visualSmoothSpeed", 20f, "_maxCooldownTime", 0.5f,
            "_aimingTransform", Make("Aim", 0, -6, player.transform).transform, "_toMouseCursor", Make("Arrow", 0, -6, player.transform).transform,
            "_startedAimingFrom", Make("Marker", 0, -6, player.transform).transform, "_playerVisual", visual.transform,
            "_hitParticle", Prefab("HitParticle"), "_hitWallParticle", Prefab("WallParticle"),
            "_wallHitSound", new[] { Clip("WallHit1"), Clip("WallHit2") }, "_enemyHitSound", Clip("SheepHit"), "_startPullingBackSound", Clip("PullBack"),
            "_previewLine", Make("PreviewLine", 0, 0, player.transform, typeof(LineRenderer)).GetComponent<LineRenderer>(),
            "_previewLine2", Make("PreviewLine2", 0, 0, player.transform, typeof(LineRenderer)).GetComponent<LineRenderer>(),
            "_previewLineMask", (LayerMask)LayerMask.GetMask("Wall", "Sheep", "Eye", "Mouth"));
        Set(Make("Light", 0, -6, visual.transform, typeof(LightFollow)).GetComponent<LightFollow>(), "_smooth", 0.2f, "_target", visual.transform);

        var face = Make("Face", 0, 0, null, typeof(FaceController), typeof(FaceStateIdle));
        var faceController = face.GetComponent<FaceController>();
        var mouthShape = Shape("MouthShape", face, 0, -2, 2, -1, 2, 1, 2, 2, 2);
        var laugh = Morph("LaughMorph", face, mouthShape, true, Shape("Flat", face, 0.5f, -2, 2, -1, 2, 1, 2, 2, 2), Shape("Smile", face, 1, -2, 3, -1, 1, 1, 1, 2, 3));
        var close = Morph("CloseMorph", face, mouthShape, false, Shape("Open", face, 0.5f, -2, 2, -1, 0, 1, 0, 2, 2), Shape("Shut", face, 0, -2, 2, -1, 2, 1, 2, 2, 2));
        var mouth = Make("Mouth", 0, 2, face.transform, typeof(CircleCollider2D), typeof(MouthGoal));
        mouth.layer = MouthLayer;
        mouth.GetComponent<CircleCollider2D>().isTrigger = true;
        mouth.GetComponent<CircleCollider2D>().radius = 2;
        Set(mouth.GetComponent<MouthGoal>(), "_scoreMask", (LayerMask)LayerMask.GetMask("Sheep"), "faceController", faceController);
        Set(faceController, "_MouthCloseShapeMorph", close, "_MouthLaughShapeMorph", laugh, "_MouthEatCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)),
            "_maxAnger", 100f, "_angerDecreaseSpeed", 1.5f, "_chompParticle", Prefab("Chomp"), "_chompPos", mouth.transform,
            "_laughingSounds", new List<AudioClip> { Clip("Laugh1"), Clip("Laugh2") });
        var idle = face.GetComponent<FaceStateIdle>();
        Set(idle, "_idleDurationInSeconds", 3f, "_possibleNextStates", new List<StateMonoBehaviour<FaceController>> { idle });
        foreach (var x in new[] { -5f, 5f })
        {
            var eye = Make(x < 0 ? "EyeL" : "EyeR", x, 5.5f, face.transform, typeof(CircleCollider2D), typeof(Animator), typeof(FaceEyes_Lookat));
            eye.layer = EyeLayer;
            eye.GetComponent<CircleCollider2D>().radius = 1.5f;
            var lookat = eye.GetComponent<FaceEyes_Lookat>();
            var hitEvent = new UnityEvent();
            hitEvent.AddListener(() => lookat.ScaleDown(2f));
            Set(lookat, "_irisTrans", Make("Iris", x, 5.5f, eye.transform).transform, "_irisMaxDistance", 0.4f, "_playerMaxDistance", 10f,
                "_animator", eye.GetComponent<Animator>(), "_hitEvent", hitEvent);
        }
        Set(Make("Spinner", 0, 8, null, typeof(RotateObject)).GetComponent<RotateObject>(), "_rotationSpeedMultiplier", 1f);

        WaveText = Make("WaveText", -14, 8, null, typeof(TextMeshProUGUI), typeof(UIManager)).GetComponent<TMP_Text>();
        Set(WaveText.GetComponent<UIManager>(), "_waveText", WaveText);
        TimerText = Make("Timer", 14, 8, null, typeof(TextMeshProUGUI)).GetComponent<TMP_Text>();
        var pause = Make("PauseSystem", 0, 0, null, typeof(PauseSystem)).GetComponent<PauseSystem>();
        pause.PauseMenuPanel = Panel("PausePanel", false, ("Resume", pause.Resume), ("MainMenu", pause.MainMenu), ("Quit", pause.QuitGame));
        var ui = WaveText.GetComponent<UIManager>();
        var endScreen = Panel("EndScreen", false, ("Retry", ui.ReloadGame));
        var wonScreen = Panel("WonScreen", false, ("Retry", ui.ReloadGame));

        var death = Prefab("DeathEffect");
        Set(Make("GameManager", 0, 0, null, typeof(GameManager)).GetComponent<GameManager>(),
            "_enemyPrefab", Sheep("Sheep", death), "_mickeyPrefab", Sheep("Mickey", death), "_music", Clip("Music"), "_sheepSound", Clip("Baa"),
            "_levelRenderer", Make("Level", 0, 0, null, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>(),
            "_spriteOpen", new Sprite { name = "LevelOpen" }, "_spriteClosed", new Sprite { name = "LevelClosed" }, "_openSound", Clip("Open"), "_closeSound", Clip("Close"),
            "_transitionCurve", new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0)),
            "_spawnPoints", new List<Transform> { Make("Spawn", -11, -5).transform, Make("Spawn", 11, -5).transform, Make("Spawn", -11, 3).transform, Make("Spawn", 11, 3).transform },
            "_waves", new List<Wave> { new Wave { EnemyCount = 2, WaveObj = WaveObject("Wave1") }, new Wave { EnemyCount = 3, WaveObj = WaveObject("Wave2") } },
            "particle", Prefab("SpawnParticle"), "timertext", TimerText, "_endScreen", endScreen, "_wonGameObject", wonScreen,
            "_targetRectTransform", (RectTransform)Make("StoryTarget", 0, 10, wonScreen.transform, typeof(RectTransform)).transform,
            "_story", (RectTransform)Make("Story", 0, -10, wonScreen.transform, typeof(RectTransform)).transform,
            "_groupsToMoveWhenGoal", new[] { Make("Crowd1", -12, -8).transform, Make("Crowd2", 12, -8).transform },
            "_wonGameMusic", Clip("WonMusic"), "_boooo", Clip("Boo"));
    }

    static GameObject Sheep(string name, GameObject deathEffect)
    {
        var sheep = Make(name, 0, 0, null, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(BouncingObject), typeof(Enemy));
        sheep.tag = "Enemy";
        sheep.layer = SheepLayer;
        sheep.GetComponent<CircleCollider2D>().radius = 1;
        Set(sheep.GetComponent<BouncingObject>(), "_drag", 1.2f);
        Set(sheep.GetComponent<Enemy>(), "_force", 3f, "_moveWaitMin", 1f, "_moveWaitMax", 3f, "_deathEffect", deathEffect,
            "_rollingTrans", Make("Roll", 0, 0, sheep.transform).transform, "_rollingFX", Make("Trail", 0, 0, sheep.transform).transform,
            "_rollingMaxVel", 15f, "_rollingMaxSpeed", 720f);
        Engine.MakePrefab(sheep);
        return sheep;
    }

    static GameObject WaveObject(string name)
    {
        var wave = Prefab(name);
        wave.tag = "Wave";
        return wave;
    }

    static GameObject Prefab(string name)
    {
        var prefab = new GameObject(name);
        Engine.MakePrefab(prefab);
        return prefab;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    static SpriteShapeMovement Morph(string name, GameObject face, SpriteShapeController shape, bool enabled, SpriteShapeController start, SpriteShapeController target)
    {
        var morph = Make(name, 0, 0, face.transform, typeof(SpriteShapeMovement)).GetComponent<SpriteShapeMovement>();
        Set(morph, "_spriteShapeBase", shape, "_spriteShapeStart", start, "_spriteShapeTarget", target);
        morph.enabled = enabled;
        return morph;
    }

    // A spline of points given as x, y pairs, each with tangents of the given length along x.
    static SpriteShapeController Shape(string name, GameObject face, float tangent, params float[] xy)
    {
        var shape = Make(name, 0, 0, face.transform, typeof(SpriteShapeController)).GetComponent<SpriteShapeController>();
        for (int i = 0; i < xy.Length / 2; i++)
        {
            shape.spline.InsertPointAt(i, new Vector3(xy[2 * i], xy[2 * i + 1], 0));
            shape.spline.SetLeftTangent(i, new Vector3(-tangent, 0, 0));
            shape.spline.SetRightTangent(i, new Vector3(tangent, 0, 0));
        }
        return shape;
    }

    static GameObject Panel(string name, bool shown, params (string label, UnityAction action)[] buttons)
    {
        var panel = Make(name, 0, 0, null, typeof(RectTransform));
        foreach (var (label, action) in buttons)
        {
            var button = Make(label, 0, 0, panel.transform, typeof(Button)).GetComponent<Button>();
            button.onClick.AddListener(action);
            Buttons.Add(button);
        }
        panel.SetActive(shown);
        Panels.Add(panel);
        return panel;
    }

    static GameObject Make(string name, float x, float y, Transform parent = null, params Type[] components)
    {
        var go = new GameObject(name, components);
        go.transform.parent = parent;
        go.transform.position = new Vector3(x, y, 0);
        return go;
    }

    // Sets serialized fields by name, as the scene file would.
    static void Set(object target, params object[] namesAndValues)
    {
        for (int i = 0; i < namesAndValues.Length; i += 2)
        {
            FieldInfo field = null;
            for (var t = target.GetType(); field == null; t = t.BaseType)
                field = t.GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            field.SetValue(target, namesAndValues[i + 1]);
        }
    }
}
