/*
 * Sends collision hits to the neon pieces under this car and keeps their colour in step with the
 * car. Awake collects the NeonInstance children and gives each the colour number from the parent
 * CarColorsController. SetHit passes through CheckSector, which damages the two neons closest to
 * the impact.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class CollisionNeonsController : MonoBehaviour
{
    private List<NeonInstance> neonsList = new List<NeonInstance>();
    private NeonInstance[] nClosest;
    private CarColorsController colorcontroller;
    private int currentColor;
    void Awake()
    {
        colorcontroller = GetComponentInParent<CarColorsController>();

        GetComponentsInChildren(neonsList);
        nClosest = new NeonInstance[2];
        currentColor = colorcontroller.CurrentColNr;
        for (int i = 0; i < neonsList.Count; i++)
        {
            neonsList[i].CurrentColor = currentColor;
        }
    }
    public void CheckSector(Vector3 collisionPoint, float force)
    {
        for (int i = 0; i < nClosest.Length; i++)
        {
            nClosest[i] = null;
        }
        // Squared distance sorts the neons in the same order as true distance while skipping the
        // square root. The query then keeps the two nearest neons, replacing the array that was
        // just cleared.
        nClosest = (from t in neonsList orderby (t.transform.position - collisionPoint).sqrMagnitude select t).Take(2).ToArray();

        for (int i = 0; i < 2; i++)
        {
            nClosest[i].SetDestruction(force);
        }
    }
    public void ResetNeons()
    {
        for (int i = 0; i < neonsList.Count; i++)
        {
            neonsList[i].ResetNeon();
        }
    }
    public void SetHit(Vector3 colPoint, float force)
    {
        CheckSector(colPoint, force);
    }
    public void ColorUpdate(int newColor)
    {
        // Repeated calls with the same colour do nothing, so the neons are not reset needlessly.
        // The animator integer switches the blinking animation to the new colour.
        if (currentColor != newColor)
        {
            currentColor = newColor;
            for (int i = 0; i < neonsList.Count; i++)
            {
                neonsList[i].ResetNeon();
                neonsList[i].CurrentColor = currentColor;
                neonsList[i].BlinkingAnim.SetInteger("CurrentColor", currentColor);
            }
        }
    }
}
