/*
 * Keeps this object across scene loads and destroys the _DestroyOnload objects once scene zero is
 * left. It then destroys itself when scene zero loads again, unparenting the _DontDestroyOnload
 * objects so they outlive it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SmartSwitch : MonoBehaviour
{
    public List<GameObject> _DestroyOnload;
    public List<GameObject> _DontDestroyOnload;

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        StartCoroutine(_DestroyFix());
    }

    void SOnDestroy()
    {
        foreach (var go in _DestroyOnload)
        {
            // DestroyImmediate removes each listed object within this frame, before the
            // self-destruct wait starts.
            DestroyImmediate(go);
        }

        StartCoroutine(_DestroySelf());
    }

    void OnDestroy()
    {
        foreach (var go in _DontDestroyOnload)
        {
            go.transform.parent = null;
        }
    }

    IEnumerator _DestroyFix()
    {
        yield return new WaitWhile(() => Application.loadedLevel == 0);

        SOnDestroy();
    }

    IEnumerator _DestroySelf()
    {
        yield return new WaitWhile(() =>Application.loadedLevel != 0);

        Destroy(gameObject);
    }
}
