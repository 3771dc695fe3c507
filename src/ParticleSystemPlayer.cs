/*
 * Plays every particle system on this object once each time the vertical axis rises above zero,
 * then stops them 0.8 seconds later. Another push fires only after the axis returns to exactly
 * zero.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class ParticleSystemPlayer : MonoBehaviour
{
    public ParticleSystem[] MyParticles;

    private float inputY;

    public bool CanPlay = true;

    private void Start()
    {
        MyParticles = gameObject.GetComponents<ParticleSystem>();
    }

    void Update()
    {
        inputY = CrossPlatformInputManager.GetAxis("Vertical");

        // CanPlay latches after a push so holding the axis doesn't replay every frame; a negative
        // axis neither plays nor rearms.
        if (inputY > 0 && CanPlay)
        {
            CanPlay = false;
            PlayParticleSystemForOnce();
        }
        else if (inputY == 0)
        {
            CanPlay = true;
        }
    }

    void PlayParticleSystemForOnce()
    {
        foreach (var particle in MyParticles)
        {
            particle.Play();
        }

        // Stops every system 0.8 seconds later; a new push before then replaces the earlier stop.
        CancelInvoke("StopParticleSystemForOnce");
        Invoke("StopParticleSystemForOnce",0.8f);
    }

    void StopParticleSystemForOnce()
    {
        foreach (var particle in MyParticles)
        {
            particle.Stop();
        }
    }
}
