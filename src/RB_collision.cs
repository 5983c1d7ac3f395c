/*
 * Keeps a physics prop from drifting far from its start. Start records the starting pose and
 * subscribes to SGP.TickingMachine.OneHzTick. On each tick, an awake body more than 200 units from
 * its start on any axis is frozen, stopped and, 0.1 s later, restored by Restart.
 */
using UnityEngine;

public class RB_collision : MonoBehaviour
{
    Rigidbody RB;
    Transform trans;
    Vector3 startPos;
    Quaternion startRot;

    private void Awake()
    {
        RB = GetComponent<Rigidbody>();
        trans = transform;
    }
    void Start()
    {
        SGP.TickingMachine.OneHzTick += NewUpdate;

        startPos = trans.position;
        startRot = trans.rotation;
    }
    void NewUpdate(float deltatime)
    {
        if (RB.IsSleeping() == false)
        {
            // Axes are checked separately, so a body out of range on two axes schedules Restart
            // twice.
            if (trans.position.y > startPos.y + 200 || trans.position.y < startPos.y - 200)
            {
                RB.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
                RB.Sleep();
                RB.velocity = Vector3.zero;
                Invoke("Restart", 0.1f);
            }

            if (trans.position.x > startPos.x + 200 || trans.position.x < startPos.x - 200)
            {
                RB.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
                RB.Sleep();
                RB.velocity = Vector3.zero;
                Invoke("Restart", 0.1f);
            }

            if (trans.position.z > startPos.z + 200 || trans.position.z < startPos.z - 200)
            {
                RB.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePosition;
                RB.Sleep();
                RB.velocity = Vector3.zero;
                Invoke("Restart", 0.1f);
            }
        }
    }
    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Player" || collision.gameObject.tag == "Bot")
        {
            // Half the impulse, applied as a force over one physics step, adds half the impulse
            // again: an impulse of 10 with a step of 0.02 gives a force of 250, which is 5 N·s.
            RB.AddForce(collision.impulse / 2 / Time.fixedDeltaTime);
        }
    }
    void Restart()
    {
        trans.position = startPos;
        trans.rotation = startRot;
        RB.constraints = RigidbodyConstraints.None;
        RB.WakeUp();
    }
    /// <summary>
    /// Unsubscribes so that the tick no longer calls into a destroyed object.
    /// </summary>
    private void OnDestroy()
    {
        SGP.TickingMachine.OneHzTick -= NewUpdate;
    }
}
