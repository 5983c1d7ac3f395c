/*
 * Plays every particle system in ParticleTab when a collider tagged Player and named caroseria
 * enters this object's trigger.
 */
using UnityEngine;

public class ConfettiTrigger : MonoBehaviour {
    public ParticleSystem[] ParticleTab;
    private void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Player") && col.name == "caroseria"){
            for (int i = 0; i < ParticleTab.Length; i++)
            {
                ParticleTab[i].Play();
            }
        }
    }
}
