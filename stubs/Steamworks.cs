// Stand-in for Steamworks.NET (namespace Steamworks, plus its SteamManager helper script), written for
// this project from the calls the game makes. It is not Steamworks.NET, and no Steam client is behind
// it: achievements live in memory, and every call fails until the host sets SteamManager.Initialized.
using System.Collections.Generic;
using UnityEngine;

namespace Steamworks
{
    /// <summary>The user's achievements, kept in memory for the run.</summary>
    public static class SteamUserStats
    {
        static readonly HashSet<string> sAchieved = new HashSet<string>();

        /// <summary>achieved tells whether the achievement is unlocked; false is returned when Steam is not running.</summary>
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = SteamManager.Initialized && sAchieved.Contains(pchName);
            return SteamManager.Initialized;
        }

        public static bool SetAchievement(string pchName)
        {
            if (!SteamManager.Initialized) return false;
            sAchieved.Add(pchName);
            return true;
        }

        /// <summary>Commits the stats; the in-memory store already holds them, so this only reports success.</summary>
        public static bool StoreStats() => SteamManager.Initialized;

        /// <summary>Stand-in only: clears every achievement.</summary>
        public static void ResetAll() => sAchieved.Clear();
    }
}

/// <summary>The Steamworks.NET helper script. Initialized is false unless the host says Steam is up.</summary>
public class SteamManager : MonoBehaviour
{
    public static bool Initialized { get; set; }
}
