/*
 * Keeps this object at its target's position every LateUpdate, and destroys itself once the target
 * is gone.
 */
using UnityEngine;

public class Projection : MonoBehaviour {
    [HideInInspector]
    public Transform target;
    void LateUpdate()
    {
        if (target)
        {
            transform.position = target.position;
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
