/*
 * Holds a Transform reference; its LateUpdate does nothing.
 */
using UnityEngine;

[System.Serializable]
public class CamFixTo : MonoBehaviour
{

    public Transform Pos;


    public void LateUpdate()
    {
    }

}
