// Stand-in for the TextFx text-animation plug-in, written for this project from the calls the game makes.
// It is not TextFx itself: animations are not played, each PlayAnimation call is recorded.
using UnityEngine.UI;

namespace TextFx
{
    /// <summary>A UI text whose letters the plug-in animates.</summary>
    public class TextFxUGUI : Text
    {
        public TextFxAnimationManager AnimationManager { get; } = new TextFxAnimationManager();
    }

    public class TextFxAnimationManager
    {
        /// <summary>Stand-in only: how many times PlayAnimation was called.</summary>
        public int playCount;

        public void PlayAnimation(float delayOffset = 0f, int animationIndex = 0) { playCount++; }
    }
}
