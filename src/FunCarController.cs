// The game's car controller: drives the car from the input axes ("Vertical" throttle, "Horizontal" steer),
// with boost ("Boost" button), jump and double jump ("Jump" button) and ground contact from rays under the wheels.
using UnityEngine;
using UnityEngine.Networking;
using UnityStandardAssets.CrossPlatformInput;

public class FunCarController : MonoBehaviour
{
	public float boostTime;
	public bool speedboostON;
	public int tiresOnGround;
	public float airTime;
	public float SpeedKMP;

	const float MaxBoost = 10f, Accel = 16f, TopSpeed = 25f, BoostAccel = 30f, MaxSpeed = 46f, TurnRate = 110f,
		AirTurnRate = 140f, JumpSpeed = 8f, DoubleJumpWindow = 1.5f, RideHeight = 0.3f, Probe = 1f;
	Rigidbody body;
	bool jumpPressed, canDoubleJump;
	float sinceJump = 10f;

	Rigidbody rb { get { return body ? body : (body = GetComponent<Rigidbody> ()); } }

	// Disabled (kickoff countdown, respawn) the car is held still: no collision response keeps it up otherwise.
	void OnEnable ()
	{
		if (rb)
			rb.isKinematic = false;
	}

	void OnDisable ()
	{
		speedboostON = false;
		if (rb) {
			rb.velocity = Vector3.zero;
			rb.angularVelocity = Vector3.zero;
			rb.isKinematic = true;
		}
	}

	public void BoostRefill (float seconds)
	{
		boostTime = Mathf.Min (boostTime + seconds, MaxBoost);
	}

	// Only the player's own car reads the input; other players' cars keep just their ground contact.
	bool IsMine ()
	{
		if (PhotonNetwork.inRoom) {
			PhotonView pv = GetComponent<PhotonView> ();
			return pv == null || pv.isMine;
		}
		NetworkIdentity id = GetComponent<NetworkIdentity> ();
		return id == null || id.isLocalPlayer;
	}

	void Update ()
	{
		if (IsMine () && CrossPlatformInputManager.GetButtonDown ("Jump"))
			jumpPressed = true;
	}

	void FixedUpdate ()
	{
		if (!rb)
			return;
		float dt = Time.fixedDeltaTime;
		bool mine = IsMine ();
		float throttle = mine ? CrossPlatformInputManager.GetAxis ("Vertical") : 0f;
		float steer = mine ? CrossPlatformInputManager.GetAxis ("Horizontal") : 0f;
		bool boost = mine && boostTime > 0f && CrossPlatformInputManager.GetButton ("Boost");
		Vector3 v = rb.velocity;
		float gap = GroundGap ();
		sinceJump += dt;

		if (gap < RideHeight) {
			// Held up on the wheels: lifted back to ride height, falling speed cut.
			transform.position += Vector3.up * (RideHeight - gap);
			if (v.y < 0f)
				v.y = 0f;
		}
		if (gap <= RideHeight + 0.1f)
			transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.Euler (0f, transform.eulerAngles.y, 0f), 8f * dt);

		if (tiresOnGround > 0) {
			airTime = 0f;
			if (sinceJump > 0.2f)
				canDoubleJump = false;
			Vector3 fwd = transform.forward;
			// Tyre grip removes the sideways slide; no throttle lets the car roll out.
			v -= transform.right * Vector3.Dot (v, transform.right) * Mathf.Clamp01 (10f * dt);
			float speed = Vector3.Dot (v, fwd);
			if (throttle != 0f) {
				if (speed * throttle < TopSpeed)
					v += fwd * throttle * Accel * (speed * throttle < 0f ? 2f : 1f) * dt;
			} else {
				v -= fwd * speed * Mathf.Clamp01 (dt);
			}
			if (!boost && Mathf.Abs (speed) > TopSpeed)
				v -= fwd * (speed - Mathf.Sign (speed) * TopSpeed) * Mathf.Clamp01 (2f * dt);
			transform.Rotate (0f, steer * TurnRate * Mathf.Clamp (speed / 6f, -1f, 1f) * dt, 0f);
		} else {
			airTime += dt;
			transform.Rotate (throttle * AirTurnRate * dt, steer * AirTurnRate * dt, 0f);
		}

		if (jumpPressed) {
			jumpPressed = false;
			CarSound sound = GetComponent<CarSound> ();
			if (tiresOnGround > 0) {
				v += transform.up * JumpSpeed;
				canDoubleJump = true;
				sinceJump = 0f;
				if (sound)
					sound.SJump0 ();
			} else if (canDoubleJump && sinceJump < DoubleJumpWindow) {
				v += transform.up * JumpSpeed;
				canDoubleJump = false;
				if (sound)
					sound.SJump1 ();
			}
		}

		speedboostON = boost;
		if (boost) {
			boostTime = Mathf.Max (0f, boostTime - dt);
			v += transform.forward * BoostAccel * dt;
		}
		if (v.magnitude > MaxSpeed)
			v = v.normalized * MaxSpeed;
		rb.velocity = v;
		SpeedKMP = v.magnitude * 3.6f;
	}

	// Casts a ray straight down at each corner of the car's underside (its own colliders switched off meanwhile);
	// counts the tyres touching when upright and returns the smallest gap to the ground (a large value if none).
	float GroundGap ()
	{
		Collider[] own = GetComponentsInChildren<Collider> ();
		bool[] was = new bool[own.Length];
		for (int i = 0; i < own.Length; i++) {
			was [i] = own [i].enabled;
			own [i].enabled = false;
		}
		BoxCollider box = GetComponent<BoxCollider> ();
		Vector3 c = box ? box.center : Vector3.zero;
		Vector3 e = box ? box.size * 0.5f : new Vector3 (1f, 0.5f, 2f);
		bool upright = transform.up.y > 0.7f;
		float gap = float.MaxValue;
		int tyres = 0;
		for (int i = 0; i < 4; i++) {
			Vector3 corner = transform.TransformPoint (c + new Vector3 (i % 2 == 0 ? -e.x : e.x, -e.y, i < 2 ? -e.z : e.z));
			RaycastHit hit;
			if (Physics.Raycast (corner + Vector3.up * Probe, Vector3.down, out hit, Probe + RideHeight + 1f)
			    && !hit.collider.isTrigger && !hit.collider.CompareTag ("Ball")) {
				float g = hit.distance - Probe;
				gap = Mathf.Min (gap, g);
				if (upright && g <= RideHeight + 0.1f)
					tyres++;
			}
		}
		for (int i = 0; i < own.Length; i++)
			own [i].enabled = was [i];
		tiresOnGround = tyres;
		return gap;
	}
}
