/*
 * Places a camera at a fixed height above an anchor transform, pushed back along the camera's own
 * forward, while turning it smoothly toward a target. Awake caches the transform and the Car layer
 * index. SetTarget sets the target and its Rigidbody. LateUpdate first turns the camera, then
 * places it from the new facing. When carViewBlockTest is on, the height slowly rises if the line
 * to the car hits something whose root is on the Car layer. SetCameraHeight and SetCameraDistance
 * rebuild the offsets from PlayerPrefs.
 */
using UnityEngine;

/// <summary>
/// basic script that looks at target from pos with damping
/// </summary>
[System.Serializable]
public class CamSmoothLookAtFromPos : MonoBehaviour
{
    public Transform pos;
    Transform transform_;
    private int carbodyLayer;

    private float posY;
    private Transform target;
    public float damping = 6.0f;
    public float positionZ = -10f;
    public float positionY = 2.5f;
    public Rigidbody rigid;

    public bool carViewBlockTest = false;

    private float blockPushAmount = 2f;
    private float blockSolveSpeed = 0.3f;

    public string[] obsLayers = new string[]{ "Default" };

    private int obsLayersInt = 0;

    public void SetTarget(Transform _target){
        target = _target;
        if(_target != null && _target.GetComponent<Rigidbody>()){
            rigid = _target.GetComponent<Rigidbody>();
        }
    }

    public Transform GetTarget()
    {
        return target;
    }

    public void Awake()
    {
        transform_ = transform;
        carbodyLayer = LayerMask.NameToLayer("Car");

        // The blended height starts at the set height, so the first frame does not blend up from
        // zero.
        posY = positionY;

        obsLayersInt = 0;
        for (int i = 0; i < obsLayers.Length; i++)
        {
            obsLayersInt |= 1 << LayerMask.NameToLayer(obsLayers[i]);
        }
    }

    public void LateUpdate()
    {
        if(target){
            Vector3 position = new Vector3();

            // The rigid body's center of mass is aimed at ahead of the target's pivot.
            if (rigid)
            {
                position = rigid.worldCenterOfMass;
            }
            else
            {
                position = target.position;
            }

            // Rotation is applied before positioning because the offset below uses the updated
            // forward.
            Quaternion rotation = Quaternion.LookRotation(position - transform_.position);
            transform_.rotation = Quaternion.Slerp(transform_.rotation, rotation, Time.deltaTime * damping);

            if (pos)
            {
                if (carViewBlockTest && rigid)
                {
                    RaycastHit r = new RaycastHit();

                    if (Physics.Linecast(transform_.position, rigid.transform.position, out r))
                    {
                        if (r.transform.root.gameObject.layer == carbodyLayer)
                        {
                            // With blockSolveSpeed 0.3 at 0.02 s, t is 0.006, so the lift toward
                            // positionY + 2 is gradual.
                            posY = Mathf.Lerp(posY, positionY + blockPushAmount, Time.deltaTime*blockSolveSpeed);
                        }
                        else
                        {
                            posY = Mathf.Lerp(posY, positionY, Time.deltaTime * blockSolveSpeed);
                        }
                    }
                    else
                    {
                        posY = Mathf.Lerp(posY, positionY, Time.deltaTime * blockSolveSpeed);
                    }
                }
                else
                {
                    // Without the blocking test, the height snaps straight to positionY.
                    posY = positionY;
                }

                Vector3 pos_ = pos.position + Vector3.up * posY;

                // A negative positionZ moves the camera backward, e.g. -10 places it ten units
                // behind the raised anchor.
                Vector3 newpos = pos_ + transform_.forward * positionZ;

                // The camera is kept at most two units below the anchor, and the check after this
                // one also stops it going below world height 0.
                if (newpos.y < pos.position.y - 2.0f)
                {
                    newpos.y = pos.position.y - 2.0f;
                }

                if (newpos.y <= 0.0f)
                {
                    newpos.y = 0.0f;
                }

                transform_.position = newpos ;
            }
        }
    }

    public void Start()
    {

        if (GetComponent<Rigidbody>())
        {
            GetComponent<Rigidbody>().freezeRotation = true; // freeze the rigidbody control on this camera...
        }
    }

    public void OnDrawGizmos()
    {
        if (rigid)
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, rigid.transform.position);
        }
    }


    public void SetCameraHeight(){
        float height = PlayerPrefs.GetFloat("CameraHeight",0.5f);
        // With the default 0.5, the height becomes 2.5, which matches the field's starting value.
        positionY = height + 2.0f;
    }

    public void SetCameraDistance(){
        float distance = PlayerPrefs.GetFloat("CameraDistance",0.5f);
        // With the default 0.5, positionZ becomes -(7 + 2) = -9, placing the camera nine units
        // back.
        positionZ = -(7f+distance*4f);
    }
}
