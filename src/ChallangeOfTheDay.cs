using System;
using UnityEngine;

/// <summary>
/// The challenge of the day, as the game's server gives it (ChallangeParams): asked for when the
/// object starts, and told in words for the challenge window.
/// </summary>
[Serializable]
public class ChallangeOfTheDay : MonoBehaviour
{
	[NonSerialized]
	public static ChallangeOfTheDay instance;

	protected ChallangeParams challange;

	public virtual void Awake()
	{
		instance = this;
	}

	public virtual void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

	public virtual void Start()
	{
		MultiplayerWWW.GetChallangeOfTheDay(CallbackGetChallange, CallbackGetChallangeError);
	}

	public virtual void CallbackGetChallange(ChallangeParams p)
	{
		challange = p;
	}

	public virtual void CallbackGetChallangeError(MultiplayerWWWErrorCode e)
	{
		Debug.Log("CallbackGetChallangeError: " + e);
	}

	/// <summary>
	/// The challenge's type and its three params; without a challenge, the text of "none".
	/// </summary>
	public virtual string GetWindowChallangeInfo()
	{
		if (challange == null)
			return Trl.Get("tChallangeInfo_" + ChallangeType.none);
		return Trl.GetFormat("tChallangeInfo", ((int)challange.type).ToString(), challange.param1.ToString(), challange.param2.ToString(), challange.param3.ToString());
	}
}
