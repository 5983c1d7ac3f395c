using UnityEngine;

public static class FloatArrayExtensions
{
    /// <param name="t">t - a decimal point value in the range [0-1).</param>
    public static float Sample(this float[] fArr, float t)
    {
        int arrSize = fArr.Length;
        if (arrSize == 0) { Debug.LogError("Unable to sample array - it has no elements."); return 0; }
        if (arrSize == 1) { return fArr[0]; }

        // Treats entries as evenly spaced over t in [0, 1] and interpolates linearly. With 11
        // entries, t = 0.25 gives the midpoint of entries 2 and 3.
        float scaledT = t * (arrSize - 1);              //  scale t to fit the length of the array.
        int leftIndex = Mathf.FloorToInt(scaledT);      //  get the two nearest indexes to the scaled value.
        int rightIndex = Mathf.FloorToInt(scaledT + 1);

        if (rightIndex >= arrSize) { return fArr[arrSize - 1]; }    // hande t >= 1             
        if (leftIndex < 0) { return fArr[0]; }                      // handle t < 0

        return Mathf.Lerp(fArr[leftIndex], fArr[rightIndex], scaledT - leftIndex);  //linear interpolate between the remainder of leftT & rightT
    }
}
