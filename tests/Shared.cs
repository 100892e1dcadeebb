using System;
using System.IO;
using Example;
using UnityEngine;
using Xunit;

// Harmony's patches and the plugin's caches are per process: the tests share one loaded plugin
// and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests;

internal static class Shared
{
    internal const string ConfigPath = "BepInEx/config/com.prirotra.fishtracker.cfg";

    internal static GameObject Loader;

    static Shared()
    {
        // Each run starts from the defaults.
        if (File.Exists(ConfigPath))
        {
            File.Delete(ConfigPath);
        }

        Loader = Host.LoadPlugin();
        Host.BuildWorld();
    }

    // The first call loads the plugin and builds the world, through the static constructor.
    internal static void Load()
    {
    }

    // What the action printed, messages to the player among it.
    internal static string Said(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter said = new StringWriter();
        Console.SetOut(said);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }

        return said.ToString();
    }
}
