/*
 * Drives the game from standard input. Main registers and loads "Main", steps once and prints a
 * status line. Then each non-empty line is split into words, and Run turns it into input changes
 * and Step or Run calls on StandIn. A valid command prints a new status line and an invalid one
 * prints the usage text. The loop ends on "quit", at the end of input, or when
 * StandIn.QuitRequested is set, which is checked before each read.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: plays Unity's part for the game's scene. Builds and loads "Main", then reads one
/// command a line from standard input and runs the player loop between them.
/// </summary>
public static class Program
{
    const string Usage = "usage: press NAME | hold NAME | release NAME | axis NAME VALUE | mouse X Y | wait SECONDS | quit";

    public static void Main()
    {
        MainScene.Register();
        SceneManager.LoadScene("Main");
        StandIn.Step();
        PrintStatus();
        string line;
        while (!StandIn.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Runs of spaces yield no empty words; a line of only spaces has zero words and is
            // skipped without output.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                break;
            }
            if (!Run(words))
            {
                Console.WriteLine(Usage);
                continue;
            }
            PrintStatus();
        }
    }

    static bool Run(string[] words)
    {
        float x, y;
        // The case key joins the word count to the command: "axis Horizontal 0.5" gives "axis3",
        // while "axis Horizontal" gives "axis", which matches no case and returns false. One word
        // or four and more give "", which also fails.
        switch (words.Length == 2 ? words[0] : words.Length == 3 ? words[0] + "3" : "")
        {
            case "press":
                // Down for one step and up for the next, so a press takes two steps.
                Press(words[1], true);
                StandIn.Step();
                Press(words[1], false);
                StandIn.Step();
                return true;
            case "hold":
                Press(words[1], true);
                StandIn.Step();
                return true;
            case "release":
                Press(words[1], false);
                StandIn.Step();
                return true;
            case "axis3":
                if (!Number(words[2], out x))
                {
                    return false;
                }
                Input.SetAxis(words[1], x);
                StandIn.Step();
                return true;
            case "mouse3":
                if (!Number(words[1], out x) || !Number(words[2], out y))
                {
                    return false;
                }
                Input.SetMousePosition(new Vector3(x, y, 0));
                StandIn.Step();
                return true;
            case "wait":
                if (!Number(words[1], out x))
                {
                    return false;
                }
                StandIn.Run(x);
                return true;
        }
        return false;
    }

    static void Press(string name, bool down)
    {
        // Digits go to buttons because Enum.TryParse also accepts numeric text, such as "5", as a
        // KeyCode value. This overload is case-sensitive, so "space" is a button and "Space" a
        // key; name is never empty, since the split dropped empty words.
        if (!char.IsDigit(name[0]) && Enum.TryParse(name, out KeyCode key))
        {
            if (down) Input.PressKey(key); else Input.ReleaseKey(key);
        }
        else
        {
            if (down) Input.PressButton(name); else Input.ReleaseButton(name);
        }
    }

    static bool Number(string text, out float value)
    {
        // The invariant culture always reads "0.5" with a point, whatever the system locale.
        return float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    /// <summary>
    /// Each part falls back to a placeholder when its object is missing. Unity's object truth test
    /// also treats destroyed objects as missing.
    /// </summary>
    static void PrintStatus()
    {
        GameManager gm = GameManager.getInstance();
        FirstPersonCharacter player = gm ? gm.rPlayer : null;
        string state = gm && gm.bPaused ? "paused" : "playing";
        string body = player ? "pos " + player.transform.position + " health " + player.Health : "no player";
        Gun gun = player ? player.GetEquippedObject() as Gun : null;
        string held = gun ? gun.GunName + " " + player.GetMagCount() + "/" + player.GetInventoryAmmo() : "no gun";
        // The info text is shown only while its object is active; otherwise the field stays empty.
        string info = gm && gm.rCanvasManager && gm.rCanvasManager.InfoMessage.gameObject.activeSelf ? gm.rCanvasManager.InfoMessage.text : "";
        Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "[t={0:0.00}] {1} | {2} | {3} | info: {4}", Time.time, state, body, held, info));
    }
}
