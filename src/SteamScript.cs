using UnityEngine;

// steamworks
using Steamworks;

public class SteamScript : MonoBehaviour
{

    public static SteamScript instance;


    void Awake()
    {
        instance = this;
    }

    public static void UnlockAchievement(string id)
    {
        // When Steam is not initialized this does nothing and nothing is retried.
        if (SteamManager.Initialized)
        {
            bool achieved;

            // check the achievement state first to avoid unnecessary API calls
            var result = SteamUserStats.GetAchievement(id, out achieved);

            // The out flag is the achieved state, so set and store run only while it is false.
            if (!achieved)
            {
                SteamUserStats.SetAchievement(id);

                // store the achievement state
                SteamUserStats.StoreStats();
            }

        }
    }



}
