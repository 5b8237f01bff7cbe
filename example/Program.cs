// Starts the game as Unity would: loads the phone scene, runs the frames, and takes the player's typed clicks.
// Usage: dotnet run --project example [story.ink]   then type a button's name, e.g. "whatsapp" or "answer 2".
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

var scene = new PhoneScene(File.ReadAllText(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "Story.ink")));
RunAndShow();
for (string line; (line = Console.ReadLine()) != null;)
{
    string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
    {
        continue;
    }
    int n = words.Length > 1 && int.TryParse(words[1], out int number) && number > 0 ? number : 1;
    if (!scene.Click(words[0], n))
    {
        Console.WriteLine($"No clickable button '{line.Trim()}' on this screen.");
        continue;
    }
    RunAndShow();
}
PlayerLoop.Quit();

void RunAndShow()
{
    PlayerLoop.RunUntilIdle();
    if (SceneManager.GetActiveScene().buildIndex == 1)
    {
        Console.WriteLine("The story is over: scene 1 loaded.");
        Environment.Exit(0);
    }
    Console.Write(scene.Screen());
}
