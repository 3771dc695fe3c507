/*
 * Keeps a single ball: each new instance destroys the previous one's object at once and takes its
 * place, and inside a Photon room it registers itself as GameManagerOnline's Ball.
 */
using System;
using UnityEngine;


public class BallValidation : MonoBehaviour {

    public static BallValidation _instance;

    void Awake ()
    {
        if(PhotonNetwork.inRoom)
        {
            GameManagerOnline.Instance.Ball = this.gameObject;
        }
        ///Singleton implementation
        if (_instance == null)
        {
            _instance = this;
        }
        else
        {
            try
            {
                DestroyImmediate(_instance.transform.gameObject);
            }
            catch (Exception) { }
            _instance = this;
        }
    }
}
