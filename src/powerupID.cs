/*
 * Controls a boost pickup in local games. The car named "Player" gets a boost refill, and any
 * contact from a Player-tagged object turns off the trigger, stops the particles and plays a
 * sound. The collider returns after 10 to 18 seconds; on the host, EnableCollider also sends
 * SendPowerUpActive so clients reactivate the pickup with the same UniqueId.
 */
using UnityEngine;

public class powerupID: MonoBehaviour
{
    /// <summary>
    /// Must match across peers because it is the id carried in power-up messages.
    /// </summary>
    public int UniqueId;
    ParticleSystem[] powerParticals;

    void Awake()
    {
        powerParticals = gameObject.GetComponentsInChildren<ParticleSystem>(); 
    }

    void Start()
    {
        if (!SelectGameType.Instance._ISlocalGame)
            this.enabled = false;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "Player")
        {
            if (other.gameObject.name == "Player")
            {
                other.transform.GetComponent<FunCarController>().BoostRefill(5.0f);
                GetComponent<SphereCollider>().enabled = false;
                StopParticleSystem();
                Invoke("EnableCollider",Random.Range(10.0f,18.0f));
            }
            else
            {
                GetComponent<SphereCollider>().enabled = false;
                StopParticleSystem();
                // A remote car's pickup is rescheduled only on the host; clients wait for the
                // host's power-up message instead.
                if(Wlan_management.Instance.wlanServer)
                    Invoke("EnableCollider", Random.Range(10.0f, 18.0f));
            }
        }
    }

    public void EnableCollider()
    {
        if(Wlan_management.Instance.wlanServer)
            Wlan_management.Instance.SendPowerUpActive(UniqueId);
        StartParticleSystem();
        GetComponent<SphereCollider>().enabled = true;
    }

    internal void StopParticleSystem()
    {
        foreach (var p in powerParticals)
        {
            p.Stop();
        }
        GetComponent<AudioSource>().Play();
    }

    internal void StartParticleSystem()
    {
        foreach (var p in powerParticals)
        {
            p.Play();
        }
    }
}
