/*
 * Shows or hides its GameObject on Awake by platform: the object stays active if any enabled
 * showIf option matches the current Platform flags, and is otherwise deactivated and, if
 * destroyIfNotShow is set, destroyed. Desktop builds are split by Platform.steam, so Windows and
 * macOS each have a Steam and a non-Steam option, while Linux has only a Steam one.
 */
using System;
using UnityEngine;
[Serializable]
public class PlatformCondition : MonoBehaviour
{
	public bool showIfGoogle;

	public bool showIfAmazonUnderground;

	public bool showIfAmazonAppstore;

	public bool showIfAndroidOtherNoCommerce;

	public bool showIfAndroidOtherWithCommerce;

	public bool showIfWindowsPhone;

	public bool showIfWindowsStore;

	public bool showIfWindowsSteam;

	public bool showIfWindowsOther;

	public bool showIfIOS;

	public bool showIfMacOsAppStore;

	public bool showIfMacOsSteam;

	public bool showIfLinuxSteam;

	public bool destroyIfNotShow;

	/// <summary>
	/// Every option starts as shown, so a new component hides nothing until options are cleared;
	/// destroyIfNotShow starts false.
	/// </summary>
	public PlatformCondition()
	{
		showIfGoogle = true;
		showIfAmazonUnderground = true;
		showIfAmazonAppstore = true;
		showIfAndroidOtherNoCommerce = true;
		showIfAndroidOtherWithCommerce = true;
		showIfWindowsPhone = true;
		showIfWindowsStore = true;
		showIfWindowsSteam = true;
		showIfWindowsOther = true;
		showIfIOS = true;
		showIfMacOsAppStore = true;
		showIfMacOsSteam = true;
		showIfLinuxSteam = true;
	}

	public virtual void Awake()
	{
		bool active = false;
		if (showIfGoogle && Platform.google)
		{
			active = true;
		}
		if (showIfAmazonUnderground && Platform.amazonUnderground)
		{
			active = true;
		}
		if (showIfAmazonAppstore && Platform.amazonAppstore)
		{
			active = true;
		}
		// Apps Club and LeTang both count as Android without commerce, while Xiaomi is the only
		// platform behind the with-commerce option.
		if (showIfAndroidOtherNoCommerce && (Platform.androidAppsClub || Platform.androidLeTang))
		{
			active = true;
		}
		if (showIfAndroidOtherWithCommerce && Platform.androidXiaomi)
		{
			active = true;
		}
		if (showIfWindowsPhone && Platform.winPhone)
		{
			active = true;
		}
		if (showIfWindowsStore && Platform.winStore)
		{
			active = true;
		}
		if (showIfWindowsSteam && Platform.winStandalone && Platform.steam)
		{
			active = true;
		}
		if (showIfWindowsOther && Platform.winStandalone && !Platform.steam)
		{
			active = true;
		}
		if (showIfIOS && Platform.iOS)
		{
			active = true;
		}
		if (showIfMacOsAppStore && Platform.macOsStandalone && !Platform.steam)
		{
			active = true;
		}
		if (showIfMacOsSteam && Platform.macOsStandalone && Platform.steam)
		{
			active = true;
		}
		if (showIfLinuxSteam && Platform.linuxStandalone && Platform.steam)
		{
			active = true;
		}
		gameObject.SetActive(active);
		if (!gameObject.activeSelf && destroyIfNotShow)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}
}
