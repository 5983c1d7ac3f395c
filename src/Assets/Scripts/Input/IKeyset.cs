namespace Assets.Scripts.Input
{
    /// <summary>
    /// The input binding names of one device and player (see Keys).
    /// </summary>
    public interface IKeyset
    {
        string Accelerator { get; }
        string Brake { get; }
        string Horizontal { get; }
        string Return { get; }
        string Handbrake { get; }
        string CameraHorizontal { get; }
        string CameraVertical { get; }
        string CameraSwitch { get; }
        string CameraBack { get; }
    }
}
