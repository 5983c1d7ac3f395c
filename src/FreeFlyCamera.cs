/*
 * Moves a physics-driven free camera around the player's car from Rewired input. Init copies the
 * gameplay camera's pose and binds the car whose CarOwner is 0. Each Update then adds four
 * movement axes into a per-frame step p, and sets the Rigidbody velocity from p only if the camera
 * would stay within maxDistanceFromCar of the car and within MaxCarYDif of its height. Three look
 * axes rotate the transform directly, and a fifth axis changes the camera's focal length inside a
 * set range. ResetPos returns pose and focal length to the gameplay camera's; it runs while the
 * Reset button is held and when the component is disabled.
 */
using UnityEngine;
using Rewired;
using DG.Tweening;

public class FreeFlyCamera : MonoBehaviour
{
  

    #region Variables

    [SerializeField] public float UpDownSpeed = 0.25f;
    [SerializeField] public float TranslationSpeed = 2.0f;
    [SerializeField] public float RightLeftSpeed = 2.0f;


    [SerializeField]
    public float m_TurnSpeed = 0.5f;              // How fast the rig will rotate from user input.
    [SerializeField]
    public float m_TiltSpeed = 0.5f;              // How fast the rig will rotate from user input.
    [SerializeField]
    public float m_RollSpeed = 0.5f;              // How fast the rig will rotate from user input.


    private float _currentIncrease = 1;
    private float _currentIncreaseMem = 0;
    private Vector3 _initPosition;                // исходное положение камеры
    private Vector3 _initRotation;                // исходный поворот камеры

    private Player player;                        // Rewired Player
    private int playerID;

    private Transform m_Transform;

    private GameState gameState; //For free-fly camera

    private Transform car_Transform;
    public Transform GameplayCameraTransform;

    /// <summary>
    /// Checked against the point five steps ahead of the camera, not against its current position.
    /// </summary>
    [SerializeField]
    private int maxDistanceFromCar = 100;

    private float m_CurrentTurnAmount;            // How much the rig will rotate with the current inputs.
    private Vector3 m_RollUp = Vector3.up;        // Worldspace up direction for rolling.
    public bool canIMove = false;

    [SerializeField]
    private float rotateXMin;
    [SerializeField]
    private float rotateXMax = 200f;
    [SerializeField]
    private float rotateYMin;
    [SerializeField]
    private float rotateYMax = 200f;
    [SerializeField]
    private float rotateZMin;
    [SerializeField]
    private float rotateZMax = 200;


    [SerializeField]
    public float FotoModeInputX;
    [SerializeField]
    public float FotoModeInputY;
    [SerializeField]
    public float Steer;

    private Camera PhotoCamera;
    [SerializeField]
    private float zoomMinFocialLenght = 0.5f;
    [SerializeField]
    private float zoomMaxFocialLenght = 55f;
    [SerializeField]
    public float zoomFocialSpeed = 0.5f;
    private float zoomStartFocialLenght;

    [SerializeField]
    public float fastFactor = 25f;

    [SerializeField]
    private Rigidbody RB;
    [SerializeField]
    private PhotoModeManager photoMode;
    /// <summary>
    /// Limits only the vertical gap between the camera and the car, because the test vectors keep
    /// just their y values.
    /// </summary>
    [SerializeField]
    private float MaxCarYDif = 20f;

    #endregion

    #region Mono methods
    /// <summary>
    /// Gathers scene references only; the Rewired player and the car are bound later in Init.
    /// </summary>
    void Awake()
    {
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();

        PhotoCamera = GetComponent<Camera>();

        m_Transform = transform;
    }

