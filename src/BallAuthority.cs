/*
 * Tracks which client has authority over the networked ball and mirrors that to every peer. On the
 * server, ManualCheck polls every 0.05 s and copies the authority owner's address into ClientAO,
 * whose hook re-enables interpolation on BS. Setting OwnerId on the server moves authority to the
 * connection owning the player whose netId matches it.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;

[NetworkSettings(sendInterval = 0.01f, channel = 0)]
public class BallAuthority : NetworkBehaviour
{
	/// <summary>
	/// A SyncVar hook replaces the automatic field write, so each hook below assigns its own field.
	/// </summary>
	[SyncVar(hook = "UpdateOwner")]
	public int OwnerId;

	public static BallAuthority _instance;

	[SyncVar(hook = "UpdateOrange")]
	public string OrangePlayerIP;

	[SyncVar(hook = "UpdateBlue")]
	public string BluePlayerIp;

	[SyncVar(hook = "OwnerHasChanged")]
	public string ClientAO = string.Empty;

	public BallSync BS;

	/// <summary>
	/// 0 after the orange address last changed, 1 after the blue one.
	/// </summary>
	public int LastPlayerTeam;

	public static BallAuthority Instance
	{
		get
		{
			return _instance;
		}
	}

	private void UpdateOrange(string newval)
	{
		OrangePlayerIP = newval;
		LastPlayerTeam = 0;
	}

	private void OwnerHasChanged(string newval)
	{
		ClientAO = newval;
		BS.canInterpolate = true;
	}

	private void UpdateBlue(string newval)
	{
		BluePlayerIp = newval;
		LastPlayerTeam = 1;
	}

	private void Awake()
	{
		_instance = this;
		if (isServer)
		{
			GetComponent<NetworkIdentity>().AssignClientAuthority(NetworkServer.connections[0]);
		}
	}

	private void Start()
	{
		if (isServer)
		{
			InvokeRepeating("ManualCheck", 0f, 0.05f);
		}
	}

	private void UpdateOwner(int newval)
	{
		OwnerId = newval;
		if (!isServer)
		{
			return;
		}
		// Any current owner is cleared first so the reassignment in AssignAuthority can take
		// effect.
		if (GetComponent<NetworkIdentity>().clientAuthorityOwner != null)
		{
			GetComponent<NetworkIdentity>().RemoveClientAuthority(GetComponent<NetworkIdentity>().clientAuthorityOwner);
			AssignAuthority(OwnerId);
		}
		else
		{
			AssignAuthority(OwnerId);
		}
	}

	private void ManualCheck()
	{
		// With no client holding authority the owner address is empty.
		string address = GetComponent<NetworkIdentity>().clientAuthorityOwner?.address ?? string.Empty;
		if (address != ClientAO)
		{
			BS.canInterpolate = true;
			ClientAO = address;
		}
	}

	private void AssignAuthority(int tid)
	{
		// Finds the player whose netId equals tid, then gives ball authority to each connection
		// listing that netId among its owned objects; with no matching player the search id stays
		// 0.
		int count = NetworkServer.connections.Count;
		GameObject[] array = GameObject.FindGameObjectsWithTag("Player");
		NetworkInstanceId del = new NetworkInstanceId(0u);
		GameObject[] array2 = array;
		foreach (GameObject gameObject in array2)
		{
			if ((int)gameObject.GetComponent<NetworkIdentity>().netId.Value == tid)
			{
				del = gameObject.GetComponent<NetworkIdentity>().netId;
			}
		}
		for (int j = 0; j < count; j++)
		{
			try
			{
				if (NetworkServer.connections[j].clientOwnedObjects.Contains(del))
				{
					GetComponent<NetworkIdentity>().AssignClientAuthority(NetworkServer.connections[j]);
				}
			}
			catch (Exception ex)
			{
				Debug.Log(ex.ToString());
			}
		}
	}

	[Command]
	public void CmdServerUpdate(int team, string data)
	{
		// Any team other than 0 writes the blue address.
		if (team == 0)
		{
			OrangePlayerIP = data;
		}
		else
		{
			BluePlayerIp = data;
		}
	}

	public void RunOnlyOnServer(int newid)
	{
		OwnerId = newid;
	}
}
