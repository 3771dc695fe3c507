/*
 * Loads MainMenu asynchronously on Start and copies load progress into the image fill each frame,
 * showing a full bar once progress reads exactly 0.9.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class Loadingscreen : MonoBehaviour {

    AsyncOperation async;
    public Image loading;


	void Start () 
    {
        StartCoroutine(Loading());

	}
	IEnumerator Loading()
    {
       async = SceneManager.LoadSceneAsync("MainMenu");

        while (!async.isDone)
        {
            loading.fillAmount = async.progress;
            if (async.progress == 0.9f)
            {
                loading.fillAmount = 1;
            }
            yield return null;
        }
    }
}
