/*
 * Runs the example program's Main with a scripted console to check start-up and scene behaviours.
 * It also checks the connection probe against a local HTTP listener and checks the platform
 * condition.
 */
using System;
using System.IO;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	// The example's input; at its end, before the example quits and the scene is destroyed, it
	// calls back.
	class Script : StringReader
	{
		readonly Action atEnd;
		public Script(string script, Action atEnd) : base(script) { this.atEnd = atEnd; }
		/// <summary>
		/// Every read past the end of the script calls atEnd, so the scene can still be read before
		/// the example quits.
		/// </summary>
		public override string ReadLine() { string line = base.ReadLine(); if (line == null) atEnd?.Invoke(); return line; }
	}

	/// <summary>
	/// Main is found by reflection as a non-public static method with no parameters; console input
	/// and output are put back in finally even if it throws.
	/// </summary>
	static string RunExample(string script, Action atEnd = null)
	{
		TextReader input = Console.In;
		TextWriter output = Console.Out;
		StringWriter written = new StringWriter();
		Console.SetIn(new Script(script, atEnd));
		Console.SetOut(written);
		try
		{
			Assembly.Load("Example").GetType("Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		}
		finally
		{
			Console.SetIn(input);
			Console.SetOut(output);
		}
		return written.ToString();
	}

	[Fact]
	public void StartUpSetsTheFrameRateLoadsTheGameAndShowsTheLevel()
	{
		Player.NewGame();
		Player.AddGold(677);
		string save = PlayerPrefs.GetString(Player.saveKey);
		Player.ClearSavegame(false);
		// The save is written back after the clear so the example's start-up loads it; 677 gold
		// over a start of 100 shows as 777.
		PlayerPrefs.SetString(Player.saveKey, save);

		string shown = RunExample("new HUD/Gold TextMesh Gold\nframes 2\nscreen\nquit\n");

		Assert.Equal(100, Application.targetFrameRate);
		Assert.Contains("HUD/Gold: 777", shown);
		Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
		Assert.Contains("level: start", shown);
	}

	[Fact]
	public void SceneBehavioursLiveUnderTheEngine()
	{
		Vector3 flash = Vector3.zero;
		string shown = RunExample(
			"new Label TextMesh DeleteTimed\n" +
			"set Label TextMesh.text Ahoy\n" +
			"set Label DeleteTimed.time 0.5\n" +
			"screen\nwait 0.4\nscreen\nwait 0.2\nscreen\n" +
			"new Flash MeshRenderer GunFire\nframes 10\nsend Flash Reset\n", () => flash = GameObject.Find("Flash").transform.localScale);

		// Splitting at the level header leaves the text before the first screen at index 0, so
		// indexes 1 to 3 are the screens at 0, 0.4 and 0.6 seconds; the 0.5 delete falls between
		// the last two.
		string[] screens = shown.Split("level: ");
		Assert.Contains("Label: Ahoy", screens[1]);
		Assert.Contains("Label: Ahoy", screens[2]);
		Assert.DoesNotContain("Label: Ahoy", screens[3]);
		// The flash's scale is read by the end callback, before the scene is destroyed.
		Assert.Equal(new Vector3(0.9f, 0.9f, 0.2f), flash);
	}

	[Fact]
	public void ConnectionTestShowsTheAnswerOfItsAddress()
	{
		using HttpListener server = new HttpListener();
		// Next's upper bound is exclusive, so the port lies between 20000 and 39999.
		int port = new System.Random().Next(20000, 40000);
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		Task.Run(() =>
		{
			HttpListenerContext c = server.GetContext();
			byte[] body = System.Text.Encoding.UTF8.GetBytes("pong");
			c.Response.OutputStream.Write(body, 0, body.Length);
			c.Response.Close();
		});
		GameObject go = new GameObject("Probe");
		go.SetActive(false);
		TextMesh text = go.AddComponent<TextMesh>();
		go.AddComponent<ConnectionTest>().url = "http://127.0.0.1:" + port + "/ping";
		go.SetActive(true);

		Engine.RunFrame();
		Assert.Equal("Connecting to: http://127.0.0.1:" + port + "/ping", text.text);
		// Polls for up to 500 rounds of 10 ms, running a frame each time, until the answer is
		// shown.
		for (int i = 0; i < 500 && text.text != "pong"; i++)
		{
			System.Threading.Thread.Sleep(10);
			Engine.RunFrame();
		}
		Assert.Equal("pong", text.text);
	}

	[Fact]
	public void PlatformConditionRemovesWhatNoOptionShowsHere()
	{
		GameObject steamOnly = new GameObject("SteamOnly");
		steamOnly.SetActive(false);
		PlatformCondition condition = steamOnly.AddComponent<PlatformCondition>();
		condition.destroyIfNotShow = true;
		steamOnly.SetActive(true);
		Engine.RunFrame();

		// A destroyed Unity object converts to false.
		Assert.False(steamOnly);
	}
}
