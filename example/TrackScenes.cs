// The host's part: the track scenes (environment and race logic) of the build.
namespace GameHost
{
    public static class TrackScenes
    {
        public static void Register()
        {
        }
    }
}
