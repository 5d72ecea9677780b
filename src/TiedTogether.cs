/*
 * Serves as the BepInEx plugin entry point. It binds every setting into static config fields that
 * other code reads, creates a hidden, scene-persistent GameObject carrying TiedTogetherManager,
 * and applies this assembly's Harmony patches. OnDestroy removes the patches again. The static
 * fields stay null until Awake has run.
 */
using System;
using HarmonyLib;
using BepInEx;
using BepInEx.Logging;
using BepInEx.Configuration;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Alranix.TiedTogether
{
    /// <summary>
    /// BepInEx reads the GUID, name and version from these constants to identify the plugin; the
    /// GUID also becomes the Harmony id.
    /// </summary>
    [BepInPlugin(PluginGuid, PluginName, PluginVersion)]
    public class TiedTogether : BaseUnityPlugin
    {
        public const string PluginGuid = "Belririx.TiedTogether";
        public const string PluginName = "TiedTogether";
        public const string PluginVersion = "1.0.7";

        /// <summary>
        /// Assigned in Awake. The static Logger below dereferences it, so logging before Awake
        /// throws a NullReferenceException.
        /// </summary>
        internal static TiedTogether Instance { get; private set; }
        internal static ManualLogSource Logger => Instance._logger;
        /// <summary>
        /// Exposes the inherited base.Logger so the static Logger, which hides it, can reach the
        /// instance's log source.
        /// </summary>
        private ManualLogSource _logger => base.Logger;

        internal Harmony Harmony { get; set; }

        // Config
        internal static ConfigEntry<bool> C_Enable;
        /// <summary>
        /// These entries are static so patches and the manager can read them without a plugin
        /// reference.
        /// </summary>
        internal static ConfigEntry<float> C_LinkLength;

        internal static ConfigEntry<bool> C_DrawChain;
        internal static ConfigEntry<float> C_LineWidth;
        internal static ConfigEntry<float> C_LineYOffset;

        internal static ConfigEntry<float> C_PullHardness;
        internal static ConfigEntry<bool> C_HardStopCC;

        internal static ConfigEntry<bool> C_UseLateUpdate;
        internal static ConfigEntry<bool> C_UseFixedUpdate;
        internal static ConfigEntry<bool> C_BlockOutward;

        // Master-side chain response tuning
        internal static ConfigEntry<float> C_ReturnSpeed;        // target inward speed when stretched
        internal static ConfigEntry<float> C_ReturnAccel;        // how fast we accelerate to that target
        internal static ConfigEntry<bool> C_SyncLineFromMaster;  // clients draw the same polyline as master
        internal static ConfigEntry<int> C_SamplesPerLink;       // polyline density
        internal static ConfigEntry<float> C_SagAmount;          // rope-like sag when slack
        internal static ConfigEntry<float> C_HardClampMultiplier;// snap threshold if things go badly wrong


        private void Awake()
        {
            Instance = this;

            // Detaching the plugin object and hiding it keeps it out of the scene hierarchy and
            // out of saved scenes.
            transform.parent = null;
            gameObject.hideFlags = HideFlags.HideAndDontSave;

            // Bind returns the value already stored in the config file, or writes the default;
            // renaming a section or key loses the user's saved value.
            C_Enable = Config.Bind("General", "Enable", true, "Master switch for the mod.");
            C_LinkLength = Config.Bind("General", "LinkLength", 4.0f, "Maximum distance between chained neighbors (HOST ONLY).");

            C_DrawChain = Config.Bind("Visual", "DrawChain", true, "Render visible line between players.");
            C_LineWidth = Config.Bind("Visual", "LineWidth", 0.06f, "LineRenderer width.");
            C_LineYOffset = Config.Bind("Visual", "LineYOffset", 0.8f, "Vertical offset for line.");

            C_PullHardness = Config.Bind("Gameplay", "PullHardness", 1.0f, "Used for non-RB fallback corrections (HOST ONLY).");
            C_HardStopCC = Config.Bind("Gameplay", "HardStopCC", true, "Allow CC toggle teleport as last resort.");

            C_UseLateUpdate = Config.Bind("Advanced", "UseLateUpdate", true, "Also enforce in LateUpdate.");
            C_UseFixedUpdate = Config.Bind("Advanced", "UseFixedUpdate", true, "Also enforce in FixedUpdate.");
            C_BlockOutward = Config.Bind("Advanced", "BlockOutward", true, "At max range, remove outward input.");

            C_ReturnSpeed = Config.Bind("Gameplay", "ReturnSpeed", 12.0f, "Target inward speed when outside (HOST ONLY).");
            C_ReturnAccel = Config.Bind("Gameplay", "ReturnAccel", 60.0f, "Accel to reach inward target speed (HOST ONLY).");

            C_SyncLineFromMaster = Config.Bind("Visual", "SyncLineFromMaster", true, "Master publishes polyline; clients render exactly that.");
            C_SamplesPerLink = Config.Bind("Visual", "SamplesPerLink", 6, "Polyline samples per link.");
            C_SagAmount = Config.Bind("Visual", "SagAmount", 0.6f, "Sag when slack.");
            C_HardClampMultiplier = Config.Bind("Advanced", "HardClampMultiplier", 2.5f, "Failsafe snap threshold multiplier (HOST ONLY).");

            // The manager lives on its own object, marked DontDestroyOnLoad, so it survives scene
            // changes.
            var go = new GameObject("__TiedTogether_Manager");
            go.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(go);
            go.AddComponent<TiedTogetherManager>();

            // ??= keeps any existing Harmony instance. PatchAll applies every [HarmonyPatch] class
            // in this assembly under the plugin GUID as id.
            Harmony ??= new Harmony(Info.Metadata.GUID);
            Harmony.PatchAll();

            Logger.LogInfo($"{Info.Metadata.GUID} v{Info.Metadata.Version} loaded.");
        }

        private void OnDestroy()
        {
            // The null check covers a destroy before Awake created Harmony. UnpatchSelf removes
            // only patches registered under this instance's id.
            Harmony?.UnpatchSelf();
        }
    }

}