    /// <summary>
    /// Must run before Update or OnDisable, because the player they use is set only here.
    /// </summary>
    public void Init()
    {
    
        player = ReInput.players.GetPlayer(playerID);
        // Stops at the first car whose CarOwner is 0, and that car becomes the anchor for the
        // distance limits.
        var index = 0;
        for (; index < gameState.CarsList.Count; index++)
        {
            if (gameState.CarsList[index].CarOwner == 0)
                break;
        }
        car_Transform = gameState.CarsList[index].Car.transform;
        m_Transform.position = GameplayCameraTransform.position;
        m_Transform.eulerAngles = GameplayCameraTransform.eulerAngles;

        _initPosition = GameplayCameraTransform.position;
        _initRotation = GameplayCameraTransform.eulerAngles;

        // Kept so that ResetPos can restore the zoom.
        zoomStartFocialLenght = PhotoCamera.focalLength;

        // Set on while the camera is in use and set off again in OnDisable.
        player.controllers.hasMouse = true;
    }

    void OnDisable()
    {
        player.controllers.hasMouse = false;

        ResetPos();
    }

    void Update()
    {
        // While movement is off, the body is held still and all input is skipped for the frame,
        // including look, reset and zoom.
        if (!canIMove)
        {
            RB.velocity = Vector3.zero;
            RB.angularVelocity = Vector3.zero;
            RB.velocity.Set(0f, 0f, 0f);
            RB.angularVelocity.Set(0f, 0f, 0f);

            return;
        }

        // Each axis counts only when its magnitude is over 0.05. Accelerator adds upward motion
        // and Brake subtracts it, so pressing both can cancel out.
        Vector3 p = Vector3.zero;

        if (Mathf.Abs(player.GetAxis("Accelerator")) > 0.05f) //Up 
        {
            p = p + Vector3.up * player.GetAxis("Accelerator") * Time.deltaTime * UpDownSpeed;
        }

        if (Mathf.Abs(player.GetAxis("Brake")) > 0.05f) //Down
        {
            p = p - Vector3.up * player.GetAxis("Brake") * Time.deltaTime * UpDownSpeed;
        }

        if (Mathf.Abs(player.GetAxis("Steering")) > 0.05f) //Left/Right
        {
            p = p + m_Transform.right * player.GetAxis("Steering") * Time.deltaTime * RightLeftSpeed;
        }

        if (Mathf.Abs(player.GetAxis("Photomode_Vertical")) > 0.05f) //Forward/Backward
        {
            p = p + m_Transform.forward * player.GetAxis("Photomode_Vertical") * Time.deltaTime * RightLeftSpeed;
        }


        Vector3 testPos1 = Vector3.zero;
        Vector3 testPos2 = Vector3.zero;

        // Example: camera y 30, car y 12, and a step of 0.02 up. Five steps give y 30.1, a gap of
        // 18.1, which is under the default 20, so the move passes.
        testPos1.y = (m_Transform.position + (p * 5)).y;
        testPos2.y = car_Transform.position.y;
        if (Vector3.Distance(m_Transform.position + (p * 5), car_Transform.position) < maxDistanceFromCar && p != Vector3.zero && Vector3.Distance(testPos1, testPos2) < MaxCarYDif)
        {
         
            // Velocity is replaced each frame, not added to. p is this frame's step, so it is taken
            // back to a 1/60 s frame (the default frame limit): with Steering 1 and RightLeftSpeed 2,
            // fastFactor 25 gives 0.83 units per second at any frame rate.
            RB.velocity = Vector3.zero;
            RB.velocity = RB.velocity + (p * fastFactor / (Time.deltaTime * 60f));
        }
        else
        {
            // A blocked or empty step stops the body at once, so it does not slide on.
            RB.velocity = Vector3.zero;

            RB.angularVelocity = Vector3.zero;
            RB.velocity.Set(0f, 0f, 0f);
            RB.angularVelocity.Set(0f, 0f, 0f);
        }


        // The input is negated before use and scaled by 0.25 when the keyboard is the selected
        // controller. Example: input 1, m_TurnSpeed 0.5 at 60 fps on keyboard gives 1 × 0.5 ×
        // (1/60) × 0.25 ≈ 0.002 degrees a frame.
        if (Mathf.Abs(player.GetAxis("Camera_Vertical")) > 0.05f) //Camera rotate Up/Down
        {
            FotoModeInputX = player.GetAxis("Camera_Vertical");


            if (transform.eulerAngles.x + FotoModeInputX > rotateXMin ||
                    transform.eulerAngles.x + FotoModeInputX < rotateXMax)
            {
                transform.rotation = Quaternion.Euler(
                    transform.eulerAngles.x + FotoModeInputX * m_TurnSpeed * Time.deltaTime * -1 * ((LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.Keyboard) ? 0.25f : 1.0f),
                    transform.eulerAngles.y,
                    transform.eulerAngles.z);
            }
        }

        // Yaw is scaled by m_TiltSpeed, and by the same 0.25 keyboard factor.
        if (Mathf.Abs(player.GetAxis("Camera_Horizontal")) > 0.05f) //Camera rotate Left/Right
        {
            FotoModeInputY = player.GetAxis("Camera_Horizontal");

            if (transform.eulerAngles.y + FotoModeInputY * m_TiltSpeed * Time.deltaTime > rotateYMin ||
                transform.eulerAngles.y + FotoModeInputY < rotateYMax)
            {
                transform.rotation = Quaternion.Euler(
                   transform.eulerAngles.x,
                    transform.eulerAngles.y + FotoModeInputY * m_TiltSpeed * Time.deltaTime * ((LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.Keyboard) ? 0.25f : 1.0f),
                    transform.eulerAngles.z);
            }
        }

        // Roll comes from the Horizontal axis and is scaled by m_RollSpeed.
        if (Mathf.Abs(player.GetAxis("Horizontal")) > 0.05f) //Camera rotate Shifr Angle
        {
            Steer = player.GetAxis("Horizontal");

            if (transform.eulerAngles.z + Steer > rotateZMin ||
                transform.eulerAngles.z + Steer < rotateZMax)
            {
                transform.rotation = Quaternion.Euler(
                   transform.eulerAngles.x,
                   transform.eulerAngles.y,
                    transform.eulerAngles.z + Steer * m_RollSpeed * Time.deltaTime * ((LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.Keyboard) ? 0.25f : 1.0f));
            }
        }

        if (player.GetButton("Reset")) //R
        {
            ResetPos();
        }


        // The proposed focal length must lie strictly between the min and max, or the whole step
        // is dropped instead of clamped. Example: at 54.995 with speed 0.5, input 1 and 60 fps,
        // the result would be 55.003, so the zoom stops short of 55.
        if (Mathf.Abs(player.GetAxis("Vertical")) > 0.05f &&   
            zoomMinFocialLenght < PhotoCamera.focalLength + zoomFocialSpeed * Time.deltaTime * player.GetAxis("Vertical") &&
            PhotoCamera.focalLength + zoomFocialSpeed * Time.deltaTime * player.GetAxis("Vertical") < zoomMaxFocialLenght)
        {
                PhotoCamera.focalLength += zoomFocialSpeed * Time.deltaTime * player.GetAxis("Vertical");
        }
    }

    /// <summary>
    /// Ends at the gameplay camera's current pose. That pose can differ from the one stored in Init
    /// if that camera has moved since.
    /// </summary>
    public void ResetPos()
    {
        m_Transform.position = _initPosition;
        m_Transform.eulerAngles = _initRotation;



        m_Transform.position = GameplayCameraTransform.position;
        m_Transform.eulerAngles = GameplayCameraTransform.eulerAngles;
        PhotoCamera.focalLength = zoomStartFocialLenght;
    }
    #endregion

    #region Custom methods

    /// <summary>
    /// Stops the body on any contact. The next Update sets a new velocity again if the step is
    /// allowed.
    /// </summary>
    public void OnCollisionEnter(Collision collision)
    {
        RB.velocity = Vector3.zero;
        RB.angularVelocity = Vector3.zero;
        RB.velocity.Set(0f, 0f, 0f);
        RB.angularVelocity.Set(0f, 0f, 0f);
    }

    #endregion
}
