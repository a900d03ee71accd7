using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The game keeps its state in statics: each test starts from an empty scene, fresh time and input
// and empty PlayerPrefs.
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		Engine.Reset();
		PlayerPrefs.DeleteAll();
		Debug.lines.Clear();
	}

	public virtual void Dispose() { Engine.Reset(); }

	// A class's statics start again as in a new process: cleared, then initialised.
	protected static void ResetStatics(Type type)
	{
		foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			if (!f.IsLiteral && !f.IsInitOnly)
				f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
		if (type.TypeInitializer == null)
			return;
		// Invoking a static constructor through reflection does nothing once it has run: call it
		// from IL instead.
		DynamicMethod init = new DynamicMethod("init", null, Type.EmptyTypes, type, true);
		ILGenerator il = init.GetILGenerator();
		il.Emit(OpCodes.Call, type.TypeInitializer);
		il.Emit(OpCodes.Ret);
		init.Invoke(null, null);
	}

	// A setting as GameConfig's file would give it.
	protected static void SetConfig(string key, string value)
	{
		GameConfig.HaveConfigValue(key);
		var values = (Dictionary<string, List<string>>)typeof(GameConfig).GetField("values", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
		values[key] = new List<string> { value };
	}

	// The game server stand-in on free ports below the system's range for outgoing connections,
	// and the game's settings pointing at it; the web port is returned.
	protected static int StartServer()
	{
		for (int tries = 0; ; tries++)
			try
			{
				int web = new System.Random().Next(20000, 32000);
				GameServer.Start(web, web + 1, web + 2);
				SetConfig("WebServer", "http://127.0.0.1:" + web + "/");
				SetConfig("MultiplayerServer", string.Format("127.0.0.1:{0};127.0.0.1:{0};127.0.0.1:{0};127.0.0.1:{1},Main", web + 1, web + 2));
				return web;
			}
			catch (Exception) when (tries < 9) { }
	}

	// The main menu's camera with its cloud status line.
	protected static TextMesh MakeMainMenu()
	{
		Transform t = new GameObject("MUI_Camera").transform;
		foreach (string name in new[] { "MainScreen", "Anchor Center", "Cloud_Status_Text" })
		{
			GameObject child = new GameObject(name);
			child.transform.parent = t;
			t = child.transform;
		}
		return t.gameObject.AddComponent<TextMesh>();
	}

	// The sign-in window with what the player typed.
	protected static CloudSave_LoginScreen LoginScreen(string mail, string password, string name = "")
	{
		CloudSave_LoginScreen w = Make<CloudSave_LoginScreen>();
		(w.mailInput = Make<MUI_InputText>("Mail")).text = mail;
		(w.passwordInput = Make<MUI_InputText>("Password")).text = password;
		(w.nameInput = Make<MUI_InputText>("Name")).text = name;
		return w;
	}

	// A button of the window pressed, then frames until the cloud status line tells how it went.
	protected static string Press(CloudSave_LoginScreen w, string button, object arg = null)
	{
		GameObject line = CloudSave_UserSession.game.GetCloudStatusLineObject();
		TextMesh status = line ? line.GetComponent<TextMesh>() : MakeMainMenu();
		status.text = "";
		w.SendMessage(button, arg);
		Until(() => status.text != "");
		return status.text;
	}

	// Runs frames, with time for the network, until the condition holds.
	protected static bool Until(Func<bool> done, int frames = 1000)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			System.Threading.Thread.Sleep(5);
			Engine.RunFrame();
		}
		return done();
	}

	// A scene object carrying the given component, awake as in a loaded scene.
	protected static T Make<T>(string name = null) where T : Component
	{
		return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
	}
}
