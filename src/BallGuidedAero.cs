/*
 * Attaches itself 1.68 units above the object named Player at scale 1.5. While RLCamera's
 * CheckForBool returns false, it shows its first child and faces the object tagged Ball; otherwise
 * it hides that child. Two once-a-second polls look for the ball and the player, and the player
 * poll stops once the guide has attached.
 */
using System;
using UnityEngine;
using UnityEngine.UI;



public class BallGuidedAero : MonoBehaviour
{

    Transform Ball;

    private bool isBallCam;

    private bool isOnline;

    private RLCamera RLC;


    void Awake()
    {
        if (PhotonNetwork.inRoom)
        {
            isOnline = true;
        }
        RLC = FindObjectOfType<RLCamera>();
    }


    void Start()    {
        InvokeRepeating("BallFinder",1.0f,1.0f);
        InvokeRepeating("CarFinder", 1.0f, 1.0f); // : I M P O R T A N T
    }
    void LateUpdate()
    {
        // Recomputed every frame; it also gates BallFinder, so the ball is only searched for while
        // the guide is shown.
        isBallCam = !RLC.CheckForBool();
        if(!isBallCam)
        {
            gameObject.transform.GetChild(0).gameObject.SetActive(false);
            return;
        }
        else
        gameObject.transform.GetChild(0).gameObject.SetActive(true);
        if (Ball != null)
            transform.LookAt(Ball);

    }

    void BallFinder()
    {
        try
        {
            if (!isBallCam)
            {
                return;
            }
            if (Ball == null)
            {
                Ball = GameObject.FindGameObjectWithTag("Ball").transform;
            }
        }
        catch (Exception) { }
    }

    void CarFinder()    //  : I M P O R T A N T #####
    {
        try
        {
            // With no Player object the chained .gameObject throws, the catch swallows it, and the
            // poll retries a second later.
            GameObject Car = GameObject.Find("Player").gameObject;
            if(Car != null)
            {
                gameObject.transform.SetParent(Car.transform);
                gameObject.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
                gameObject.transform.localPosition = new Vector3(0.0f,1.68f, 0.0f);
                CancelInvoke("CarFinder");
            }
        }
        catch (Exception) { } 
    }
}
