// Stand-in for the Rewired input plug-in, written for this project from the calls the game makes. It is
// not Rewired itself: no device is read; the host sets axis values and button presses through stand-in
// setters on Player.
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class ReInput
    {
        public static PlayerHelper players { get; } = new PlayerHelper();

        /// <summary>The players by id, made on first request.</summary>
        public sealed class PlayerHelper
        {
            internal readonly Dictionary<int, Player> mPlayers = new Dictionary<int, Player>();

            internal PlayerHelper()
            {
                // Presses end with the frame after they were made; EngineLoop.Reset clears all input.
                EngineLoop.TweenStep += dt => { foreach (Player p in mPlayers.Values) p.EndFrame(); };
                EngineLoop.TweenReset += () => { foreach (Player p in mPlayers.Values) p.Clear(); };
            }

            public Player GetPlayer(int playerId)
            {
                if (!mPlayers.TryGetValue(playerId, out Player p)) mPlayers[playerId] = p = new Player(playerId);
                return p;
            }
        }
    }

    /// <summary>One player's actions: axes by name and buttons pressed this frame.</summary>
    public class Player
    {
        readonly Dictionary<string, float> mAxes = new Dictionary<string, float>();
        readonly Dictionary<string, int> mPressedUntil = new Dictionary<string, int>();

        public int id { get; }

        internal Player(int id) { this.id = id; }

        public float GetAxisRaw(string actionName) => mAxes.TryGetValue(actionName, out float v) ? v : 0f;

        public bool GetButtonDown(string actionName) => mPressedUntil.ContainsKey(actionName);

        public bool GetAnyButton() => mPressedUntil.Count > 0;

        /// <summary>Stand-in only: the axis holds this value until set again.</summary>
        public void SetAxisRaw(string actionName, float value) { mAxes[actionName] = value; }

        /// <summary>Stand-in only: GetButtonDown(action) and GetAnyButton() are true until the end of the next frame.</summary>
        public void PressButton(string actionName) { mPressedUntil[actionName] = Time.frameCount + 1; }

        internal void Clear() { mAxes.Clear(); mPressedUntil.Clear(); }

        internal void EndFrame()
        {
            foreach (string a in new List<string>(mPressedUntil.Keys))
                if (mPressedUntil[a] <= Time.frameCount) mPressedUntil.Remove(a);
        }
    }
}
