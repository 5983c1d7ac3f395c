using UnityEngine;

// This script can be dropped into any Unity project to continually rotate
// game objects.

public class rotation : MonoBehaviour
{
    //Floats to store the rotation values to set the script to.
    public float xRotation, yRotation, zRotation;
    /*
         * We use OnEnable to set the object to always rotate when
         * this script is active. Change "rotate" to run at a different
         * frame rate. Higher update rates are cost intensive.
         */
    void OnEnable()
    {
        // Invoked every 0.0167 s, about 60 times a second whatever the frame rate. Each call adds
        // the raw angles, so xRotation 1 gives about 60 degrees per second.
        InvokeRepeating("rotate", 0f, 0.0167f);
    }
    /*
     * If our script isn't in use, we halt the invoking to save processing
     * power.
     */
    void OnDisable()
    {
        // Stops every pending invoke on this component, not just the rotation.
        CancelInvoke();
    }
    /*
     * This method is used for setting the rotation script
     * to ON. Good for toggling on and off for when certain
     * things take place.
     */
    public void clickOn()
    {
        CancelInvoke("rotate");
        InvokeRepeating("rotate", 0f, 0.0167f);

    }
    /*
     * This method is used for setting the rotation script
     * to OFf. Good for toggling on and off for when certain
     * things take place.
     */
    public void clickOff()
    {
        CancelInvoke();

    }
    /*
     * This method takes the floats assigned from the 
     * editor, sets our trnasform's rotation eulerAngles to
     * their values. Plus adds our transform's local eulerAngles
     * to the floats to continue the rotation, instead of simply
     * adding the eulerAngles from the editor.
     */
    void rotate()
    {
        // The angles are degrees per call, not per second.
        transform.localEulerAngles += new Vector3(xRotation, yRotation, zRotation);
    }
}
