/*
 * Plays the menu's one-shot UI sounds and reward jingles through FMOD Studio. Start creates one
 * EventInstance for each event path set in the Inspector, each PlayOnce method starts its own
 * instance, and OnDestroy releases them all. The play methods therefore only sound between those
 * two points.
 */
using UnityEngine;
using FMODUnity;
using FMOD.Studio;

public class UIAudioController : MonoBehaviour
{
    /// <summary>
    /// EventRef gives only this path an FMOD event picker in the Inspector; the other paths are
    /// plain strings edited by hand.
    /// </summary>
    [SerializeField]
    [FMODUnity.EventRef]
    string accept = "event:/UI/Accept";
    [SerializeField]
    string back = "event:/UI/Back";
    [SerializeField]
    string focus = "event:/UI/Focus";
    [SerializeField]
    string raceBegin = "event:/FX/RaceBegin";
    [SerializeField]
    string mount = "event:/UI/Tune";
    [SerializeField]
    string oneStar = "event:/UI/Jingle_1star";
    [SerializeField]
    string twoStar = "event:/UI/Jingle_2star";
    [SerializeField]
    string threeStar = "event:/UI/Jingle_3star";

    [SerializeField]
    string rewardCar = "event:/UI/Jingle_rewardCar";
    [SerializeField]
    string rewardCoins = "event:/UI/Jingle_rewardCoins";
    [SerializeField]
    string rewardTrack = "event:/UI/Jingle_rewardTrack";
    [SerializeField]
    string mapUnlock = "event:/UI/Jingle_MapUnlock";

    /// <summary>
    /// One reusable instance per sound, created in Start and released in OnDestroy; until Start
    /// runs, each is a default handle that is not valid.
    /// </summary>
    private EventInstance acceptSound;
    private EventInstance backSound;
    private EventInstance focusSound;
    private EventInstance raceBeginSound;
    private EventInstance mountSound;

    private EventInstance oneStarSound;
    private EventInstance twoStarSound;
    private EventInstance threeStarSound;

    private EventInstance rewardCarSound;
    private EventInstance rewardCoinsSound;
    private EventInstance rewardTrackSound;
    private EventInstance mapUnlockSound;


    // Start is called before the first frame update
    void Start()
    {
        // Each path is resolved against the loaded FMOD banks, so a path edited in the Inspector
        // must match an event there.
        acceptSound = RuntimeManager.CreateInstance(accept);
        backSound = RuntimeManager.CreateInstance(back);
        focusSound = RuntimeManager.CreateInstance(focus);
        raceBeginSound = RuntimeManager.CreateInstance(raceBegin);
        mountSound = RuntimeManager.CreateInstance(mount);

        oneStarSound = RuntimeManager.CreateInstance(oneStar);
        twoStarSound = RuntimeManager.CreateInstance(twoStar);
        threeStarSound = RuntimeManager.CreateInstance(threeStar);


        rewardCarSound = RuntimeManager.CreateInstance(rewardCar);
        rewardCoinsSound = RuntimeManager.CreateInstance(rewardCoins);
        rewardTrackSound = RuntimeManager.CreateInstance(rewardTrack);
        mapUnlockSound = RuntimeManager.CreateInstance(mapUnlock);
        }

    void OnDestroy()
    {
        // release lets FMOD destroy each instance once it has stopped, so a jingle still playing
        // when this object goes away is not cut off.
        acceptSound.release();
        backSound.release();
        focusSound.release();
        raceBeginSound.release();
        mountSound.release();

        oneStarSound.release();
        twoStarSound.release();
        threeStarSound.release();

        rewardCarSound.release();
        rewardCoinsSound.release();
        rewardTrackSound.release();
        mapUnlockSound.release();
    }

    public void PlayOnceOneStar()
    {
        // The isValid check makes every PlayOnce method do nothing before Start has created the
        // instances. Calling start again on the same instance restarts it, so repeated calls never
        // stack copies of a sound.
        if (oneStarSound.isValid())
        {
            oneStarSound.start();
        }
    }

    public void PlayOnceTwoStar()
    {
        if (twoStarSound.isValid())
        {
            twoStarSound.start();
        }
    }

    public void PlayOnceThreeStar()
    {
        if (threeStarSound.isValid())
        {
            threeStarSound.start();
        }
    }


    public void PlayOnceRewardCar()
    {
        if (rewardCarSound.isValid())
        {
            rewardCarSound.start();
        }
    }

    public void PlayOnceRewardCoins()
    {
        if (rewardCoinsSound.isValid())
        {
            rewardCoinsSound.start();
        }
    }

    public void PlayOnceRewardTrack()
    {
        if (rewardTrackSound.isValid())
        {
            rewardTrackSound.start();
        }
    }

    public void PlayOnceMapUnlock()
    {
        if (mapUnlockSound.isValid())
        {
            mapUnlockSound.start();
        }
    }

    public void PlayOnceAccept()
    {
        if (acceptSound.isValid())
        {
            acceptSound.start();
        }
    }
    public void PlayOnceBack()
    {
        if (backSound.isValid())
        {
            backSound.start();
        }
    }

    public void PlayOnceFocus()
    {
        if (focusSound.isValid())
        {
            focusSound.start();
        }
    }

    public void PlayOnceRaceBegin()
    {
        if (raceBeginSound.isValid())
        {
            raceBeginSound.start();
        }
    }

    public void PlayOnceMount()
    {
        if (mountSound.isValid())
        {
            mountSound.start();
        }
    }
}
