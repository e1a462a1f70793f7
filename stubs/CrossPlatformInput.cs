// Stand-in for the Standard Assets' CrossPlatformInput: virtual buttons that the host presses.
using System.Collections.Generic;
using UnityEngine;

namespace UnityStandardAssets.CrossPlatformInput
{
    public static class CrossPlatformInputManager
    {
        static readonly Dictionary<string, int> pressedFrames = new Dictionary<string, int>();

        // The host's call: the button is down in the next frame.
        public static void SetButtonDown(string name) => pressedFrames[name] = Time.frameCount + 1;

        public static bool GetButtonDown(string name) => pressedFrames.TryGetValue(name, out var frame) && frame == Time.frameCount;
    }
}
