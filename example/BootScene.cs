// The host's part: the boot scene (build index 0) with the managers the game's scripts expect.
namespace GameHost
{
    public static class BootScene
    {
        public static void Build()
        {
        }
    }
}
