/*
 * Tracks damage to a neon piece and drives its Animator through three states: 0 intact, 1
 * blinking, 2 detached. SetDestruction takes damage away from a level that starts at 2, and
 * ResetNeon restores everything.
 */
using UnityEngine;

public class NeonInstance : MonoBehaviour
{
    private float destructionLevel;
    private int state;

    [HideInInspector] public Animator BlinkingAnim;
    [HideInInspector] public int CurrentColor;

    private string NotCollideCarLayer = "CarNotCollide";

    void Awake()
    {
        BlinkingAnim = GetComponent<Animator>();
        gameObject.tag = "Neon";
    }

    void Start()
    {
        ResetNeon();
    }
    public void ResetNeon() {
        destructionLevel = 2f;
        state = 0;
        SetBlinking(false);
        gameObject.SetActive(true);
        BlinkingAnim.SetBool("IsBlinking", false);
        BlinkingAnim.SetBool("IsDetached", false);
    }
    public void SetDestruction(float value) {
        // Once the piece is detached, further damage is ignored.
        if (state != 2) {
            destructionLevel -= value;
        }
        // For example, a first hit of 0.1 takes the level from 2 to 1.9. That is below 1.95, so
        // blinking starts with CurrentColor. The piece detaches only after blinking has started
        // and the level has fallen below zero.
        if (destructionLevel < 1.95f) {
            if (state == 0) {
                state = 1;
                SetBlinking(true);
            }
            if (destructionLevel < 0f && state == 1) {
                state = 2;
                BlinkingAnim.SetBool("IsDetached", true);
            }
        }      
    }

    private void SetBlinking(bool value) {
        if (value)
        {
            BlinkingAnim.SetInteger("CurrentColor", CurrentColor);
            BlinkingAnim.SetBool("IsBlinking", true);
        }
        else
        {
            BlinkingAnim.SetInteger("CurrentColor", CurrentColor);
            BlinkingAnim.SetBool("IsBlinking", false);
        }

    }
}
