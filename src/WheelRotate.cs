/*
 * Spins a wheel about its local X axis from the root rigidbody's world z velocity, only on cars
 * not controlled on this machine.
 */
using UnityEngine;
using UnityEngine.Networking;

public class WheelRotate : NetworkBehaviour
{
	private Rigidbody rbody;

	private float zVel;

	private void Awake()
	{
		if (PhotonNetwork.inRoom)
		{
			if (!base.transform.root.GetComponent<PhotonView>().isMine)
			{
				rbody = base.transform.root.gameObject.GetComponent<Rigidbody>();
			}
			else
			{
				base.enabled = false;
			}
		}
		else if (!base.transform.root.GetComponent<NetworkIdentity>().isLocalPlayer)
		{
			rbody = base.transform.root.gameObject.GetComponent<Rigidbody>();
		}
		else
		{
			base.enabled = false;
		}
	}

	private void Start()
	{
		// isLocalPlayer can become true after Awake, so the check repeats here.
		if (!PhotonNetwork.inRoom && base.transform.root.GetComponent<NetworkIdentity>().isLocalPlayer)
		{
			base.enabled = false;
		}
	}

	private void Update()
	{
		zVel = rbody.velocity.z;
		// A z velocity of 10 over a 0.02 s frame turns the wheel 20 degrees.
		base.transform.Rotate(zVel * Time.deltaTime * 100f, 0f, 0f);
	}
}
