/*
 * On Start, pushes each listed rigidbody with an impulse explosion of the given force centred
 * here, with radius 1 and no upward modifier.
 */
using System.Collections.Generic;
using UnityEngine;

public class PhysicExplosionElement : MonoBehaviour
{
    public List<Rigidbody> listBlocksToExplosion = new List<Rigidbody>();
    public float force;

    void Start()
    {
        for (int i = 0; i < listBlocksToExplosion.Count; i++)
        {
            listBlocksToExplosion[i].AddExplosionForce(force, transform.position, 1, 0, ForceMode.Impulse);
        }
    }
}
