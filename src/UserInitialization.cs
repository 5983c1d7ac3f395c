/// <summary>
/// Immutable value holding one flag, IsInitialized, fixed when constructed.
/// </summary>
public readonly struct UserInitialization
{
    public readonly bool IsInitialized;

    public UserInitialization(bool isInitialized)
    {
        IsInitialized = isInitialized;
    }
}
