using System;
using UnityEngine;

// dotnet run --project example: one command a line on standard input (ui, map, click, tile, key, wait, quit, ...).
public static class Program
{
    public static void Main()
    {
        var host = new Host();
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string answer = host.Run(line);
            if (answer != "") Console.WriteLine(answer);
        }
        if (!Engine.QuitRequested) Application.Quit(); // the window closes
    }
}
