using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The cloud save: the game's save kept on the game server for the logged-in account
/// (CloudSave_UserSession). The game's subclass (CloudSave_Game) tells what the save is and which
/// of two saves is newer; this class sends the save, fetches it and brings both in step.
/// </summary>
[Serializable]
public abstract class CloudSave_GameInterface
{
	// The account's save as last sent or fetched, "" when it has none.
	[NonSerialized]
	public string cloudSave = string.Empty;
	// The local save is another account's: the player chooses one of the two (ResolveConflict).
	[NonSerialized]
	public bool conflict;

	public abstract string GetTextsLanguageID();
	public abstract string GetGameID();
	public abstract string GetGameVersion();
	public abstract void BackToMainMenuScene();
	public abstract string GetSaveName();
	public abstract GameObject GetCloudStatusLineObject();
	public abstract bool CanSendChangedLocalSaveInCurrentLevel();
	public abstract bool ShowCloudSavesConflictMessageBox();
	public abstract void PlaySound(SoundType sndType);
	public abstract void OnShowCloudScreens();
	public abstract bool IsShowImportFromOldCloudButton();
	public abstract void OnImportFromOldCloud();
	public abstract bool IsShowFirstTimeLoginImportOldCloudMessage();
	public abstract uint GetSaveCloudUserId();
	public abstract string ExportGameSave();
	public abstract void ImportGameSave(string cloudSave);
	public abstract void DeleteLocalSaveOnRegister();
	public abstract string GetSavePreviewLabels();
	public abstract string GetSavePreview(string save);
	public abstract CompareSaveResult CompareSave(string save1, string save2);

	protected virtual WWWForm SaveForm()
	{
		WWWForm form = new WWWForm();
		form.AddField("game", GetGameID());
		form.AddField("save_name", GetSaveName());
		return form;
	}

	protected virtual void ShowStatus(string key)
	{
		ShowStatusText(Trl.Get(key));
	}

	public virtual void ShowStatusText(string status)
	{
		GameObject line = GetCloudStatusLineObject();
		TextMesh text = line ? (TextMesh)line.GetComponent(typeof(TextMesh)) : null;
		if (text)
			text.text = status;
	}

	/// <summary>
	/// Sends the local save to the account's cloud, unless the current level holds it back.
	/// </summary>
	public virtual IEnumerator ExportToCloud()
	{
		if (!CloudSave_UserSession.IsLoggedIn() || !CanSendChangedLocalSaveInCurrentLevel())
			yield break;
		string save = ExportGameSave();
		WWWForm form = SaveForm();
		form.AddField("save", save);
		WWW www = CloudSave_UserSession.Request("upload", form);
		yield return www;
		if (CloudSave_Utils.Reply(www) == null)
		{
			ShowStatus("tCloudStatusError");
			yield break;
		}
		cloudSave = save;
		ShowStatus("tCloudStatusSaved");
	}

	/// <summary>
	/// Fetches the account's save and compares the local save with it: the newer one wins, and a
	/// local save of another account is a conflict that the player settles.
	/// </summary>
	public virtual IEnumerator Sync()
	{
		WWW www = CloudSave_UserSession.Request("download", SaveForm());
		yield return www;
		string reply = CloudSave_Utils.Reply(www);
		if (reply == null)
		{
			ShowStatus("tCloudStatusError");
			yield break;
		}
		cloudSave = reply;
		uint localUser = GetSaveCloudUserId();
		CompareSaveResult result = CompareSaveResult.ErrorDifferentUserId;
		if (localUser == 0 || localUser == CloudSave_UserSession.logged_account_id)
			result = CompareSave(ExportGameSave(), cloudSave);
		if (result == CompareSaveResult.Same)
			ShowStatus("tCloudStatusSaved");
		else if (result == CompareSaveResult.Cloud)
			ImportFromCloud();
		else if (result == CompareSaveResult.Local)
			yield return ExportToCloud();
		else
		{
			conflict = true;
			ShowCloudSavesConflictMessageBox();
		}
	}

	/// <summary>
	/// While the player stays logged in, the local save is sent each time it has changed, unless a
	/// conflict waits for the player.
	/// </summary>
	public virtual IEnumerator SendChangedLocalSave()
	{
		while (CloudSave_UserSession.IsLoggedIn())
		{
			if (!conflict && ExportGameSave() != cloudSave)
				yield return ExportToCloud();
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// The player's choice in a conflict: the account's save, or the local one sent to the account.
	/// </summary>
	public virtual IEnumerator ResolveConflict(bool useCloud)
	{
		if (!conflict)
			yield break;
		conflict = false;
		if (useCloud)
			ImportFromCloud();
		else
			yield return ExportToCloud();
	}

	protected virtual void ImportFromCloud()
	{
		ImportGameSave(cloudSave);
		ShowStatus("tCloudStatusLoaded");
		BackToMainMenuScene();
	}
}
