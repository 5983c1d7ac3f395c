using System.Collections.Generic;
using System.IO;
using LeaderboardHandling;
using UnityEngine;

/// <summary>
/// Keeps the values in memory. They are read from the file in Application.persistentDataPath when
/// the layer is built (a missing file reads as empty) and written back only on Save. Sections are
/// read and written in the order bools, floats, ints, objects, strings.
/// </summary>
public class ManualSavePersistanceLayer : IPersistanceLayer
{
    private readonly string _path;

    private Dictionary<string, bool> _bools = new Dictionary<string, bool>();
    private Dictionary<string, float> _floats = new Dictionary<string, float>();
    private Dictionary<string, int> _ints = new Dictionary<string, int>();
    private Dictionary<string, IBytesSerializable> _objects = new Dictionary<string, IBytesSerializable>();
    private Dictionary<string, string> _strings = new Dictionary<string, string>();

    public ManualSavePersistanceLayer(string fileName)
    {
        _path = Path.Combine(Application.persistentDataPath, fileName);
        if (!File.Exists(_path))
        {
            return;
        }

        using (DefaultFileAccessor accessor = new DefaultFileAccessor(_path, FileAccess.Read))
        {
            IFileAccess reader = accessor.GetReader();
            _bools = reader.ReadBools();
            _floats = reader.ReadFloats();
            _ints = reader.ReadInts();
            _objects = reader.ReadObjects();
            _strings = reader.ReadStrings();
        }
    }

    public bool HasKey(string key)
    {
        return _ints.ContainsKey(key) || _bools.ContainsKey(key) || _floats.ContainsKey(key) || _strings.ContainsKey(key) || _objects.ContainsKey(key);
    }

    public bool HasInt(string key) { return _ints.ContainsKey(key); }
    public int GetInt(string key) { return _ints.TryGetValue(key, out int value) ? value : 0; }
    public void SetInt(string key, int value) { _ints[key] = value; }

    public bool HasBool(string key) { return _bools.ContainsKey(key); }
    public bool GetBool(string key) { return _bools.TryGetValue(key, out bool value) && value; }
    public void SetBool(string key, bool value) { _bools[key] = value; }

    public bool HasFloat(string key) { return _floats.ContainsKey(key); }
    public float GetFloat(string key) { return _floats.TryGetValue(key, out float value) ? value : 0f; }
    public void SetFloat(string key, float value) { _floats[key] = value; }

    public void Save()
    {
        Write(_path, _bools, _floats, _ints, _objects, _strings);
    }

    /// <summary>
    /// Writes a new file next to the old one and then replaces it, so a failed write leaves the
    /// last save intact. PlayerDataProvider writes the game save through it too.
    /// </summary>
    public static void Write(string path, Dictionary<string, bool> bools, Dictionary<string, float> floats, Dictionary<string, int> ints, Dictionary<string, IBytesSerializable> objects, Dictionary<string, string> strings)
    {
        string tempPath = path + ".tmp";
        File.Delete(tempPath);
        using (DefaultFileAccessor accessor = new DefaultFileAccessor(tempPath, FileAccess.Write))
        {
            IFileAccess writer = accessor.GetWriter();
            writer.WriteBools(bools);
            writer.WriteFloats(floats);
            writer.WriteInts(ints);
            writer.WriteObjects(objects);
            writer.WriteStrings(strings);
        }
        File.Move(tempPath, path, true);
    }

    public void Dispose()
    {
        // The file is opened and closed within each call, so nothing stays open here; unsaved
        // values are dropped, as the layer saves only on Save.
    }
}
