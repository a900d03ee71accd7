/*
 * Shows a picked-up cargo icon and count through the static Show call, which needs Awake to have
 * set the instance first. Show can also play this object's sound, scaled by the sound-volume
 * setting, and Update hides the icon once the timer runs out.
 */
using UnityEngine;

[System.Serializable]
public class Window_PickupCargo : MonoBehaviour
{
	public Renderer icon;
	public TextMesh text;
	private int time;
	private float baseVolume = 1f;

	[System.NonSerialized]
	private static Window_PickupCargo instance;
	
	public void Awake()
	{
		instance = this;
		if (audio) baseVolume = audio.volume;
	}

	public void Start()
	{
		icon.gameObject.SetActive(false);
	}

	public void Update()
	{
		if (time > Time.time) return;
		icon.gameObject.SetActive(false);
		// Pushing the timer far ahead makes the hide run once rather than on every frame.
		time = (int)(Time.time+1000);
	}

	public static void Show(eCargo type, int count)
	{
		instance.icon.gameObject.SetActive(true);
		instance.icon.material = Cargo.GetIcon(type);
		instance.text.text = "x"+count;
		// Truncating to int shortens the display to between two and three seconds; e.g. at 10.7
		// the stored time is 13.
		instance.time = (int)(Time.time+3);
		if (MUI_data.Get(eCheck.Sound)) //sound
		{
			instance.audio.volume = instance.baseVolume * MUI_data.GetFloat(eSlider.SoundVolume); //volume
			instance.audio.Play();
		}
	}
}
