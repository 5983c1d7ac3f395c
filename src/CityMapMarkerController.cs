/*
 * Shows a map marker's progress with three volume meshes and three rim meshes, swapping their
 * materials by state and driving a rim particle effect for selection. Awake starts the marker
 * either all locked (level 0) or inactive (level -1), depending on isActiveOnStart. UnlockLevel
 * later sets levels 0 to 3, and SetSelected starts or stops the particle. UnlockLevel reads
 * IsSelected to decide whether to play the particle, so calling SetSelected before UnlockLevel
 * keeps the effect in step.
 */
using UnityEngine;

public class CityMapMarkerController : MonoBehaviour
{
    [SerializeField] bool isActiveOnStart;
    /// <summary>
    /// -1 means inactive, 0 all locked, and 1 to 3 the unlocked levels.
    /// </summary>
    int level;

    MainMenuController menuController;

    [SerializeField] MeshRenderer vol1_mesh;
    [SerializeField] MeshRenderer vol2_mesh;
    [SerializeField] MeshRenderer vol3_mesh;

    [SerializeField] MeshRenderer rim1_mesh;
    [SerializeField] MeshRenderer rim2_mesh;
    [SerializeField] MeshRenderer rim3_mesh;

    [SerializeField] Material volUnlockedMat;
    [SerializeField] Material volLockedMat;
    [SerializeField] Material volInactiveMat;
    [SerializeField] Material volFullPassedMat;

    [SerializeField] Animator vol1;
    [SerializeField] Animator vol2;
    [SerializeField] Animator vol3;

    [SerializeField] Material rimUnlockedMat;
    [SerializeField] Material rimLockedMat;
    [SerializeField] Material rimInactiveMat;

    [SerializeField] ParticleSystem RimParticle;

    public bool IsSelected;

    /// <summary>
    /// Also stops the rim particle even when the marker is selected, whereas UnlockLevel(0) plays
    /// it for a selected marker.
    /// </summary>
    public void Set_AllLocked()
    {
        vol1_mesh.material = volLockedMat;
        vol2_mesh.material = volLockedMat;
        vol3_mesh.material = volLockedMat;

        rim1_mesh.material = rimLockedMat;
        rim2_mesh.material = rimLockedMat;
        rim3_mesh.material = rimLockedMat;

        level = 0;
        RimParticle.Stop();

        // Animators are disabled in every state except level 3, whose branches leave them as they
        // are.
        vol1.enabled = false;
        vol2.enabled = false;
        vol3.enabled = false;
    }

    public void SetIconInactive()
    {
        vol1_mesh.material = volInactiveMat;
        vol2_mesh.material = volInactiveMat;
        vol3_mesh.material = volInactiveMat;

        rim1_mesh.material = rimInactiveMat;
        rim2_mesh.material = rimInactiveMat;
        rim3_mesh.material = rimInactiveMat;

        level = -1;
        RimParticle.Stop();

        vol1.enabled = false;
        vol2.enabled = false;
        vol3.enabled = false;
    }

    private void Awake()
    {
        // Needs an active object with exactly this name and a MainMenuController when Awake runs,
        // because GameObject.Find does not see inactive objects.
        menuController = GameObject.Find("___MenuCanvas").GetComponent<MainMenuController>();

        if (isActiveOnStart)
        {
            Set_AllLocked();
        }
        else
        {
            SetIconInactive();
        }
    }

    /// <summary>
    /// Only the particle follows selection; materials are not changed here.
    /// </summary>
    public void SetSelected(bool value)
    {
        IsSelected = value;

        if (!value)
        {
            RimParticle.Stop();
        }
        else
        {
            // Plays only when stopped, so a repeated selection does not restart the effect.
            if (!RimParticle.isPlaying)
            {
                RimParticle.Play();
            }
        }
    }

    /// <summary>
    /// Values outside 0 to 3 only store the level and change no materials.
    /// </summary>
    public void UnlockLevel(int unlockedLevel)
    {
        level = unlockedLevel;

        if(unlockedLevel == 0)
        {
            vol1_mesh.material = volLockedMat;
            vol2_mesh.material = volLockedMat;
            vol3_mesh.material = volLockedMat;

            rim1_mesh.material = rimLockedMat;
            rim2_mesh.material = rimLockedMat;
            rim3_mesh.material = rimLockedMat;
            vol1.enabled = false;
            vol2.enabled = false;
            vol3.enabled = false;

            if (IsSelected)
            {
                if (!RimParticle.isPlaying)
                {
                    RimParticle.Play();
                }
            }
        }
        else if (unlockedLevel == 1)
        {
            vol1_mesh.material = volUnlockedMat;
            vol2_mesh.material = volLockedMat;
            vol3_mesh.material = volLockedMat;

            rim1_mesh.material = rimLockedMat;
            rim2_mesh.material = rimLockedMat;
            rim3_mesh.material = rimLockedMat;
            vol1.enabled = false;
            vol2.enabled = false;
            vol3.enabled = false;

            if (IsSelected)
            {
                if (!RimParticle.isPlaying)
                {
                    RimParticle.Play();
                }
            }
        }
        else if (unlockedLevel == 2)
        {
            // Level 2 unlocks two volumes but every rim, while level 1 leaves all rims locked.
            vol1_mesh.material = volUnlockedMat;
            vol2_mesh.material = volUnlockedMat;
            vol3_mesh.material = volLockedMat;

            rim1_mesh.material = rimUnlockedMat;
            rim2_mesh.material = rimUnlockedMat;
            rim3_mesh.material = rimUnlockedMat;
            vol1.enabled = false;
            vol2.enabled = false;
            vol3.enabled = false;

            if (IsSelected)
            {
                if (!RimParticle.isPlaying)
                {
                    RimParticle.Play();
                }
            }
        }
        else if (unlockedLevel == 3)
        {
            // Outside Challange mode level 3 shows everything unlocked; in Challange mode the
            // volumes get the full-passed material and the particle stops even when the marker is
            // selected.
            if (LevelParameters.SelectedGameplayMode != LevelParameters.GameplayModeEnum.Challange)
            {
                vol1_mesh.material = volUnlockedMat;
                vol2_mesh.material = volUnlockedMat;
                vol3_mesh.material = volUnlockedMat;

                rim1_mesh.material = rimUnlockedMat;
                rim2_mesh.material = rimUnlockedMat;
                rim3_mesh.material = rimUnlockedMat;

                if (IsSelected)
                {
                    if (!RimParticle.isPlaying)
                    {
                        RimParticle.Play();
                    }
                }
            }
            else
            {
                vol1_mesh.material = volFullPassedMat;
                vol2_mesh.material = volFullPassedMat;
                vol3_mesh.material = volFullPassedMat;

                rim1_mesh.material = rimUnlockedMat;
                rim2_mesh.material = rimUnlockedMat;
                rim3_mesh.material = rimUnlockedMat;
                RimParticle.Stop();
            }
        }
    }




}
