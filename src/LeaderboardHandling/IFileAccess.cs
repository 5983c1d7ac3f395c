using System.Collections.Generic;

namespace LeaderboardHandling
{
    /// <summary>
    /// Reads or writes the five counted sections of a save file. Callers must read and write the
    /// sections in the same order.
    /// </summary>
    public interface IFileAccess
    {
        Dictionary<string, bool> ReadBools();
        Dictionary<string, float> ReadFloats();
        Dictionary<string, int> ReadInts();
        Dictionary<string, IBytesSerializable> ReadObjects();
        Dictionary<string, string> ReadStrings();

        void WriteBools(Dictionary<string, bool> values);
        void WriteFloats(Dictionary<string, float> values);
        void WriteInts(Dictionary<string, int> values);
        void WriteObjects(Dictionary<string, IBytesSerializable> values);
        void WriteStrings(Dictionary<string, string> values);
    }
}
