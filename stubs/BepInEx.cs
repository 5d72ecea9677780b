// Stand-in for BepInEx, the game's plugin loader, with the UnpatchSelf of its HarmonyX.
using System;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public class BepInPlugin(string guid, string name, string version) : Attribute { public readonly string GUID = guid, Name = name, Version = version; }

    public record PluginInfo(BepInPlugin Metadata);

    public class BaseUnityPlugin : UnityEngine.MonoBehaviour
    {
        public PluginInfo Info => new(GetType().GetCustomAttribute<BepInPlugin>());
        protected ManualLogSource Logger => new(Info.Metadata.Name);
        public ConfigFile Config { get; } = new();
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource(string name) { public void LogInfo(object data) => Console.WriteLine($"[Info   :{name}] {data}"); }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>(T value) { public T Value = value; }
    /// <summary>
    /// This Bind ignores section, key and description and returns the default, while BepInEx reads
    /// saved values from the config file.
    /// </summary>
    public class ConfigFile { public ConfigEntry<T> Bind<T>(string section, string key, T value, string description) => new(value); }
}

namespace HarmonyLib
{
    public static class HarmonyX { public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id); }
}
