using UnityEngine;

/// <summary>
/// Plays its Animator (on this object or a child) each time the object is switched on and switches the object off again
/// after showTime seconds, so a banner shows once per activation.
/// </summary>
public class AnimatorEnabler : MonoBehaviour
{
    [SerializeField] private float showTime = 4f;
    private Animator animator;

    private void Awake()
    {
        animator = GetComponentInChildren<Animator>();
    }

    private void OnEnable()
    {
        animator.enabled = true;
        CancelInvoke("Hide");
        Invoke("Hide", showTime);
    }

    private void Hide()
    {
        animator.enabled = false;
        gameObject.SetActive(false);
    }
}
