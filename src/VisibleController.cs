/*
 * Pauses particle systems while their renderers are off screen and resumes them when they are seen
 * again. Awake spreads this component to each child object that has a ParticleSystem, so each one
 * checks itself. Update polls visibility every fifth frame; the visibility callbacks are empty.
 */
using UnityEngine;

public class VisibleController : MonoBehaviour {

    private ParticleSystem[] particleSystemComps;
    private ParticleSystem[] selfParticleSystemComps;
    private ParticleSystem selfParticleSystemComp;
    private Renderer selfRenderer;
    private bool doUpdate = true;

    void Awake()
    {
        // GetComponentsInChildren includes this object, which already has the component, so only
        // child objects receive a new one.
        particleSystemComps = GetComponentsInChildren<ParticleSystem>();
        ParticleSystem childParticleComp = null;
        for (int i = 0; i < particleSystemComps.Length; i++)
        {
            childParticleComp = particleSystemComps[i];
            if (childParticleComp.gameObject.GetComponent<VisibleController>() == null)
                childParticleComp.gameObject.AddComponent<VisibleController>();
        }
        selfParticleSystemComps = GetComponents<ParticleSystem>();
        selfParticleSystemComp = GetComponent<ParticleSystem>();
        selfRenderer = selfParticleSystemComp.renderer;
    }

    void OnBecameInvisible()
    {
    }

    void OnBecameVisible()
    {
    }

    void Update()
    {
        // The check runs only when frameCount is a multiple of 5, for example on frames 5, 10 and
        // 15, which cuts its cost.
        if(Time.frameCount%5 != 0)
            return;
        if(selfRenderer.isVisible && selfParticleSystemComp.isPaused) 
        {
            doUpdate = true;
        }
        if (!selfRenderer.isVisible && selfParticleSystemComp.isPlaying) 
        {
            doUpdate = true;
        }
        // doUpdate is set when visibility and play state disagree: a visible but paused system, or
        // a hidden but playing one. The loop then plays or pauses entries of particleSystemComps
        // together with their children, using Play(true) or Pause(true), and clears the flag.
        if (doUpdate)
        {
            ParticleSystem particleSystemComp = null;
            for (int i = 0; i < selfParticleSystemComps.Length; i++)
            {
                particleSystemComp = particleSystemComps[i];
                if (particleSystemComp.renderer.isVisible)
                {
                    if (particleSystemComp.isPaused)
                    {
                        particleSystemComp.Play(true);
                        doUpdate = false;
                    }
                }
                else
                {
                    if (particleSystemComp.isPlaying)
                    {
                        particleSystemComp.Pause(true);
                    }
                    doUpdate = false;
                }
            }
        }
    }
}
