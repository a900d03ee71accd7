/*
 * Adapts this game to a shared cloud-save system by overriding CloudSave_GameInterface: it
 * supplies fixed identifiers, locates menu UI objects, and hands save export, import and deletion
 * to Player. It also reads the semicolon-separated save string directly, both to build a five-line
 * preview and to decide which of two saves is newer. The game ID and version are static and are
 * set once in the static constructor.
 */
using System;
using UnityEngine;

[Serializable]
public class CloudSave_Game : CloudSave_GameInterface
{
	[NonSerialized]
	public static string gameID;

	[NonSerialized]
	public static string gameVersion;

	static CloudSave_Game()
	{
		gameID = "ThePirate";
		gameVersion = "1.0.0.0";
	}

	/// <summary>
	/// Static, so callers can check it before any instance exists; cloud saving is off only while
	/// Platform.testVersionWithoutSaves is set.
	/// </summary>
	public static bool IsCloudEnabled()
	{
		if (Platform.testVersionWithoutSaves)
		{
			return false;
		}
		return true;
	}

	public override string GetTextsLanguageID()
	{
		return Trl.GetLanguage();
	}

	public override string GetGameID()
	{
		return gameID;
	}

	public override string GetGameVersion()
	{
		return gameVersion;
	}

	public override void BackToMainMenuScene()
	{
		Application.LoadLevel(LoadingLevel.levelMainMenu);
	}

	public override string GetSaveName()
	{
		return "gameplay";
	}

	/// <summary>
	/// The path is searched relative to MUI_Camera; if the camera or any step of the nested path is
	/// missing, null is returned, so callers must handle null.
	/// </summary>
	public override GameObject GetCloudStatusLineObject()
	{
		GameObject gameObject = GameObject.Find("MUI_Camera");
		GameObject result;
		if (!gameObject)
		{
			result = null;
		}
		else
		{
			Transform transform = gameObject.transform.Find("MainScreen/Anchor Center/Cloud_Status_Text");
			result = ((!transform) ? null : transform.gameObject);
		}
		return result;
	}

