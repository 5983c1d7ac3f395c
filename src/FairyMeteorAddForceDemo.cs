using UnityEngine;


public class FairyMeteorAddForceDemo : MonoBehaviour {

    public int strength;//Throw ball strength.
    public Vector3 direction; //Throw ball's direction.
    protected Rigidbody rgbd;//Object RigidBody.

    public void Awake()
    {
        // Cached in Awake so it is ready when Start applies the force.
        rgbd = GetComponent<Rigidbody>();
    }

    /// <summary>
    /// One push only, with the default force mode: direction scaled by strength.
    /// </summary>
    public void Start()
    {
        //Add force to the Rigidbody.
        rgbd.AddForce(this.direction * this.strength);
    }
}
