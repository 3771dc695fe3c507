using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// Holds the shared clips and mixer groups that cars and the ball pick up at start: the scene's
/// own holder, found on first use.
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
}
