// The host's part: a player's hands on the pad for the `drive` command.
using UnityEngine;

namespace GameHost
{
    public static class Driving
    {
        public static void Drive(float seconds, int player)
        {
            Rewired.RewiredHost.SetAxis(player, "Accelerator", 1f);
            Host.Run(seconds);
            Rewired.RewiredHost.SetAxis(player, "Accelerator", 0f);
        }
    }
}
