/*
 * Abstract base for game waves: subclasses supply preparing, starting and wrapping up a wave,
 * music, shield support and per-stage setup, while the virtual members default to a time-limited
 * wave without an intro that can always be launched and wrapped up and is completed when its time
 * ends.
 */
using UnityEngine;

public abstract class Wave : MonoBehaviour {

    public float waveDuration = 30.0f;
    protected AudioClip BGMusic;

    public virtual void ApplyDefaultCameraPosition()
    {
    }
    
    public abstract void PrepareWave();
    public abstract void StartWave();
    public abstract void WrapUpWave();
    public abstract bool SupportsShield();
    public abstract AudioClip GetBackgroundMusic();
    public abstract void InitializeForStage();

    public virtual void ReportAnalytics()
    {        
    }


    public virtual bool IsTimeLimited()
    {
        return true;
    }

    public virtual bool HasIntroMessage()
    {
        return false;
    }

    public virtual bool CanWrapUpWave()
    {
        return true;
    }

    public virtual bool ForceCompletionWhenTimeEnds()
    {
        return true;
    }
   
    public virtual bool CanBeLaunchedNow()
    {
        return true;
    }

    protected WaveIntroMessage GetIntroMessage()
    {
        return GUIProxy.Instance.taskPopup.GetComponent<WaveIntroMessage>();
    }

    public virtual void WaveCompleted()
    {
    }
}
