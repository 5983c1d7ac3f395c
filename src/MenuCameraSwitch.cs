/*
 * Switches menu views by turning Cinemachine virtual cameras on and off under one
 * CinemachineBrain, which blends to the newly active camera using its default blend style. Each
 * entry of SceneManagment's GrandPrix_RaceContionTab owns a camera and a canvas; currentNr selects
 * the entry, and lastCamera remembers the virtual camera to turn off on the next switch. Arrow
 * moves stop at both ends and hide the arrow image that can go no further. Moving to the map table
 * shows the table view, then after DefaultBlendTime cuts to the current Grand Prix camera.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Cinemachine;



public class MenuCameraSwitch : MonoBehaviour
{
    [SerializeField]
    protected Transform startScreenCameraTransform;
    [SerializeField]
    protected Transform mainMenuCameraTransform;
    [SerializeField]
    protected Transform mapTableMenuCameraTransform;
    [SerializeField]
    protected GameObject lastCamera;
    [SerializeField]
    public CinemachineBrain MainCam;

    public int currentNr;
    /// <summary>
    /// Seconds MoveToTable waits before DelayedSetNumber cuts to the Grand Prix camera.
    /// </summary>
    float DefaultBlendTime = 0.5f;

    [SerializeField]
    private Image LeftArrow;

    [SerializeField]
    private Image RightArrow;

    void OnEnable()
    {
        MainCam.m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.EaseInOut;
        MainCam.gameObject.SetActive(true);

        // lastCamera is replaced only when the brain already has a live virtual camera; otherwise
        // the serialized value stays.
        if (MainCam.ActiveVirtualCamera != null)
        {
            lastCamera = MainCam.ActiveVirtualCamera.VirtualCameraGameObject;
        }

    }

    void OnDisable()
    {
        MainCam.m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.EaseInOut;
    }

    public void MoveRight()
    {
        // No wrap: at the last entry MoveRight does nothing, as MoveLeft does at 0.
        if (this.isActiveAndEnabled && currentNr != SceneManagment.instance.GrandPrix_RaceContionTab.Length - 1)
        {
            SetNumber(currentNr + 1);
        }
    }

    public void MoveLeft()
    {
        if (this.isActiveAndEnabled && currentNr != 0)
        {
            SetNumber(currentNr - 1);
        }
    }

    public void SetMainMenuCam()
    {
        MainCam.m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.EaseInOut;
        MainCam.ActiveVirtualCamera.VirtualCameraGameObject.SetActive(false);
        mainMenuCameraTransform.gameObject.SetActive(true);
        lastCamera = mainMenuCameraTransform.gameObject;
    }
    public bool IsMainMenuCamActive()
    {
        return lastCamera == mainMenuCameraTransform.gameObject;
    }
    public void SetStartPosCam()
    {
        MainCam.m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.EaseInOut;
        MainCam.ActiveVirtualCamera.VirtualCameraGameObject.SetActive(false);
        startScreenCameraTransform.gameObject.SetActive(true);
        lastCamera = startScreenCameraTransform.gameObject;
    }



    /// <summary>
    /// Turns off lastCamera and the old entry's canvas before changing currentNr, so lastCamera
    /// must be set, serialized or from OnEnable, before the first call.
    /// </summary>
    public void MoveToNumber(int Nr)
    {

        lastCamera.SetActive(false);
        SceneManagment.instance.GrandPrix_RaceContionTab[currentNr].canvas.gameObject.SetActive(false);
        currentNr = Nr;
        SceneManagment.instance.GrandPrix_RaceContionTab[currentNr].camera.gameObject.SetActive(true);
        SceneManagment.instance.GrandPrix_RaceContionTab[currentNr].canvas.gameObject.SetActive(true);

        lastCamera = SceneManagment.instance.GrandPrix_RaceContionTab[currentNr].camera.gameObject;

        // The first-entry check comes first, so with a single entry only the right arrow is shown.
        if (currentNr == 0)
        {
            LeftArrow.enabled = false;
            RightArrow.enabled = true;
        }
        else if (currentNr == SceneManagment.instance.GrandPrix_RaceContionTab.Length - 1)
        {
            LeftArrow.enabled = true;
            RightArrow.enabled = false;
        }
        else
        {
            LeftArrow.enabled = true;
            RightArrow.enabled = true;
        }
    }

    public bool IsMoving
    {
        get
        {
            return MainCam.IsBlending;
        }
    }

    public void MoveToTable()
    {
        MainCam.ActiveVirtualCamera.VirtualCameraGameObject.SetActive(false);
        mapTableMenuCameraTransform.gameObject.SetActive(true);

        lastCamera = MainCam.ActiveVirtualCamera.VirtualCameraGameObject;
        // Invoke calls the method by name, so renaming DelayedSetNumber breaks this call without a
        // compile error.
        Invoke("DelayedSetNumber", DefaultBlendTime);
    }
    private void DelayedSetNumber()
    {
        Debug.Log("_________DelayedSetNumber");
        // Cut makes the jump from the table to the Grand Prix camera instant; SetNumber restores
        // EaseInOut before arrow moves.
        MainCam.m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.Cut;
        MainCam.ActiveVirtualCamera.VirtualCameraGameObject.SetActive(false);
        SceneManagment.instance.GrandPrix_RaceContionTab[currentNr].canvas.gameObject.SetActive(false);
        SceneManagment.instance.GrandPrix_RaceContionTab[currentNr].camera.gameObject.SetActive(true);
        SceneManagment.instance.GrandPrix_RaceContionTab[currentNr].canvas.gameObject.SetActive(true);
        lastCamera = SceneManagment.instance.GrandPrix_RaceContionTab[currentNr].camera.gameObject;
    }

    public void SetNumber(int Nr)
    {
        MainCam.m_DefaultBlend.m_Style = CinemachineBlendDefinition.Style.EaseInOut;
        MoveToNumber(Nr);
    }


}
