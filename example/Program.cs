// The host's part, as Unity's player would do it: starts at MainMenu and plays the scenes from
// typed commands, printing one status line after each. See README for the commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Game;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    const float FrameTime = 1 / 60f;
    static bool _quit;

    public static void Main()
    {
        Scenes.Register();
        Application.quitting += () => _quit = true;
        Engine.Load(0);
        Console.WriteLine(Status());
        string line;
        while (!_quit && (line = Console.ReadLine()) != null)
        {
            Command(line);
            Console.WriteLine(Status());
        }
    }

    public static void Command(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        switch (words.FirstOrDefault())
        {
            case "mouse":
                Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
                return;
            case "down":
            case "up":
                Input.SetMouseButton(words[0] == "down");
                break;
            case "key":
                Input.PressKey(Enum.Parse<KeyCode>(words[1]));
                break;
            case "click":
                var button = Scenes.Buttons.FirstOrDefault(b => b.gameObject.name == words[1] && b.gameObject.activeInHierarchy);
                if (button == null)
                {
                    Console.WriteLine($"no button {words[1]} is shown");
                    return;
                }
                button.onClick.Invoke();
                break;
            case "wait":
                frames = Math.Max(1, (int)Math.Round(Number(words[1]) / FrameTime));
                break;
            default:
                Console.WriteLine($"unknown command: {line}");
                return;
        }
        for (int i = 0; i < frames && !_quit; i++)
            Engine.Frame(FrameTime);
    }

    public static string Status()
    {
        var parts = new List<string> { SceneManager.GetActiveScene().name };
        var player = UnityEngine.Object.FindObjectOfType<PlayerController>();
        if (player != null)
        {
            var body = player.GetComponent<Rigidbody2D>();
            parts.Add($"{Scenes.WaveText.text} | timer {Scenes.TimerText.text} | score {UnityEngine.Object.FindObjectOfType<GameManager>().Score}"
                + $" | mood {UnityEngine.Object.FindObjectOfType<FaceController>().Anger:F1} | alive {player.Alive}"
                + $" | ball {(Vector2)player.transform.position} v {body.velocity}"
                + $" | sheep {string.Join(" ", UnityEngine.Object.FindObjectsOfType<Enemy>().Select(e => (Vector2)e.transform.position))}");
        }
        parts.Add($"timeScale {Time.timeScale} | panels: {string.Join(", ", Scenes.Panels.Where(p => p.activeSelf).Select(p => p.name))}");
        return string.Join(" | ", parts);
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
}
