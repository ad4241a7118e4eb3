/*
 * Plays the game end to end under xUnit, driving it only through text commands and checking the
 * resulting scene state, shader globals and console output. Every test starts through Load, which
 * resets the random seed, time scale and mouse button before loading a scene by index. Do sends
 * commands to Program.Command and returns what they print, so sound and music checks look for
 * "sound X" or "music X" lines in that output. Console.Out, the active scene and Time.timeScale
 * are process-wide, which is why the assembly attribute below turns off parallel test runs.
 * Private fields are read through reflection with Get.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Game;
using PridaVik.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.U2D;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test loads a scene that example/ builds and plays it through the host's commands.
public class GameTests
{
    /// <summary>
    /// A static constructor runs once before the class is first used, so Scenes.Register always
    /// comes before any Load.
    /// </summary>
    static GameTests() => Scenes.Register();

    /// <summary>
    /// Seed 7 makes random sheep moves and spawn choices repeat between runs. The time scale and
    /// mouse button are reset because earlier tests end paused, in slow time or with the button
    /// held. With seconds left at 0, no wait is sent.
    /// </summary>
    static void Load(int scene, float seconds = 0)
    {
        Random.InitState(7);
        Time.timeScale = 1;
        Input.SetMouseButton(false);
        Engine.Load(scene);
        if (seconds > 0)
            Do($"wait {seconds}");
    }

    /// <summary>
    /// The finally block restores the previous writer even when the action throws, so a failing
    /// assertion cannot leave later tests writing into a dead buffer.
    /// </summary>
    static string Capture(Action action)
    {
        var old = Console.Out;
        var text = new StringWriter();
        Console.SetOut(text);
        try { action(); }
        finally { Console.SetOut(old); }
        return text.ToString();
    }

    /// <summary>
    /// Commands run in order, and the output of all of them is returned as a single string.
    /// </summary>
    static string Do(params string[] commands) => Capture(() => Array.ForEach(commands, Program.Command));
    /// <summary>
    /// Offsets are scaled by 54 pixels around 960,540, so Mouse(0, -6) gives "mouse 960 216" and
    /// Mouse(-2, 0) gives "mouse 852 540". Invariant formatting keeps a decimal point whatever the
    /// culture.
    /// </summary>
    static string Mouse(float x, float y) => FormattableString.Invariant($"mouse {960 + 54 * x} {540 + 54 * y}");
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
    static int Count(string name) => Object.FindObjectsOfType<Transform>().Count(t => t.gameObject.name == name);
    /// <summary>
    /// First throws when nothing has that name. Instantiated copies are matched by their "(Clone)"
    /// names.
    /// </summary>
    static Transform Named(string name) => Object.FindObjectsOfType<Transform>().First(t => t.gameObject.name == name);
    /// <summary>
    /// The ball is looked up again on every access, so it follows scene reloads.
    /// </summary>
    static Rigidbody2D Ball => Find<PlayerController>().GetComponent<Rigidbody2D>();
    /// <summary>
    /// Single throws when zero panels or more than one panel have the name.
    /// </summary>
    static GameObject Panel(string name) => Scenes.Panels.Single(p => p.name == name);

    /// <summary>
    /// The loop walks up the base types because GetField with these flags does not return private
    /// fields declared on a base class. If no type has the name, t becomes null after object and
    /// the next GetField call throws.
    /// </summary>
    static T Get<T>(object target, string field)
    {
        for (var t = target.GetType(); ; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) is FieldInfo f)
                return (T)f.GetValue(target);
    }

    /// <summary>
    /// Every sheep is moved to (0, 2), where the mouth test shows eating happens. One short wait
    /// then lets the mouth take them all, and the captured output is returned.
    /// </summary>
    static string Feed()
    {
        foreach (var sheep in Object.FindObjectsOfType<Enemy>())
            sheep.transform.position = new Vector3(0, 2, 0);
        return Do("wait 0.02");
    }

    [Fact]
    public void Slingshot_flings_opposite_the_drag_in_slow_time_then_cools_down()
    {
        Load(1, 0.1f);
        var pc = Find<PlayerController>();
        // The press is at (0, -6) and the drag goes 2 units further down. The fling should
        // therefore point straight up.
        Do(Mouse(0, -6), "down", Mouse(0, -8), "wait 0.05");
        Assert.Equal(0.1f, Time.timeScale);
        Assert.True(Get<Transform>(pc, "_startedAimingFrom").gameObject.activeSelf);
        var arrow = Get<Transform>(pc, "_toMouseCursor");
        Assert.True(arrow.gameObject.activeSelf);
        Assert.Equal(2.06f, arrow.localScale.x, 2);
        Assert.Equal(270, arrow.eulerAngles.z, 2);
        // Releasing restores normal time and launches the ball at 15 units, opposite the drag. The
        // _CD global then marks the cooldown.
        Do("up");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, Ball.velocity.x, 3);
        Assert.Equal(15, Ball.velocity.y, 2);
        Assert.Equal(1, Shader.GetGlobalInt("_CD"));
        // A press during the cooldown does not enter slow time. After 0.2 s more the cooldown has
        // ended.
        Do("down", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        Do("up", "wait 0.2");
        Assert.Equal(0, Shader.GetGlobalInt("_CD"));
        // While paused, a press leaves the time scale at 0.
        Do("key Escape", "down");
        Assert.Equal(0f, Time.timeScale);
        // After unpausing, a drag to the left flings the ball to the right at the same speed of
        // 15.
        Do("up", "key Escape", Mouse(0, 0), "down", Mouse(-2, 0), "up");
        Assert.Equal(15, Ball.velocity.x, 2);
        Assert.Equal(0, Ball.velocity.y, 2);
    }

    [Fact]
    public void Aim_preview_passes_through_triggers_bounces_off_walls_and_clears_on_release()
    {
        Load(1, 0.1f);
        var pc = Find<PlayerController>();
        LineRenderer line = Get<LineRenderer>(pc, "_previewLine"), line2 = Get<LineRenderer>(pc, "_previewLine2");
        Do(Mouse(0, -6), "down", Mouse(0, -8), "wait 0.05");
        Assert.Equal(2, line.positionCount);
        // With the drag pointing down, the preview has two points and its end lies 1.5 above.
        Assert.Equal(1.5f, line.GetPosition(1).y, 2);
        // Dragging above the start aims the ball downward. Both lines then run from -6 down to the
        // wall at -9 and bounce back up to -4.5.
        Do(Mouse(0, -4), "wait 0.05");
        Assert.All(new[] { line, line2 }, l => Assert.Equal(new[] { -6f, -9f, -4.5f },
            Enumerable.Range(0, l.positionCount).Select(i => (float)Math.Round(l.GetPosition(i).y, 2))));
        Do("up");
        Assert.Equal(0, line.positionCount + line2.positionCount);
    }

    [Fact]
    public void Ball_hitting_a_sheep_or_a_wall_sounds_shakes_and_leaves_a_particle()
    {
        // The 1.7 s wait leaves time for sheep to spawn. One is placed 3 units to the right of the
        // ball, which is sent toward it at 20.
        Load(1, 1.7f);
        var sheep = Find<Enemy>();
        sheep.transform.position = new Vector3(3, -6, 0);
        Ball.velocity = new Vector2(20, 0);
        Assert.Contains("sound SheepHit", Do("wait 0.1"));
        // While the camera shakes it is off its rest position of (0, 0, -10). It is back there 0.2
        // s later.
        Assert.NotEqual(new Vector3(0, 0, -10), Camera.main.transform.position);
        Assert.Equal(2, Named("HitParticle(Clone)").position.x, 1);
        Do("wait 0.2");
        Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
        // A downward throw reaches the wall and leaves exactly one wall particle.
        Ball.velocity = new Vector2(0, -20);
        Assert.Contains("sound WallHit", Do("wait 0.3"));
        Assert.Equal(1, Count("WallParticle(Clone)"));
    }

    [Fact]
    public void Rolling_visuals_turn_to_the_travel_direction_trail_from_speed_5_and_rest_when_slow()
    {
        Load(1, 1.7f);
        var visual = Find<PlayerRollingVisual>();
        Transform roll = Get<Transform>(visual, "_rollingTrans"), trail = Get<Transform>(visual, "_rollingFX");
        Ball.velocity = new Vector2(0, 12);
        // Index 1 needs at least two sheep to exist by this point.
        var sheep = Object.FindObjectsOfType<Enemy>()[1];
        sheep.GetComponent<Rigidbody2D>().velocity = new Vector2(0, -6);
        Do("wait 0.02");
        Assert.Equal(90, visual.transform.eulerAngles.z, 2);
        // The trail length is 2 × speed / 15. The test reads the ball's current speed because drag
        // has already slowed it.
        Assert.Equal(2 * Ball.velocity.magnitude / 15, trail.localScale.x, 3);
        Assert.Equal(270, sheep.transform.eulerAngles.z, 2);
        Assert.True(Get<Transform>(sheep, "_rollingFX").localScale.x > 0);
        // At a speed of 3, below the 5 that starts the trail, the trail length is exactly 0 while
        // the roll still turns.
        Ball.velocity = new Vector2(-3, 0);
        Do("wait 0.02");
        Assert.Equal(180, visual.transform.eulerAngles.z, 2);
        Assert.Equal(0, trail.localScale.x);
        Assert.NotEqual(0, roll.localRotation.eulerAngles.y);
        // After 0.8 s at rest, the roll angle of both the ball and the sheep has eased back to
        // within 10 degrees of 0.
        Ball.velocity = sheep.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
        Do("wait 0.8");
        Assert.InRange(roll.localRotation.eulerAngles.y, 0, 10);
        Assert.InRange(Get<Transform>(sheep, "_rollingTrans").localRotation.eulerAngles.y, 0, 10);
    }

    [Fact]
    public void Sheep_set_off_from_rest_never_toward_the_mouth_and_leave_a_death_effect()
    {
        Load(1, 1.1f);
        var sheep = Find<Enemy>();
        var body = sheep.GetComponent<Rigidbody2D>();
        // Within 3 s, a sheep has started moving on its own.
        Do("wait 3");
        Assert.True(body.velocity.magnitude > 0);
        sheep.transform.position = new Vector3(6, -4, 0);
        // The mouth at (0, 2) is (-6, 6) away from the sheep at (6, -4), and its collider is
        // enlarged to 4. Fifty MoveRandom calls from rest must each give a speed of 3, aimed more
        // than about 28 degrees (cosine 0.882) away from the mouth.
        Find<MouthGoal>().GetComponent<CircleCollider2D>().radius = 4;
        var moveRandom = typeof(Enemy).GetMethod("MoveRandom", BindingFlags.Instance | BindingFlags.NonPublic);
        for (int i = 0; i < 50; i++)
        {
            body.velocity = Vector2.zero;
            moveRandom.Invoke(sheep, null);
            Assert.Equal(3, body.velocity.magnitude, 3);
            Assert.True(Vector2.Dot(body.velocity.normalized, new Vector2(-6, 6).normalized) < 0.882f);
        }
        // The sheep is stopped before it is destroyed, so the death effect spawns at its last
        // position, with z set to -3.
        body.velocity = Vector2.zero;
        Object.Destroy(sheep.gameObject);
        Do("wait 0.02");
        Assert.Equal(new Vector3(6, -4, -3), Named("DeathEffect(Clone)").position);
    }

    [Fact]
    public void Drag_slows_each_frame_and_stops_without_reversing()
    {
        Load(1, 0.1f);
        // The ball starts with speed 5 in direction (0.6, 0.8). After 0.02 s its speed is 4.7 and
        // its direction is unchanged.
        Ball.velocity = new Vector2(3, 4);
        Do("wait 0.02");
        Assert.Equal(4.7f, Ball.velocity.magnitude, 3);
        Assert.Equal(0.6f, Ball.velocity.normalized.x, 3);
        // A single 1/30 s frame lowers the speed from 4.7 to 4.1.
        Engine.Frame(1 / 30f);
        Assert.Equal(4.1f, Ball.velocity.magnitude, 3);
        // Drag at low speed stops the ball at exactly zero and never flips its direction.
        Ball.velocity = new Vector2(0.2f, 0);
        Do("wait 0.02");
        Assert.Equal(0, Ball.velocity.x);
    }

    [Fact]
    public void Mouth_eats_sheep_and_ignores_other_layers()
    {
        Load(1, 1.7f);
        var face = Find<FaceController>();
        face.Anger = 50;
        // The ball sitting in the mouth gives no score. Only a sheep counts.
        Ball.transform.position = new Vector3(0, 2, 0);
        Do("wait 0.02");
        Assert.Equal(0, Find<GameManager>().Score);
        var sheep = Find<Enemy>();
        Ball.transform.position = new Vector3(0, -6, 0);
        sheep.transform.position = new Vector3(0, 2, 0);
        Do("wait 0.02");
        // Eating raises the anger from 50 to 75. The sheep is destroyed, so Unity's overloaded ==
        // reports it as null.
        Assert.Equal(75, face.Anger, 0);
        Assert.Equal(1, Find<GameManager>().Score);
        Assert.True(sheep == null);
    }

    [Fact]
    public void Face_mood_drains_and_eating_clamps_laughs_and_chews_for_a_second()
    {
        Load(1, 1);
        var face = Find<FaceController>();
        Assert.Equal(98.5f, face.Anger, 1);
        // Both the _Anger shader global and the laugh morph amount follow Anger / 100.
        Assert.Equal(face.Anger / 100, Shader.GetGlobalFloat("_Anger"), 3);
        var laugh = Get<SpriteShapeMovement>(face, "_MouthLaughShapeMorph");
        var close = Get<SpriteShapeMovement>(face, "_MouthCloseShapeMorph");
        Assert.Equal(face.Anger / 100, laugh.Amount, 3);
        // Eat(25) at 98.5 stops at 100 rather than 123.5, and it prints a laugh sound.
        Assert.Contains("sound Laugh", Capture(() => face.Eat(25)));
        Assert.Equal(100, face.Anger);
        Do("wait 0.5");
        // Halfway through the chew, only the close morph is on, at full amount. By 1.1 s the laugh
        // morph is back, and two chomps have been spawned.
        Assert.True(close.enabled && !laugh.enabled);
        Assert.Equal(1, close.Amount, 1);
        Do("wait 0.6");
        Assert.True(laugh.enabled && !close.enabled);
        Assert.Equal(2, Count("Chomp(Clone)"));
    }

    /// <summary>
    /// Counts OnEnter calls so that the idle test can see exactly when a transition into it
    /// happened.
    /// </summary>
    class ProbeState : StateMonoBehaviour<FaceController>
    {
        public int Entered;
        public override void OnEnter() => Entered++;
    }

    [Fact]
    public void Idle_face_switches_to_a_state_of_its_list_after_its_idle_time()
    {
        Load(1);
        var face = Find<FaceController>();
        var probe = face.gameObject.AddComponent<ProbeState>();
        // Slot 0 of the idle state's candidate list is replaced with the probe, so entering it
        // shows that a transition took place.
        Get<List<StateMonoBehaviour<FaceController>>>(Find<FaceStateIdle>(), "_possibleNextStates")[0] = probe;
        Do("wait 2.9");
        Assert.Equal(0, probe.Entered);
        Do("wait 0.2");
        Assert.Equal(1, probe.Entered);
        // The owner of the entered state is the face itself.
        Assert.Same(face, probe.Owner);
    }

    [Fact]
    public void Eyes_lean_toward_the_ball_and_a_hit_punches_blinks_and_hides_the_eye_for_a_while()
    {
        Load(1, 0.1f);
        var eye = Find<FaceEyes_Lookat>();
        var iris = Get<Transform>(eye, "_irisTrans");
        // The iris moves 0.4 units along the direction to the ball, which is (5, -11.5) with
        // length 12.54. That gives x = 0.4 × 5 / 12.54 and y = -0.4 × 11.5 / 12.54.
        Assert.Equal(0.4f * 5 / 12.54f, iris.localPosition.x, 3);
        Assert.Equal(-0.4f * 11.5f / 12.54f, iris.localPosition.y, 3);
        var ballCollider = Ball.GetComponent<CircleCollider2D>();
        // With the collider off, the ball can sit exactly on the eye without hitting it. The iris
        // offset then drops to zero, keeping only z at -0.03.
        ballCollider.enabled = false;
        Ball.transform.position = eye.transform.position;
        Do("wait 0.02");
        Assert.Equal(new Vector3(0, 0, -0.03f), iris.localPosition);
        ballCollider.enabled = true;
        // Thrown up at 10 from 3.5 below, the ball hits the eye. This fires the EyeLid trigger and
        // punches the eye's scale.
        Ball.transform.position = eye.transform.position - new Vector3(0, 3.5f, 0);
        Ball.velocity = new Vector2(0, 10);
        Do("wait 0.1");
        Assert.Contains("EyeLid", eye.GetComponent<Animator>().triggers);
        Assert.NotEqual(1, eye.transform.localScale.x);
        // The eye then shrinks to 0 with its collider off. About 2.2 s later it returns to full
        // scale with the collider on.
        Do("wait 0.3");
        Assert.Equal(0, eye.transform.localScale.x);
        Assert.False(eye.GetComponent<Collider2D>().enabled);
        Do("wait 2.2");
        Assert.Equal(1, eye.transform.localScale.x);
        Assert.True(eye.GetComponent<Collider2D>().enabled);
    }

    [Fact]
    public void Mouth_morph_sets_the_base_spline_between_its_start_and_target_by_amount()
    {
        Load(1, 0.1f);
        var face = Find<FaceController>();
        var spline = Get<SpriteShapeController>(Get<SpriteShapeMovement>(face, "_MouthLaughShapeMorph"), "_spriteShapeBase").spline;
        // An anger of 50 gives a morph amount of 0.5. Point 1 of the base spline then sits at y
        // 1.5, with tangents of ±0.75.
        face.Anger = 50;
        Do("wait 0.02");
        Assert.Equal(1.5f, spline.GetPosition(1).y, 2);
        Assert.Equal(-0.75f, spline.GetLeftTangent(1).x, 2);
        Assert.Equal(0.75f, spline.GetRightTangent(1).x, 2);
    }

    [Fact]
    public void Wave_opens_the_level_scales_in_and_spawns_its_sheep_one_by_one_at_unused_points()
    {
        Load(1);
        var gm = Find<GameManager>();
        var level = Get<SpriteRenderer>(gm, "_levelRenderer");
        // The first frame opens the level, plays the open sound and starts scaling in the wave
        // text.
        Assert.Contains("sound Open", Do("wait 0.02"));
        Assert.Equal("LevelOpen", level.sprite.name);
        Assert.Equal("Wave 1", Scenes.WaveText.text);
        Assert.NotEqual(1, Scenes.WaveText.transform.localScale.x);
        Do("wait 0.5");
        var wave = GameObject.FindGameObjectWithTag("Wave").transform;
        // Halfway through, the wave object is partly scaled. By 1.1 s exactly one sheep exists.
        Assert.InRange(wave.localScale.x, 0.1f, 0.9f);
        Do("wait 0.6");
        Assert.Single(Object.FindObjectsOfType<Enemy>());
        Assert.Contains("sound Close", Do("wait 0.6"));
        // After the close sound, every sheep sits on a spawn point, no two share one, and both
        // scales have reached 1.
        Assert.Equal("LevelClosed", level.sprite.name);
        var sheep = Object.FindObjectsOfType<Enemy>();
        var points = Get<List<Transform>>(gm, "_spawnPoints").Select(p => p.position).ToList();
        Assert.All(sheep, s => Assert.Contains(s.transform.position, points));
        Assert.NotEqual(sheep[0].transform.position, sheep[1].transform.position);
        Assert.Equal(1, wave.localScale.x);
        Assert.Equal(1, Scenes.WaveText.transform.localScale.x);
    }

    [Fact]
    public void Eating_every_sheep_runs_the_next_wave_and_the_last_wave_wins_the_game()
    {
        Load(1, 1.1f);
        var gm = Find<GameManager>();
        var crowd = Get<Transform[]>(gm, "_groupsToMoveWhenGoal")[0];
        var start = crowd.position;
        // _Transition is set to 0 first, so that the rise checked below comes from the wave
        // change.
        Shader.SetGlobalFloat("_Transition", 0);
        Feed();
        Assert.Equal("Wave 1", Scenes.WaveText.text);
        Do("wait 0.6");
        // The second Feed eats the sheep spawned after the first, bringing the score to 2 and
        // ending wave 1.
        Assert.Contains("sound Baa", Feed());
        Assert.Equal(2, gm.Score);
        Do("wait 0.5");
        Assert.True(Shader.GetGlobalFloat("_Transition") > 0.9f);
        Assert.Equal("Wave 2", Scenes.WaveText.text);
        Do("wait 2");
        // The crowd group has moved up by 1, the Wave2 prefab is active and three sheep are
        // present.
        Assert.Equal(start.y + 1, crowd.position.y, 3);
        Assert.Equal("Wave2(Clone)", GameObject.FindGameObjectWithTag("Wave").name);
        Assert.Equal(3, Object.FindObjectsOfType<Enemy>().Length);
        // Eating the last wave wins the game: the won music plays, the won object shows and the
        // ball is no longer alive.
        Assert.Contains("music WonMusic", Feed());
        Assert.True(Get<GameObject>(gm, "_wonGameObject").activeSelf);
        Assert.False(Find<PlayerController>().Alive);
        var story = Get<RectTransform>(gm, "_story");
        float y = story.position.y;
        Do("wait 1");
        // The story text scrolls upward afterward.
        Assert.True(story.position.y > y);
    }

    [Fact]
    public void Starving_the_face_ends_the_game_once_and_the_ball_stops_responding()
    {
        Load(1, 0.1f);
        Find<FaceController>().Anger = 0.01f;
        // Starving the face plays the Boo music exactly once, even though the end check may run
        // over many frames.
        Assert.Single(Do("wait 0.5").Split('\n'), l => l.Contains("music Boo"));
        Assert.True(Panel("EndScreen").activeSelf);
        // After the end, a full drag neither slows time nor moves the ball.
        Do(Mouse(0, -6), "down", Mouse(0, -8), "wait 0.05", "up");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(0, Ball.velocity.magnitude);
    }

    [Fact]
    public void Timer_shows_the_time_since_load_while_the_ball_lives_then_freezes()
    {
        Load(1, 1.5f);
        // After 1.5 s, the timer reads one second.
        Assert.StartsWith("00:01:", Scenes.TimerText.text);
        // Once the game has ended, the timer text stays the same.
        Find<GameManager>().EndGame();
        var shown = Scenes.TimerText.text;
        Do("wait 1");
        Assert.Equal(shown, Scenes.TimerText.text);
    }

    [Fact]
    public void Escape_pauses_only_in_gameplay_and_the_buttons_resume_load_and_quit()
    {
        Load(0);
        // Escape in the main menu leaves the time scale at 1.
        Do("key Escape");
        Assert.Equal(1f, Time.timeScale);
        Do("click Start");
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
        Do("key Escape");
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Panel("PausePanel").activeSelf);
        // Pressing Escape a second time unpauses, just as Resume does.
        Do("key Escape");
        Assert.Equal(1f, Time.timeScale);
        Do("key Escape", "click Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Panel("PausePanel").activeSelf);
        // Going back to the main menu restores normal time. A new Start then runs wave 1 and
        // restarts the timer from zero.
        Do("key Escape", "click MainMenu");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Time.timeScale);
        Do("click Start", "wait 1.2");
        Assert.Equal("Wave 1", Scenes.WaveText.text);
        Assert.StartsWith("00:01:", Scenes.TimerText.text);
        bool quit = false;
        Action onQuit = () => quit = true;
        // The handler is removed again, so it does not stay attached for later tests.
        Application.quitting += onQuit;
        Do("key Escape", "click Quit");
        Application.quitting -= onQuit;
        Assert.True(quit);
    }

    [Fact]
    public void Retry_reloads_a_fresh_gameplay_at_wave_1()
    {
        Load(1, 1.7f);
        Feed();
        Find<GameManager>().EndGame();
        // Retry after the end reloads gameplay with a live ball, a score of 0, no end screen and
        // wave 1.
        Do("key Escape", "click Retry", "wait 0.1");
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Panel("EndScreen").activeSelf);
        Assert.True(Find<PlayerController>().Alive);
        Assert.Equal(0, Find<GameManager>().Score);
        Assert.Equal("Wave 1", Scenes.WaveText.text);
    }

    [Fact]
    public void Light_eases_after_its_target_and_the_spinner_turns()
    {
        Load(1, 0.1f);
        var light = Find<LightFollow>().transform;
        var spin = Find<RotateObject>().transform;
        float z = spin.eulerAngles.z;
        Ball.transform.position = new Vector3(4, -6, 0);
        Do("wait 0.1");
        // After 0.1 s, the light is still between its start and the ball at x 4, and the spinner
        // has turned by 10 to 12.5 degrees.
        Assert.InRange(light.position.x, 0.1f, 3.9f);
        Assert.InRange(spin.eulerAngles.z - z, 10, 12.5f);
        Do("wait 2");
        Assert.Equal(4, light.position.x, 2);
    }

    [Fact]
    public void Sounds_play_over_the_music_and_new_music_replaces_the_old_and_loops()
    {
        // Loading gameplay starts the music on the AudioSource that loops.
        Assert.Contains("music Music", Capture(() => Load(1)));
        var music = Find<SoundManager>().GetComponents<AudioSource>().Single(s => s.loop);
        // A one-shot sound leaves the music clip playing. EndGame replaces the music clip with
        // Boo.
        Assert.Contains("sound Ping", Capture(() => SoundManager.PlaySound(new AudioClip { name = "Ping" })));
        Assert.Equal("Music", music.clip.name);
        Find<GameManager>().EndGame();
        Assert.Equal("Boo", music.clip.name);
    }
}
