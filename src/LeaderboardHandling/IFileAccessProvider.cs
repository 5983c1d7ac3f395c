namespace LeaderboardHandling
{
    /// <summary>
    /// Hands out the reading and the writing side of an opened save file.
    /// </summary>
    public interface IFileAccessProvider
    {
        IFileAccess GetReader();
        IFileAccess GetWriter();
    }
}