	/// <summary>
	/// Changed local saves are held back while the "loading" scene is active; the scene-name match
	/// ignores case.
	/// </summary>
	public override bool CanSendChangedLocalSaveInCurrentLevel()
	{
		if (string.Equals(Application.loadedLevelName, "loading", StringComparison.OrdinalIgnoreCase))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns true only if the message was actually shown. That needs the mainmenu scene plus both
	/// MUI_Camera and its CloudConflictMessage child. Other panels are first asked to hide through
	/// MUISetupHideAll, and DontRequireReceiver stops an error if nothing handles it.
	/// </summary>
	public override bool ShowCloudSavesConflictMessageBox()
	{
		if (!string.Equals(Application.loadedLevelName, "mainmenu", StringComparison.OrdinalIgnoreCase))
		{
			return false;
		}
		GameObject gameObject = GameObject.Find("MUI_Camera");
		if (!gameObject)
		{
			return false;
		}
		Transform transform = gameObject.transform.Find("CloudConflictMessage");
		if (!transform)
		{
			return false;
		}
		Component component = gameObject.GetComponent("MUI_setup_ShowHide");
		if (component)
		{
			component.SendMessage("MUISetupHideAll", true, SendMessageOptions.DontRequireReceiver);
		}
		transform.gameObject.SetActive(true);
		return true;
	}

	public override void PlaySound(SoundType sndType)
	{
		if (sndType == SoundType.ButtonClicked)
		{
			MUI_Sound.Play(eSoundDef.BUTTON_CLICK);
		}
	}

	public override void OnShowCloudScreens()
	{
	}

	public override bool IsShowImportFromOldCloudButton()
	{
		return false;
	}

	public override void OnImportFromOldCloud()
	{
	}

	public override bool IsShowFirstTimeLoginImportOldCloudMessage()
	{
		return false;
	}

	public override uint GetSaveCloudUserId()
	{
		return Player.GetSaveCloudUserId();
	}

	public override string ExportGameSave()
	{
		return Player.ExportCloudSave();
	}

	/// <summary>
	/// The order matters: the string is stored first, then Player is notified, and then ad removal
	/// is rechecked so an ad-free state carried in the cloud save takes effect at once.
	/// </summary>
	public override void ImportGameSave(string cloudSave)
	{
		Player.StoreGameSave(cloudSave);
		Player.OnImportedCloudSave();
		if (Player.HasRemovedAds())
		{
			GameAdsController.OnHasRemovedAds();
		}
	}

	public override void DeleteLocalSaveOnRegister()
	{
		Player.DeleteSaveOnRegisterNewCloudAccount();
	}

	/// <summary>
	/// The labels come in the same order GetSavePreview writes its values, one per line, so the two
	/// texts line up row by row.
	/// </summary>
	public override string GetSavePreviewLabels()
	{
		string text = string.Empty;
		text += Trl.Get("tDay");
		text += "\n" + Trl.Get("tHourBig");
		text += "\n" + Trl.Get("tGold");
		text += "\n" + Trl.Get("tBases");
		text += "\n" + Trl.Get("tExperience");
		return text;
	}

	public override string GetSavePreview(string save)
	{
		// Strings of 10 characters or fewer, or with fewer than 10 fields, give an empty preview.
		// Non-numeric fields make int.Parse throw.
		if (save.Length > 10)
		{
			string[] fields = save.Split(";"[0]);
			if (fields.Length > 9)
			{
				int day = int.Parse(fields[3]);
				int hour = int.Parse(fields[4]);
				int gold = int.Parse(fields[1]);
				// The stored value is offset by one and clamped, e.g. -1 gives 1 and -5 gives 0.
				int bases = int.Parse(fields[6]) + 1;
				int experience = int.Parse(fields[9]);
				if (bases < 0)
				{
					bases = 0;
				}
				int extraBases = 0;
				// The value right after the first field equal to Player.extraBasesTag is appended
				// as "+n". For example, bases 3 with extra 2 prints "3+2".
				for (int i = 0; i < fields.Length; i++)
				{
					if (fields[i] == Player.extraBasesTag)
					{
						if (i + 1 < fields.Length)
						{
							extraBases = int.Parse(fields[i + 1]);
						}
						break;
					}
				}
				string text = string.Empty + day;
				text += "\n" + hour;
				text += "\n" + gold;
				text += "\n" + bases;
				if (extraBases > 0)
				{
					text += "+" + extraBases;
				}
				text += "\n" + experience;
				return text;
			}
		}
		return string.Empty;
	}

	public override CompareSaveResult CompareSave(string save1, string save2)
	{
		// Trimming first means saves differing only by surrounding whitespace compare as Same, and
		// whitespace-only saves count as empty.
		save1 = save1.Trim();
		save2 = save2.Trim();
		if (save1 == save2)
		{
			return CompareSaveResult.Same;
		}
		if (save1.Length == 0)
		{
			return (save2.Length <= 0) ? CompareSaveResult.Same : CompareSaveResult.Cloud;
		}
		if (save2.Length == 0)
		{
			return CompareSaveResult.Local;
		}
		// Both saves need at least 14 fields, because fields 0, 3, 4, 5 and 13 are read from each.
		string[] fields = save1.Split(";"[0]);
		int changes1 = int.Parse(fields[0]);
		int day1 = int.Parse(fields[3]);
		int hour1 = int.Parse(fields[4]);
		int task1 = int.Parse(fields[5]);
		string netName1 = fields[13];
		fields = save2.Split(";"[0]);
		int changes2 = int.Parse(fields[0]);
		int day2 = int.Parse(fields[3]);
		int hour2 = int.Parse(fields[4]);
		int task2 = int.Parse(fields[5]);
		string netName2 = fields[13];
		uint saveCloudUserId = Player.GetSaveCloudUserId(save1);
		uint saveCloudUserId2 = Player.GetSaveCloudUserId(save2);
		// A user id of zero on either side skips this check; only two non-zero, unequal ids give
		// the error.
		if (saveCloudUserId != 0 && saveCloudUserId2 != 0 && saveCloudUserId != saveCloudUserId2)
		{
			return CompareSaveResult.ErrorDifferentUserId;
		}
		if (Player.HaveSaveUIDInNetName(netName1) && Player.HaveSaveUIDInNetName(netName2) && netName1 != netName2)
		{
			return CompareSaveResult.ErrorDifferentUserId;
		}
		// Precedence is: change counter, then total hours, then field 5. For example, with equal
		// counters, day 2 hour 5 (53) beats day 1 hour 20 (44), so the result is Local.
		int hours1 = hour1 + day1 * 24;
		int hours2 = hour2 + day2 * 24;
		if (changes1 < changes2)
		{
			return CompareSaveResult.Cloud;
		}
		if (changes2 < changes1)
		{
			return CompareSaveResult.Local;
		}
		if (hours1 != hours2)
		{
			return (hours1 <= hours2) ? CompareSaveResult.Cloud : CompareSaveResult.Local;
		}
		if (task1 > task2)
		{
			return CompareSaveResult.Local;
		}
		if (task1 >= task2)
		{
			return CompareSaveResult.Same;
		}
		return CompareSaveResult.Cloud;
	}
}
