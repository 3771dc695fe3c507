/*
 * Makes a boost pickup. When an object named Player enters the trigger with a boostTime of 4 or
 * less, it gets a refill of 5, and every client hides the pickup through the Power RPC. The same
 * client schedules Refill to show it again for everyone after a random 30 to 50 seconds.
 */
using UnityEngine;

public class PowerupsSync : Photon.MonoBehaviour
{
    private ParticleSystem[] powerParticals;
    private SphereCollider sc;
    private AudioSource ad;
    void Awake()
    {
        powerParticals = gameObject.GetComponentsInChildren<ParticleSystem>();
        sc = GetComponent<SphereCollider>();
        ad = GetComponent<AudioSource>();

    }
    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.name == "Player")
        {
            if (PhotonNetwork.inRoom)
            {
                // Counted for any entry by Player in a room, even when no refill follows.
                ProfileManager.Instance.Pstats.PlayerBoosts += 1;
            }
            if (col.gameObject.GetComponent<FunCarController>().boostTime <= 4f)
            {
                col.gameObject.GetComponent<FunCarController>().BoostRefill(5f);
                photonView.RPC("Power", PhotonTargets.All, false);
                Invoke("Refill", Random.Range(30f, 50f));
            }

        }


    }
    void Refill()
    {
        photonView.RPC("Power", PhotonTargets.All, true);

    }
    [PunRPC]
    void Power(bool b)
    {
        if (b)
        {
            sc.enabled = true;
            foreach (ParticleSystem ps in powerParticals)
            {
                ps.Play();
            }
        }
        else
        {
            ad.Play();
            // Disabling the collider keeps the hidden pickup from triggering again until Refill.
            sc.enabled = false;
            foreach (ParticleSystem ps in powerParticals)
            {
                ps.Stop();
                ps.Clear();
            }

        }
    }
}
