// The host's part: the prefabs (assets) that the game's code instantiates; no art, blank placeholders.
using UnityEngine;

namespace GameHost
{
    public static class Prefabs
    {
        public static GameObject[] PlayerCars = new GameObject[0];
        public static GameObject[] BotCars = new GameObject[0];
        public static GameObject[] GhostCars = new GameObject[0];

        // Made before the first scene loads; Host.MakePrefab keeps them out of every scene.
        public static void Build()
        {
        }
    }
}
