/*
 * Keeps a camera turning toward a target while the user moves its goal position with input axes
 * and zooms by easing the field of view. Start and OnEnable place the goal position one unit up
 * and two units back from the camera. Each LateUpdate then shifts the goal by input, eases the
 * camera toward it, turns toward the target, and eases the field of view toward a clamped zoom
 * value. OnDisable puts back the field of view recorded in Start.
 */
using UnityEngine;

[System.Serializable]
public class CamSmoothLookAt : MonoBehaviour
{
    public Transform target;
    public float damping = 6.0f;
    public float minFov = 10.0f; // zoomed in
    public float maxFov = 60.0f; // zoomed out
    public float fovSensitivity = 20.0f;
    public float fovDamping = 4.0f;
    public float moveSpeed = 2.0f;
    public float moveDamping = 5.0f;

    private Vector3 m_Pos;
    private float m_fov;
    private float m_savedFov;
    private Camera m_Camera;

    public void Start()
    {
        // The camera then eases toward this point, so it drifts up and back during its first
        // frames.
        m_Pos = transform.position + Vector3.up - 2.0f * transform.forward;
        m_Camera = (Camera)GetComponent(typeof(Camera));

        if (m_Camera)
        {
            m_fov = m_Camera.fieldOfView;
            m_savedFov = m_Camera.fieldOfView;
        }

        if (GetComponent<Rigidbody>())
        {
            GetComponent<Rigidbody>().freezeRotation = true; // freeze the rigidbody control on this camera...
        }
    }

    public void OnEnable()
    {
        // On first enable this runs before Start, so m_Camera is still null and Start seeds the
        // zoom instead.
        m_Pos = transform.position + Vector3.up - 2.0f * transform.forward;

        if (m_Camera)
        {
            m_fov = m_Camera.fieldOfView;
        }
    }

    public void OnDisable()
    {
        if (m_Camera)
        {
            m_Camera.fieldOfView = m_savedFov;
        }
    }


    public void LateUpdate()
    {
        if (target)
        {
            Vector3 position = new Vector3();

            if (target.GetComponent<Rigidbody>())
            {
                position = target.GetComponent<Rigidbody>().worldCenterOfMass;
            }
            else
            {
                position = target.position;
            }

            // Scaling by frame time makes moveSpeed units per second, e.g. 2 × 0.02 s moves the
            // goal 0.04 for a full axis.
            float moveDistance = moveSpeed * Time.deltaTime;

            m_Pos += Input.GetAxis("Horizontal") * transform.right * moveDistance;
            m_Pos += Input.GetAxis("Fire1") * transform.up * moveDistance;
            // Forward is flattened and renormalized so Vertical input never changes height, even
            // when the camera is pitched.
            m_Pos += Input.GetAxis("Vertical") * new Vector3(transform.forward.x, 0.0f, transform.forward.z).normalized * moveDistance;

            // With moveDamping 5 at 0.02 s, t is 0.1, so the camera closes 10% of the gap each
            // frame.
            transform.position = Vector3.Lerp(transform.position, m_Pos, moveDamping * Time.deltaTime);

            Quaternion rotation = Quaternion.LookRotation(position - transform.position);
            transform.rotation = Quaternion.Slerp(transform.rotation, rotation, Time.deltaTime * damping);

            if (m_Camera)
            {
                if (Input.GetAxis("Fire") != 0.0f)
                {
                    // A positive Fire axis narrows the view to zoom in; the clamp below holds it
                    // within minFov..maxFov.
                    m_fov -= Input.GetAxis("Fire") * fovSensitivity;
                }

                m_fov = Mathf.Clamp(m_fov, minFov, maxFov);
                m_Camera.fieldOfView = Mathf.Lerp(m_Camera.fieldOfView, m_fov, fovDamping * Time.deltaTime);
            }
        }
    }
}
