/*
 * Shakes ElementToShake by rotating it in small random steps that shrink as the shake runs out.
 * PlayShake sets the strength and the time left, then starts the ShakeRot coroutine if no shake is
 * running. Later calls only change the shared fields, and the running loop reads those fields each
 * frame. StopShake and the end of the loop both put the element back to identity rotation.
 */
using UnityEngine;
using System.Collections;
using UnityStandardAssets.Cameras;

public class ScreenShake : MonoBehaviour {

	[SerializeField]
	Transform ElementToShake;
	bool isShaking;
	AutoCam_ER thisCamera;

	public float shakeAmount;
	public float shakeDuration;
	public float shakePercentage;
	public float startAmount;
	public float startDuration;
	bool smooth = true;
	public float smoothAmount = 20f;

	WaitForEndOfFrame wait;

	bool changeX = false;
	bool changeY = false;
	Vector3 rotationAmount;

	void Start () {
		isShaking = false;
		thisCamera = GetComponent<AutoCam_ER> ();

		wait = new WaitForEndOfFrame ();
	}

	public void PlayShake(float amount, float duration, bool newChangeX, bool newChangeY)
	{
		// A shake that is still running keeps its starting strength until its decayed amount drops
		// below 0.2. The duration likewise resets only below 0.1 seconds, so a stronger shake in
		// progress is not cut short.
		if (shakeAmount < 0.2f || !isShaking)
		{
			startAmount = amount;
		}

		if (shakeDuration < 0.1f || !isShaking)
		{
			startDuration = duration;
			shakeDuration = duration;
		}

        changeX = newChangeX;
		changeY = newChangeY;

		if (!isShaking && gameObject.activeInHierarchy)
		{
			StartCoroutine(ShakeRot());
		}
	}

	// Deactivating the object stops the coroutine; this clears its state and rests the element.
	void OnDisable()
	{
		StopShake();
	}

	public void StopShake()
	{
		shakeAmount = 0;
		shakeDuration = 0;
		ElementToShake.localRotation = Quaternion.identity;
		startDuration = 0;
		startAmount = 0;
		isShaking = false;
	}

	IEnumerator ShakeRot()
	{
		isShaking = true;
		shakeAmount = 0;
		shakePercentage = 1.0f;
		rotationAmount = Vector3.zero;

		// Runs only while shakeDuration, set by PlayShake, is above zero.
		while (shakeDuration > 0.005f) {
			// The strength fades in a straight line with the time left. For example, with
			// startDuration 1 and startAmount 2, after 0.5 seconds the percentage is 0.5 and the
			// amount is 1.
			shakePercentage = shakeDuration / startDuration;
			shakeAmount = startAmount * shakePercentage;
           
            // The clamp keeps the random offset within one degree. Roll is then zeroed, and pitch
            // and yaw are kept only for the axes PlayShake enabled.
            rotationAmount = Random.insideUnitSphere * Mathf.Clamp(shakeAmount,0f,1f);
            rotationAmount.z = 0f;

            rotationAmount.x = (changeX) ? rotationAmount.x : 0f;
            rotationAmount.y = (changeY) ? rotationAmount.y : 0f;

            shakeDuration -= Time.deltaTime;
			
            if (smooth){
					// Each frame the rotation moves a fraction deltaTime × smoothAmount toward the
					// target. At 60 fps with 20, that is about a third of the way.
					ElementToShake.localRotation = Quaternion.Lerp(ElementToShake.localRotation, Quaternion.Euler(rotationAmount), Time.deltaTime * smoothAmount);
            }else{
                ElementToShake.localRotation = Quaternion.Euler(rotationAmount);
            }

			yield return wait;
		}

		ElementToShake.localRotation = Quaternion.identity;
		isShaking = false;
	}
}
