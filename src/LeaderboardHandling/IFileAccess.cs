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

        void WriteBools(Dictionary<string, bool> val);
        void WriteFloats(Dictionary<string, float> val);
        void WriteInts(Dictionary<string, int> val);
        void WriteObjects(Dictionary<string, IBytesSerializable> val);
        void WriteStrings(Dictionary<string, string> val);
    }
}
