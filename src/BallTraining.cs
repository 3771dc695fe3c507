/*
 * Unless TrainingMode is 99, makes the training ball kinematic, places it at the current wave's
 * attack record facing that record's target, and tells TrainingManager when the ball is destroyed.
 */
using UnityEngine;
///\Supporting Class for the ball in training field.
public class Balltraining : MonoBehaviour {


    private void Awake()
    {
        InitialLocation();
    }

    public void InitialLocation()
    {
        if (TrainingManager.Instance.TrainingMode != 99)
        {
            GetComponent<Rigidbody>().isKinematic = true;
            // WaveID is clamped to 0 to 19, so any wave uses one of the first twenty records.
            transform.position = TrainingManager.Instance.AttackRecord[Mathf.Clamp(TrainingManager.Instance.WaveID, 0, 19)].BallPosition.position;
            transform.LookAt(TrainingManager.Instance.AttackRecord[Mathf.Clamp(TrainingManager.Instance.WaveID, 0, 19)].TargetPosition);
        }
    }
    void OnDestroy()
    {
        TrainingManager.Instance.BallDestroyed();
    }
}
