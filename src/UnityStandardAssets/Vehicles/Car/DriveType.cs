namespace UnityStandardAssets.Vehicles.Car
{
    /// <summary>
    /// Which wheels the engine drives: all four, the rear pair or the front pair.
    /// </summary>
    public enum DriveType
    {
        AWD,
        RWD,
        FWD
    }
}
