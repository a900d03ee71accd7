/*
 * Counts frames over one-second windows of real time and shows the count on an optional text mesh.
 * When the script check is on, each window adjusts two quality sliders to keep the count between
 * 20 and 28. The first window after Awake is thrown away. The last quality reached in town is kept
 * in a static field, so Start can restore it when a town scene loads.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class FPS_counter : MonoBehaviour
{
    [NonSerialized]
    public static float lastTownQuality;

    public TextMesh tm;

    private int frame;

    private float time;

    private float time5;

    private int frame5;

    private bool first;

    public FPS_counter()
    {
        first = true;
    }

    public virtual void Awake()
    {
        // Starting at -5 means about six real seconds pass before that first window closes.
        time = -5f;
        frame = 0;
        first = true;
    }

    public virtual void Start()
    {
        if (MUI_data.Get(eCheck.Script) && Player.IsInTown())
        {
            MUI_data.SetFloat(eSlider.ScriptQuality, lastTownQuality);
            Debug.Log(RuntimeServices.op_Addition("Setlasttownquality ", lastTownQuality));
        }
    }

    public virtual void Update()
    {
        // While paused the window restarts, since deltaTime cannot be divided by a zero timeScale.
        if (Time.timeScale == 0)
        {
            time = 0f;
            frame = 0;
        }
        else
        {
            // Dividing by timeScale turns scaled time back into real seconds, so 0.01 at scale 0.5
            // counts as 0.02.
            time += Time.deltaTime/Time.timeScale;
            frame++;
            if (time > 1f)
            {
                if (first)
                {
                    frame = 0;
                    time = 0f;
                    first = false;
                }
                else
                {
                    if (tm && tm.gameObject.activeSelf)
                        tm.text = RuntimeServices.op_Addition("FPS ", frame);
                    if (MUI_data.Get(eCheck.Script))
                    {
                        var quality = MUI_data.GetFloat(eSlider.ScriptQuality);
                        var quality2 = MUI_data.GetFloat(eSlider.ScriptQuality2);
                        // Below 20 frames, quality drops by 0.2 to a floor of 0.1, and only then
                        // does quality2 fall toward 0. Above 28, both rise by 0.2 up to 1, and
                        // from 20 to 28 neither changes.
                        if (frame < 20)
                        {
                            if (quality > 0.1f)
                                quality = Mathf.Max(0.1f, quality - 0.2f);
                            else
                                quality2 = Mathf.Max(0f, quality2 - 0.2f);
                        }
                        else if (frame > 28)
                        {
                            if (quality2 < 1f)
                                quality2 = Mathf.Min(1f, quality2 + 0.2f);
                            if (quality < 1f)
                                quality = Mathf.Min(1f, quality + 0.2f);
                        }
                        MUI_data.SetFloat(eSlider.ScriptQuality, quality);
                        MUI_data.SetFloat(eSlider.ScriptQuality2, quality2);
                        if (Player.IsInTown()) lastTownQuality = quality;
                    }
                    time = 0f;
                    frame = 0;
                }
            }
        }
    }

    public virtual void Main()
    {
    }
}
