// The host's part: the main menu scene with what the menu's scripts look up.
namespace GameHost
{
    public static class MainMenuScene
    {
        public static void Build()
        {
        }
    }
}
