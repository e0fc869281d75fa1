/*
 * Builds the game named by the first argument, then turns each console line into a Host or Engine
 * call and steps the engine after every command, until the game reports itself dead or input ends.
 * Exit code 1 means no known game name was given.
 */
using System;
using System.Globalization;
using UnityEngine;

if (args.Length == 0 || !Scenes.Games.ContainsKey(args[0]))
{
    Console.WriteLine("Start a game by its name: " + string.Join(", ", Scenes.Games.Keys));
    return 1;
}
MonoBehaviour game = Scenes.Build(args[0]);
Engine.Step(3);
string line;
while (!Host.IsDead(game) && (line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    string command = words.Length > 0 ? words[0] : "";
    float number = 0;
    // A line has a number only when it has exactly two words and the second parses with invariant
    // culture; "click 2.9" picks object 2, since the cast to int truncates.
    bool hasNumber = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
    GameObject target = hasNumber ? Host.Numbered((int)number) : null;
    if (command == "show")
    {
        Host.Show();
    }
    else if (command == "wait" && hasNumber)
    {
        Engine.Step(number);
    }
    else if (command == "hover" && target != null)
    {
        Host.Hover(target);
    }
    else if (command == "click" && target != null)
    {
        Host.Click(target);
    }
    else
    {
        Console.WriteLine("Commands: show | hover N | click N | wait S   (N as numbered by show)");
    }
    Engine.Step(3);
}
return 0;
