/*
 * Plays the ship's ambient sounds: wind or storm, water splash, seagulls, creaking and sail
 * opening. Each frame Update finds the current ship and moves this object to the ship's position
 * plus an offset. About once a second, it runs the wind, seagull and water checks, and may start a
 * creak clip. Each sub-check keeps its own timer or settings check, and all timers use unscaled
 * time. Other code triggers the sail sound through the static OpenSails, which relies on the
 * instance set in Awake.
 */
using System;
using UnityEngine;

[Serializable]
public class ShipAudioAmbient : MonoBehaviour
{
    [NonSerialized]
    public static ShipAudioAmbient instance;

    public AudioClip[] clipCreek;

    public AudioClip[] clipSeagulls;

    public AudioClip[] clipSailsOn;

    public AudioSource windAudio;

    public AudioSource stormAudio;

    public AudioSource waterAudio;

    public AudioSource seagullsAudio;

    public AudioSource sailsOnAudio;

    private float time;

    private Vector3 offset;

    private Ship ship;

    private float wTime;

    private float sTime;

    public virtual void Awake()
    {
        instance = this;
    }

    public virtual void Start()
    {
        // Once detached, the object stops following any parent and is moved only by the position
        // set in Update.
        transform.parent = null;
    }

    public virtual void Update()
    {
        ship = ShipControl.GetShip();
        if (!ship) return;
        transform.position = ship.transform.position + offset;
        // Everything below runs only every 0.5 to 1.5 seconds of unscaled time, so it keeps
        // working when the time scale changes.
        if (!(time <= Time.unscaledTime)) return;
        UpdateWind();
        UpdateSeaguls();
        UpdateWaterSplash();
        time = Time.unscaledTime + UnityEngine.Random.Range(0.5f, 1.5f);
        // This check gates only the creak; the three updates above check the sound setting
        // themselves.
        if (!MUI_data.Get(eCheck.Sound))
            return;
        // A new creak starts only in first-person view and only once the previous one has
        // finished.
        if (CameraMovement.FirstPersonMode() && !audio.isPlaying)
        {
            // The integer Range excludes its maximum, so x is -5 to 4 and z is -15 to -1; the new
            // offset moves the object from the next frame.
            offset = new Vector3((float) UnityEngine.Random.Range(- 5, 5), (float) 2, (float) UnityEngine.Random.Range(- 15, 0));
            audio.volume = MUI_data.GetFloat(eSlider.SoundVolume);
            audio.pitch = UnityEngine.Random.Range(0.95f, 1.1f);
            audio.clip = clipCreek[UnityEngine.Random.Range(0, clipCreek.Length)];
            audio.Play();
        }
    }

    public virtual void UpdateWind()
    {
        if (MUI_data.Get(eCheck.Sound))
        {
            // stormShare is either 0 or 1, so wind and storm swap fully. For example, with the slider at 1,
            // volume is 0.2: calm weather gives wind 0.2 and storm 0.
            float stormShare = !Weather.storm
                ? 0
                : 1f;
            float volume = MUI_data.GetFloat(eSlider.SoundVolume) * 0.2f;
            if (windAudio.volume != volume * (1f - stormShare))
                windAudio.volume = volume * (1f - stormShare);
            // Sources start only above 0.1 and stop below it. Since volume is 0.2 times the slider, a
            // slider at or below 0.5 keeps both wind and storm silent.
            if (!windAudio.isPlaying && !(windAudio.volume <= 0.1f))
                windAudio.Play();
                        else
            if (windAudio.isPlaying && !(windAudio.volume >= 0.1f))
                windAudio.Stop();
            if (stormAudio.volume != volume * stormShare)
                stormAudio.volume = volume * stormShare;
            if (!stormAudio.isPlaying && !(stormAudio.volume <= 0.1f))
                stormAudio.Play();
                        else
            if (stormAudio.isPlaying && !(stormAudio.volume >= 0.1f))
                stormAudio.Stop();
        }
                else
        {
            if (windAudio.isPlaying)
                windAudio.Stop();
            if (stormAudio.isPlaying)
                stormAudio.Stop();
        }
    }

    public virtual void UpdateWaterSplash()
    {
        if (!(wTime <= Time.unscaledTime)) return;
        // The water state is checked every 1.1 seconds; the splash plays only while sound is on
        // and ship speed is above 2.
        wTime = Time.unscaledTime + 1.1f;
        if (MUI_data.Get(eCheck.Sound) && ship && !(ship.GetSpeed() <= 2))
        {
            float volume = MUI_data.GetFloat(eSlider.SoundVolume);
            if (waterAudio.volume != volume)
                waterAudio.volume = volume;
            if (!waterAudio.isPlaying)
                waterAudio.Play();
        }
        else if (waterAudio.isPlaying)
            waterAudio.Stop();
    }

    public virtual void UpdateSeaguls()
    {
        if (!(sTime <= Time.unscaledTime)) return;
        // The next seagull check comes 3.3 to 8.5 seconds later, even when this check returns
        // early.
        sTime = Time.unscaledTime + UnityEngine.Random.Range(3.30f, 8.5f);
        if (Seagull.CantFly() || !MUI_data.Get(eCheck.SeagullSound) || !(MUI_data.GetFloat(eSlider.SeagullVolume) >= 0.1f))
            return;
        if (!seagullsAudio.isPlaying)
        {
            // The local position is relative to this object: 500 units up, with x and z from -200
            // to 199.
            seagullsAudio.transform.localPosition = new Vector3((float) UnityEngine.Random.Range(- 200, 200), 500f,
                                                  (float) UnityEngine.Random.Range(- 200, 200));
            // With the seagull slider at 0.4, volume is 0.2.
            seagullsAudio.volume = MUI_data.GetFloat(eSlider.SeagullVolume) * 0.5f;
            seagullsAudio.pitch = UnityEngine.Random.Range(0.97f, 1.03f);
            seagullsAudio.clip = clipSeagulls[UnityEngine.Random.Range(0, clipSeagulls.Length)];
            seagullsAudio.Play();
        }
    }

    /// <summary>
    /// Callers need no reference to the object; the call does nothing while sound is off or no
    /// instance exists.
    /// </summary>
    public static void OpenSails()
    {
        if (MUI_data.Get(eCheck.Sound) && instance)
           instance.OpenSailsInt();
    }

    public virtual void OpenSailsInt()
    {
        // A sail sound already playing is left alone rather than restarted.
        if (sailsOnAudio.isPlaying) return;
        sailsOnAudio.volume = MUI_data.GetFloat(eSlider.SoundVolume);
        sailsOnAudio.clip = clipSailsOn[UnityEngine.Random.Range(0, clipSailsOn.Length)];
        sailsOnAudio.Play();
    }
}
