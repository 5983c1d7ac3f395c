/*
 * Base for menu widgets that react to directional input on a selected UI object. SelectedChecker
 * polls four Rewired players. When the given object holds the EventSystem selection and the
 * cooldown has passed, it calls one of four virtual direction hooks, and subclasses override the
 * hooks they need.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ArrowValueChanger : MonoBehaviour
{
    /// <summary>
    /// Input is ignored until Time.time passes this value; each accepted press sets it to now plus
    /// inputCooldownTime.
    /// </summary>
    protected float lastMove;
    protected float inputCooldownTime = 0.3f;

    /// <summary>
    /// Subclasses assign all four players in Awake, because SelectedChecker dereferences every one
    /// of them.
    /// </summary>
    protected Rewired.Player player;
    protected Rewired.Player player1;
    protected Rewired.Player player2;
    protected Rewired.Player player3;

    /// <summary>
    /// GetButtonDown fires once per press, so holding a direction does not repeat. Example: a right
    /// press at Time.time 10.0 sets lastMove to 10.3, and no further press is accepted until after
    /// that.
    /// </summary>
    protected virtual void SelectedChecker(GameObject GO)
    {
        if (EventSystem.current.currentSelectedGameObject == GO && Time.time > lastMove)
        {
            if (player.GetButtonDown("Horizontal") || player1.GetButtonDown("Horizontal") || player2.GetButtonDown("Horizontal") || player3.GetButtonDown("Horizontal"))
            {
                lastMove = Time.time + inputCooldownTime;
                AxisRight(GO);
            }
            if (player.GetNegativeButtonDown("Horizontal") || player1.GetNegativeButtonDown("Horizontal") || player2.GetNegativeButtonDown("Horizontal") || player3.GetNegativeButtonDown("Horizontal"))
            {
                lastMove = Time.time + inputCooldownTime;
                AxisLeft(GO);
            }

            if (player.GetButtonDown("Vertical") || player1.GetButtonDown("Vertical") || player2.GetButtonDown("Vertical") || player3.GetButtonDown("Vertical"))
            {
                lastMove = Time.time + inputCooldownTime;
                AxisUp(GO);
            }
            if (player.GetNegativeButtonDown("Vertical") || player1.GetNegativeButtonDown("Vertical") || player2.GetNegativeButtonDown("Vertical") || player3.GetNegativeButtonDown("Vertical"))
            {
                lastMove = Time.time + inputCooldownTime;
                AxisDown(GO);
            }
        }
    }

    protected virtual void AxisRight(GameObject GO)
    { 
    }

    protected virtual void AxisLeft(GameObject GO)
    { 
    }

    protected virtual void AxisUp(GameObject GO)
    {
    }

    protected virtual void AxisDown(GameObject GO)
    { 
    }
}
