using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Holds the shared clips and mixer groups that cars and the ball pick up at start. One is kept
/// across scenes; a second copy destroys itself.
/// </summary>
public class SoundHolder : MonoBehaviour
{
    static SoundHolder _instance;
    public AudioMixerGroup Am, Am1;
    public AudioClip Crowd;
    public AudioClip[] CarEngineLoop, CarBoostSounds, JumpSounds;

    public static SoundHolder Instance
    {
        get
        {
            if (!_instance) _instance = FindObjectOfType<SoundHolder>();
            return _instance;
        }
    }

    void Awake()
    {
        if (_instance && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }
}
