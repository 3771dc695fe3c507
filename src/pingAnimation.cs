/*
 * Shows a lag indicator's Image and Animator while Photon ping stays above 225 ms; a counter
 * stepped once per second keeps short spikes from making it flicker.
 */
using UnityEngine;
using UnityEngine.UI;

public class pingAnimation : MonoBehaviour
{
	private Image img_ping;
	private Animator anm_ping;
	private int tmp;

	void Start ()
	{
        if (PhotonNetwork.inRoom)
	    {
            img_ping =  gameObject.GetComponent<Image>();
            anm_ping = gameObject.GetComponent<Animator>();
            anm_ping.enabled = false;
            img_ping.enabled = false;

            InvokeRepeating("UpdateAnimation",0f,1f);
        }
	}

    void UpdateAnimation()
    {
        if (PhotonNetwork.GetPing() > 225)
        {
            // tmp stays in 0..5, so starting from 0 it takes five high readings in a row to show
            // the icon and, from 5, five low readings to hide it.
            if (tmp < 5) tmp++;

            if (tmp > 4)
            {
                if (!img_ping.enabled) img_ping.enabled = true;
                if (!anm_ping.enabled) anm_ping.enabled = true;
            }
        }
        else
        {
            if (tmp > 0) tmp--;

            if (tmp <= 0)
            {
                if (img_ping.enabled) img_ping.enabled = false;
                if (anm_ping.enabled) anm_ping.enabled = false;
            }
        }
    }
}
