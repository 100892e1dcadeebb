using FishTracker;
using UnityEngine;

namespace Example;

// The host's part: what the mod loader and the game do around the plugin.
public static class Host
{
    // As the loader does: a GameObject with the plugin added, whose Awake then runs.
    public static GameObject LoadPlugin()
    {
        GameObject loader = new GameObject("BepInEx_Manager");
        loader.AddComponent<FishTrackerPlugin>();
        return loader;
    }
}
