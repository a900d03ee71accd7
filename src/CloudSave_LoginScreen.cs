using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The sign-in window of the cloud account (CloudSave_UserSession): mail, password and, for a new
/// account, the captain's name; its buttons sign in, register or sign out, and settle a conflict of
/// saves (the buttons of CloudConflictMessage). The cloud status line tells how it went. Once signed
/// in, a changed local save goes to the account.
/// </summary>
[Serializable]
public class CloudSave_LoginScreen : MonoBehaviour
{
	public MUI_InputText mailInput;

	public MUI_InputText passwordInput;

	public MUI_InputText nameInput;

	// Runs the account's requests: they outlive the window, and the main menu that a loaded save
	// loads again.
	[NonSerialized]
	private static MonoBehaviour cloud;

	public virtual void OnEnable()
	{
		CloudSave_UserSession.game.OnShowCloudScreens();
	}

	public virtual void OnLogin()
	{
		Run(CloudSave_UserSession.Login(mailInput.text, passwordInput.text));
	}

	public virtual void OnRegister()
	{
		Run(CloudSave_UserSession.Register(mailInput.text, passwordInput.text, nameInput.text));
	}

	public virtual void OnLogout()
	{
		CloudSave_UserSession.Logout();
		CloudSave_UserSession.game.ShowStatusText(Trl.Get("tCloudStatusLoggedOut"));
	}

	// 1: the account's save is kept, 0: the local one goes to the account.
	public virtual void OnResolveConflict(int useCloud)
	{
		Run(CloudSave_UserSession.game.ResolveConflict(useCloud != 0));
	}

	protected virtual void Run(IEnumerator request)
	{
		if (!cloud)
			cloud = new GameObject("CloudSave").AddComponent<DontDestroyOnLoad>();
		cloud.StopAllCoroutines();
		cloud.StartCoroutine(ThenSendChanges(request));
	}

	protected static IEnumerator ThenSendChanges(IEnumerator request)
	{
		yield return request;
		if (CloudSave_UserSession.IsLoggedIn())
			yield return CloudSave_UserSession.game.SendChangedLocalSave();
		else
			CloudSave_UserSession.game.ShowStatusText(CloudSave_Utils.error);
	}
}
