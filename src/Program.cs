using System;
using UnityEngine;

/// <summary>
/// The start: builds what the Unity scene would hold, and runs the engine stand-in's player.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Player.Run(Console.In, Console.Out);
    }
}
