/*
 * Packs a lap time and a car index into one negative integer and unpacks it again.
 */
using UnityEngine;

public readonly struct Highscore
{
    public readonly float Time;
    public readonly int CarPrefab;

    public Highscore(float time, int carPrefab)
    {
        Time = time;
        CarPrefab = carPrefab;
    }

    public Highscore(int encodedData)
    {
        encodedData = Mathf.Abs(encodedData);

        CarPrefab = encodedData % 100;

        encodedData -= CarPrefab;
        Time = encodedData / 10000.0f;
    }

    /// <summary>
    /// Example: 65.43 s with car 7 gives -654307, and decoding that yields car 7 and 65.43 s.
    /// </summary>
    public int ToInt() => (Mathf.RoundToInt(Time * 100) * 100 + CarPrefab) * -1;
}
