/*
 * Predicts a rigidbody's flight as a chain of timed points. It steps along the current velocity
 * under gravity and reflects the path off raycast hits. The path is recomputed in LateUpdate
 * whenever it is marked dirty: on any collision or trigger entry, on an external
 * RefreshOnNextUpdate call, or when Update finds that its leading points lie in the past.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
public class TrajectoryPoint
{
    public Vector3 Position;
    public Vector3 Velocity;

    /// <summary>
    /// Absolute game time, in Time.time seconds, at which the body should reach Position.
    /// </summary>
    public float ReachTime;
    /// <summary>
    /// Stays true for a point and all later ones once any earlier segment hit a collider tagged
    /// GroundTag.
    /// </summary>
    public bool BouncedGround;
    public TrajectoryPoint(Vector3 position, Vector3 velocity, float reachTime, bool bouncedGround)
    {
        this.Position = position;
        this.Velocity = velocity;
        this.ReachTime = reachTime;
        this.BouncedGround = bouncedGround;
    }

    public bool IsPast { get { return ReachTime - Time.time < 0; } }

}
public class PredictPath : MonoBehaviour
{
    /// <summary>
    /// Number of points produced, including the start point; each later point covers about
    /// SegmentScale units of travel.
    /// </summary>
    public int SegmentCount = 20;
    public float SegmentScale = 1f;

    public LayerMask CollisionLayerMask;
    public string GroundTag;

    /// <summary>
    /// Number of leading points that must already be in the past before the path counts as stale.
    /// </summary>
    public int PastPointThreshold = 3;

    public bool DrawGizmos;
    public bool DrawGizmoTimes;
    public Color GizmoColor = Color.gray;

    Rigidbody rigidbody;

    List<TrajectoryPoint> trajectoryPoints = new List<TrajectoryPoint>();
    public List<TrajectoryPoint> TrajectoryPoints
    {
        get
        {
            return trajectoryPoints;
        }
    }

    bool _dirty = true;

    void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
        if (rigidbody == null)
        {
            throw new UnityException("PredictPath.Awake(): no rigidbody found on attached GameObject");
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        RefreshOnNextUpdate();
    }

    void OnTriggerEnter(Collider other)
    {
        RefreshOnNextUpdate();
    }

    public void RefreshOnNextUpdate()
    {
        _dirty = true;
    }

    void Update()
    {
        if (checkPathIsOld())
        {
            RefreshOnNextUpdate();
        }
    }

    /// <summary>
    /// Returns true for an empty path. It also returns true when the first PastPointThreshold
    /// points are all past, for example points 0, 1 and 2 with the default of 3. The first future
    /// point returns false, as does a path that runs out of points before reaching the threshold.
    /// </summary>
    bool checkPathIsOld()
    {
        if (trajectoryPoints == null || trajectoryPoints.Count <= 0)
            return true;

        int pastPointCount = 0;
        foreach (var tp in trajectoryPoints)
        {
            if (tp.IsPast)
                pastPointCount++;

            if (!tp.IsPast)
                return false;

            if (pastPointCount >= this.PastPointThreshold)
                return true;
        }
        return false;
    }

    void LateUpdate()
    {
        if (_dirty)
        {
            RefreshPath();
        }
    }

    public void RefreshPath()
    {
        trajectoryPoints = CalculatePath();
        _dirty = false;
    }

    public List<TrajectoryPoint> CalculatePath()
    {
        //Ground bounce counter
        bool bouncedGround = false;
        float timeCounter = Time.time;

        List<TrajectoryPoint> pathPoints = new List<TrajectoryPoint>();
        //Start by adding our own position.
        Vector3 currentVelocity = rigidbody.velocity;

        pathPoints.Add(new TrajectoryPoint(rigidbody.position, currentVelocity, timeCounter, bouncedGround));

        for (int i = 1; i < SegmentCount; ++i)
        {
            // Chooses the time step so each segment covers SegmentScale units: at 10 m/s and a
            // scale of 1 it is 0.1 s. A body at rest gets 0, so every point sits at the start.
            float timeDelta = currentVelocity.sqrMagnitude == 0 ? 0 : SegmentScale / currentVelocity.magnitude;
            currentVelocity += Physics.gravity * timeDelta;

            RaycastHit hit;
            Vector3 start = pathPoints[i - 1].Position;
            // The ray covers one segment's length along the velocity, counted from the previous
            // point, and only hits layers in CollisionLayerMask.
            if (Physics.Raycast(start, currentVelocity, out hit, SegmentScale, CollisionLayerMask))
            {
                if (hit.collider.tag == GroundTag)
                {
                    bouncedGround = true;
                }

                Vector3 contactPoint = start + currentVelocity.normalized * hit.distance;
                // On a hit, the time step shrinks to the fraction of the segment actually
                // travelled. Gravity is removed for the part not travelled, and the velocity is
                // mirrored about the surface normal with no loss of speed.
                timeDelta *= hit.distance / SegmentScale;
                currentVelocity -= Physics.gravity * (SegmentScale - hit.distance) / currentVelocity.magnitude;
                currentVelocity = Vector3.Reflect(currentVelocity, hit.normal);

                timeCounter += timeDelta;
                pathPoints.Add(new TrajectoryPoint(contactPoint, currentVelocity, timeCounter, bouncedGround));
            }
            else
            {
                Vector3 end = start + currentVelocity * timeDelta;
                timeCounter += timeDelta;
                pathPoints.Add(new TrajectoryPoint(end, currentVelocity, timeCounter, bouncedGround));
            }
        }

        return pathPoints;
    }

    void OnDrawGizmos()
    {
        if (!DrawGizmos)
            return;

        if (trajectoryPoints == null || trajectoryPoints.Count <= 0)
            return;

        Gizmos.color = GizmoColor;
        Vector3 currentPoint = Vector3.zero;
        Vector3 lastPoint = Vector3.zero;

        for (int i = 0; i < trajectoryPoints.Count; i++)
        {
            lastPoint = currentPoint;
            TrajectoryPoint tp = trajectoryPoints[i];
            currentPoint = tp.Position;
            Gizmos.DrawWireSphere(currentPoint, 0.3f);

            if (DrawGizmoTimes)
            {
                // Seconds until the point is reached: the red bar is that long and shrinks as the
                // time approaches. It grows the other way once the point is past.
                float pointAt = trajectoryPoints[i].ReachTime - Time.time;
#pragma warning disable 0618
                Color tempColor = Gizmos.color;
                Gizmos.color = Color.black;
                Gizmos.DrawWireCube((currentPoint + new Vector3(0.5f, 0.1f, -1f)), new Vector3(1f, 0.1f));
                Gizmos.color = new Color(0.5f, 0, 0);
                Gizmos.DrawCube(currentPoint + new Vector3(pointAt / 2, 0.08f, -1f), new Vector3(pointAt, 0.08f));
                Gizmos.color = tempColor;
#pragma warning restore 0618
            }

            // lastPoint starts at the origin, so no line is drawn into the first point. Any point
            // lying exactly at the origin is also skipped as a line start.
            if (lastPoint != Vector3.zero)
            {
                Gizmos.DrawLine(lastPoint, currentPoint);
            }
        }
    }
}
