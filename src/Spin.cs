using UnityEngine;

//Spin the object around the selected axis.
public class Spin : MonoBehaviour
{
    public float turnDegPerSec = 360f;//degree turned per seconds.
    public Vector3 localAxis;//Object local axis.

    /// <summary>
    /// Fixed once from the first frame's delta time; later frames reuse it.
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
        //rotate the object by use the speed of degree per frame.
        transform.Rotate(this.localAxis, this.turnDegPerFrame);
    }
}
