using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process: tests take turns in it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>What a player does, and what the game logs while it happens.</summary>
public static class Play
{
    public static void Hold(KeyCode key, int frames)
    {
        Input.keysDown.Add(key);
        Host.Frames(frames);
        Input.keysDown.Remove(key);
    }

    public static string Output(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }
}
