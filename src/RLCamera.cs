/*
 * Positions the match camera around the car in target, in one of two modes chosen each physics
 * step from the active game manager's ballCam flag. In ball mode it sits behind the car on the
 * ground-plane line from the ball through the car and looks toward the ball. In car mode it trails
 * the car's yaw and smooths its height. While fewer than two tires touch the ground it holds the
 * last grounded yaw.
 */
using UnityEngine;
using UnityEngine.UI;
using Photon;

public class RLCamera : MonoBehaviour
{

    public Transform target;
    [HideInInspector]
    public Transform lookatTarget;
    Vector3 lookatTargetLastPosition;
    Vector3 LookatPast = Vector3.zero;

    public float ballCamDistance = 8f;
    public float WantedCamDistance = 8f;
    public float ballCamHeight = 2f;
    public float carCamDistance = 8f;
    public float carCamHeight = 2f;
    public float rotationDamping = 5.0f;
    public float heightDamping = 5.0f;
    public float boostzoominfactor = 1.5f;
    public float maxzoominFOV = 67f;
    public float shakeAmount = 0.035f;
    public float snapthresold = 8;
    public float CarCamOffset;
    Vector3 ballCamOffset;

    Vector3 diff;

    FunCarController FCC;
    bool IsLocal, swapCan;

    float Lastwra, Lastra, lp1, lp2, lp3, lp4;
    void Awake()
    {

    }
    void Start()
    {
        // Being in a Photon room selects GameManagerOnline for the ballCam flag, and GameManager
        // otherwise.
        if (PhotonNetwork.inRoom)
        {
            IsLocal = false;
        }
        else { IsLocal = true; }
    }

    public bool CheckForBool()
    {
        if (IsLocal)
        { return GameManager.Instance.ballCam; }

        else
        { return GameManagerOnline.Instance.ballCam; }

    }

    void FixedUpdate()
    {
        ballCamOffset = new Vector3(0, ballCamHeight, 0);
        if (target)
        {

            if (CheckForBool())
            {
                if (lookatTarget)
                {
                    // If the ball is gone, the last known position keeps being used.
                    lookatTargetLastPosition = lookatTarget.position;
                }

                // Looks at a point between the previous and current ball position. At a 0.02 s
                // fixed step the factor is 0.2, which damps sudden jumps in the ball's position.
                transform.LookAt(Vector3.Lerp(LookatPast, lookatTargetLastPosition, Time.fixedDeltaTime * 10));
                LookatPast = lookatTargetLastPosition;
                // Ignoring height, diff points from the ball to the car, so adding it places the
                // camera past the car on the side away from the ball.
                diff = new Vector3(target.position.x, 0, target.position.z) - new Vector3(lookatTargetLastPosition.x, 0, lookatTargetLastPosition.z);
                transform.position = target.transform.position + ballCamOffset + (diff.normalized * ballCamDistance);
            }
            else
            {

                int GCount = target.GetComponent<FunCarController>().tiresOnGround;
                float wantedAngle1 = 0f;
                // With two or more tires grounded the camera follows the car's yaw and stores it.
                // In the air, the stored values keep the camera from spinning with flips.
                if (GCount >= 2)
                {
                    wantedAngle1 = target.rotation.eulerAngles.y;
                    Lastwra = wantedAngle1;
                }
                else
                {
                    swapCan = true;
                    wantedAngle1 = Lastwra;
                }
                float wantedHeight = target.position.y + carCamHeight;
                float currentAngle1 = 0f;
                if (GCount >= 2)
                {
                    currentAngle1 = transform.rotation.eulerAngles.y;
                    Lastra = currentAngle1;
                }
                else
                {
                    currentAngle1 = Lastra;
                }
                float currentHeight = transform.position.y;
                currentAngle1 = Mathf.LerpAngle(currentAngle1, wantedAngle1, rotationDamping * Time.deltaTime);
                currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);
                Quaternion currentRotation = Quaternion.Euler(0, currentAngle1, 0);
                transform.position = target.position;
                transform.position -= currentRotation * Vector3.forward * carCamDistance;
                transform.position = new Vector3(transform.position.x, currentHeight, transform.position.z);
                Quaternion Targetrot = Quaternion.LookRotation((target.position + new Vector3(0, CarCamOffset, 0)) - transform.position);
                // At a 0.02 s step the factor is 0.4, so the camera turns about 40% of the way
                // toward the car, raised by CarCamOffset, each step.
                transform.rotation = Quaternion.Slerp(transform.rotation, Targetrot, 20 * Time.fixedDeltaTime);
            }
        }
    }
}
