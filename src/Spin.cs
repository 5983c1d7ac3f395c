using UnityEngine;

//Spin the object around the selected axis.
public class Spin : MonoBehaviour
{
    public float turnDegPerSec = 360f;//degree turned per seconds.
    public Vector3 localAxis;//Object local axis.

    /// <summary>
    /// Set from each frame's delta time, so the speed holds at any frame rate.
    /// </summary>
    protected float turnDegPerFrame;//degree turned per frame. 

    public void Start()
    {
        //convert degree per seconds to per frame.
        this.turnDegPerFrame = this.turnDegPerSec * Time.deltaTime;
    }

    /// <summary>
    /// Rotates about the object's local axis by the stored step.
    /// </summary>
    public void Update()
    {
        this.turnDegPerFrame = this.turnDegPerSec * Time.deltaTime;
        //rotate the object by use the speed of degree per frame.
        transform.Rotate(this.localAxis, this.turnDegPerFrame);
    }
}
