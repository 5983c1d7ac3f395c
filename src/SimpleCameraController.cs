/*
 * Free-fly camera. Each Update turns the mouse movement since the previous frame into axis, moves
 * the transform with A, D, Q, E and middle-drag, and turns it with left-drag, or with right-drag
 * when CanRotateAroundClickPoint is set. Both CameraStates are re-read from the transform at the
 * start of every Update. Because of that, each frame moves the camera by positionLerpPct of that
 * frame's translation, and the state lerp never changes rotation. The mouse rotation is then
 * written over the angles through the accumulated _rotationX/_rotationY.
 */
using System;
using UnityEngine;

	public class SimpleCameraController : MonoBehaviour
	{
		/// <summary>
		/// Stores Euler angles in degrees plus the world position. pitch, yaw and roll map to x, y
		/// and z as Quaternion.Euler expects.
		/// </summary>
		private class CameraState
		{
			public float yaw;

			public float pitch;

			public float roll;

			public float x;

			public float y;

			public float z;

			public void SetFromTransform(Transform t)
			{
				this.pitch = t.eulerAngles.x;
				this.yaw = t.eulerAngles.y;
				this.roll = t.eulerAngles.z;
				this.x = t.position.x;
				this.y = t.position.y;
				this.z = t.position.z;
			}

			/// <summary>
			/// Rotates a local-space vector by the stored orientation, so (1,0,0) moves along the
			/// camera's right axis.
			/// </summary>
			public void Translate(Vector3 translation)
			{
				Vector3 rotatedTranslation = Quaternion.Euler(this.pitch, this.yaw, this.roll) * translation;
				this.x += rotatedTranslation.x;
				this.y += rotatedTranslation.y;
				this.z += rotatedTranslation.z;
			}

			/// <summary>
			/// Angles are lerped as plain numbers, so going from 350 to 10 sweeps back through 180
			/// instead of crossing 0.
			/// </summary>
			public void LerpTowards(SimpleCameraController.CameraState target, float positionLerpPct, float rotationLerpPct)
			{
				this.yaw = Mathf.Lerp(this.yaw, target.yaw, rotationLerpPct);
				this.pitch = Mathf.Lerp(this.pitch, target.pitch, rotationLerpPct);
				this.roll = Mathf.Lerp(this.roll, target.roll, rotationLerpPct);
				this.x = Mathf.Lerp(this.x, target.x, positionLerpPct);
				this.y = Mathf.Lerp(this.y, target.y, positionLerpPct);
				this.z = Mathf.Lerp(this.z, target.z, positionLerpPct);
			}

			public void UpdateTransform(Transform t)
			{
				t.eulerAngles = new Vector3(this.pitch, this.yaw, this.roll);
				t.position = new Vector3(this.x, this.y, this.z);
			}
		}

		private SimpleCameraController.CameraState m_TargetCameraState = new SimpleCameraController.CameraState();

		private SimpleCameraController.CameraState m_InterpolatingCameraState = new SimpleCameraController.CameraState();

		[Header("Movement Settings")]
		[Tooltip("Exponential boost factor on translation, controllable by mouse wheel.")]
		public float boost = 3.5f;

		[Tooltip("Time it takes to interpolate camera position 99% of the way to the target."), Range(0.001f, 1f)]
		public float positionLerpTime = 0.02f;

		[Header("Rotation Settings"),Tooltip("Time it takes to interpolate camera rotation 99% of the way to the target."), Range(0.001f, 1f)]
		public float rotationLerpTime = 0.01f;

		public bool invertLookAroundX = true;

		public bool invertRotateAroundX = true;

		public bool invertMouseMoveX = true;

		public bool invertMouseMoveY = true;

		public bool CanUseMouse = true;

		[SerializeField]
		private float _mouseSensitivity = 1f;

		[SerializeField]
		private float _mouseSensitivityInDetal = 0.75f;

		[SerializeField]
		private float _pivotRelatedMouseSensitivity = 3f;

		[SerializeField]
		private float _MoveMouseSensitivity = 9f;

		[SerializeField]
		private float _MoveMouseSensitivityInDetal = 4.5f;

		[SerializeField]
		private float mouseScrollFactor = 10f;

		[SerializeField]
		private float mouseScrollFactorInDetal = 5f;

		[SerializeField]
		private float mouseScrollFactorInOrtho = 4f;

		[SerializeField]
		private float W_D_ScrollFactorInOrtho = 8f;

		[SerializeField]
		public float LensZoomInOrtho = 10f;

		[SerializeField]
		public float LensZoomInOrtho_InDetal = 2f;

		[SerializeField]
		public float LensZoomCameraDistance = 20f;

		[SerializeField]
		public float LensZoomCameraDistance_InDetal = 5f;

		public bool invertLookAroundY = false;

		public bool invertRotateAroundY = false;

		public bool CanRotateAroundClickPoint = false;

		private Vector3 _smoothVelocity = Vector3.zero;

		[SerializeField]
		private float _pivotSmoothTime = 0.05f;

		[SerializeField]
		private Vector2 _rotationXMinMax = new Vector2(0f, 360f);

		[SerializeField]
		private float raycastMaxDist = 1000f;

		private float mouseButtonDownTimer = 0f;

		private float _rotationY;

		private float _rotationX;

		private float _PivotRotationY;

		private float _PivotRotationX;

		private Vector3 _currentRotation;

		private Vector3 _pivotCurrentRotation;

		[SerializeField]
		private float _smoothTime;

		public Vector3 axis;

		public Vector2 lastAxis;

		public bool CanMoveFlag;

        /// <summary>
        /// Pivot rotation is forced off when the mouse is disabled. Movement is re-enabled on every
        /// enable.
        /// </summary>
        private void OnEnable()
        {
			m_TargetCameraState.SetFromTransform(base.transform);
			m_InterpolatingCameraState.SetFromTransform(base.transform);
            if (!CanUseMouse) CanRotateAroundClickPoint = false;
            CanMoveFlag = true;
        }

		/// <summary>
		/// Returns a local-space direction, or zero when CanMoveFlag is false. Middle-drag scales
		/// the mouse delta by _MoveMouseSensitivity, while keys add unit steps. No key moves
		/// forward or back.
		/// </summary>
		private Vector3 GetInputTranslationDirection()
		{
			Vector3 direction = new Vector3(0, 0, 0);
            if (!CanMoveFlag) return direction;
            if (this.CanUseMouse && Input.GetMouseButton(2))
            {
                float x = axis.x * this._MoveMouseSensitivity;
                float y = axis.y * this._MoveMouseSensitivity;
				if (this.invertMouseMoveX)
				{
					x *= -1f;
				}
				if (this.invertMouseMoveY)
				{
					y *= -1f;
				}
				direction += Vector3.up * y;
				direction += Vector3.right * x;
			}
			if (Input.GetKey(KeyCode.A))
			{
				direction += Vector3.left;
			}
			if (Input.GetKey(KeyCode.D))
			{
				direction += Vector3.right;
			}
			if (Input.GetKey(KeyCode.Q))
			{
				direction += Vector3.down;
			}
			if (Input.GetKey(KeyCode.E))
			{
				direction += Vector3.up;
			}
			return direction;
		}

		/// <summary>
		/// Syncs the accumulated angles with the new rotation so the next mouse drag continues from
		/// it instead of snapping back.
		/// </summary>
		public void SetRot(Quaternion newRot)
		{
			_rotationY=newRot.eulerAngles.y;
			_rotationX=newRot.eulerAngles.x;
			_currentRotation=newRot.eulerAngles;
		}

		private void Update()
		{
			// Mouse movement in pixels times 0.1, so dragging 20 px right gives axis.x = 2; z
			// carries the scroll wheel. On the first frame lastAxis is zero, so the delta equals
			// the whole mouse position.
			axis = new Vector3(-(lastAxis.x - Input.mousePosition.x) * 0.1f, -(lastAxis.y - Input.mousePosition.y) * 0.1f, Input.GetAxis("Mouse ScrollWheel"));
			lastAxis = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
			this.m_TargetCameraState.SetFromTransform(base.transform);
			this.m_InterpolatingCameraState.SetFromTransform(base.transform);
			if (CanUseMouse)
			{
				if (Input.GetMouseButtonDown(1))
				{
					Cursor.visible = false;
				}
			}
            // With boost 3.5 the factor is 2^3.5, about 11.3. Left Shift multiplies it by 10 more.
            Vector3 translation = this.GetInputTranslationDirection() * Time.deltaTime;
			if (this.IsBoostPressed())
			{
				translation *= 10f;

			}
			translation *= Mathf.Pow(2f, boost);
			m_TargetCameraState.Translate(translation);
			// Gives 1 - 0.01^(deltaTime / lerpTime), so 99% of the gap is closed after lerpTime
			// seconds. With 0.016 s frames and positionLerpTime 0.02, each frame covers about
			// 97.5%.
			float positionLerpPct = 1f - Mathf.Exp(Mathf.Log(0.01f) / positionLerpTime * Time.deltaTime);
			float rotationLerpPct = 1f - Mathf.Exp(Mathf.Log(0.01f) / rotationLerpTime * Time.deltaTime);
			m_InterpolatingCameraState.LerpTowards(m_TargetCameraState, positionLerpPct, rotationLerpPct);
			m_InterpolatingCameraState.UpdateTransform(base.transform);
			if (this.CanUseMouse)
			{
                // Both branches turn the transform to _currentRotation, eased toward the mouse's
                // pitch and yaw.
                if (this.CanRotateAroundClickPoint)
                {
                    // Turns the camera about its own position using the pivot sensitivity and
                    // _pivotSmoothTime. No point is raycast here.
                    if (Input.GetMouseButton(1) )
                    {
                        float pitchDelta = axis.y * this._pivotRelatedMouseSensitivity;
                        float yawDelta = axis.x * this._pivotRelatedMouseSensitivity;
                        if (this.invertRotateAroundX)
                        {
                            pitchDelta *= -1f;
                        }
                        if (this.invertRotateAroundY)
                        {
                            yawDelta *= -1f;
                        }
                        _rotationY += yawDelta;
                        _rotationX += pitchDelta;
                        Vector3 targetRotation = new Vector3(_rotationX, _rotationY);
                        // SmoothDamp shares _smoothVelocity with the left-drag branch below, so
                        // the two modes carry each other's smoothing speed.
                        _currentRotation = Vector3.SmoothDamp(_currentRotation, targetRotation, ref _smoothVelocity, _pivotSmoothTime);
                        this.transform.localEulerAngles = _currentRotation;
                    }
                }
                else if (Input.GetMouseButton(0))
				{
                    // Horizontal mouse motion drives yaw and vertical motion drives pitch. The
                    // accumulated angles are never wrapped or clamped.
                    float y = axis.x * this._mouseSensitivity;
                    float x = axis.y * this._mouseSensitivity;
					if (invertLookAroundX)
					{
						x *= -1f;
					}
					if (invertLookAroundY)
					{
						y *= -1f;
					}
                    _rotationY += y;
                    _rotationX += x;
                    var myRot = new Vector3(_rotationX, _rotationY);
                    _currentRotation = Vector3.SmoothDamp(_currentRotation, myRot, ref _smoothVelocity, _smoothTime);

                    this.transform.localEulerAngles = _currentRotation;
					
				}
			}
		}

		/// <summary>
		/// Returns the mouse delta scaled by 10.
		/// </summary>
		private Vector2 GetInputLookRotation()
		{
            Vector2 input = new Vector2(axis.x, axis.y);
            input *= 10f;
            return input;
		}

		/// <summary>
		/// Boost is held only through the left Shift key.
		/// </summary>
		private bool IsBoostPressed()
		{
			return Input.GetKey(KeyCode.LeftShift);
		}
	}
