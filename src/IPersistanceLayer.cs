/*
 * Typed key-value settings store; ManualSavePersistanceLayer keeps values in memory, returns 0 or
 * false for missing keys, and writes them only on Save.
 */
using System;

/// <summary>
/// Key-value settings store behind MELMERENPlayerProfile.
/// </summary>
public interface IPersistanceLayer : IDisposable
{
    bool HasKey(string key);

    bool HasInt(string key);
    int GetInt(string key);
    void SetInt(string key, int value);

    bool HasBool(string key);
    bool GetBool(string key);
    void SetBool(string key, bool value);

    bool HasFloat(string key);
    float GetFloat(string key);
    void SetFloat(string key, float value);

    void Save();
}
