/*
 * Drives the game's UI scripts one engine frame at a time and checks what each one shows, loads or
 * changes. Helpers build scene objects the way a scene holds them: inspector fields are filled
 * while the object is inactive, then it is woken. The tests then feed mouse, key or SendMessage
 * input, move time on with Engine.RunFrame, RunFrames and Wait, and assert on active flags,
 * materials, loaded level names and static counters. Counters such as the ad total are compared
 * with a value read at the start of the test, never with zero. Shared settings and event handlers
 * a test changes are restored in finally blocks.
 */
using System;
using UnityEngine;
using Xunit;

public class UiFrameTests : GameTest
{
	// A callback in the form the game hands it on (Boo's ICallable), counting its calls.
	class Counter : Boo.Lang.ICallable
	{
		public int calls;
		public object last;
		/// <summary>
		/// Stores the first argument, or null when called with none, so a test can read which
		/// answer a message box gave.
		/// </summary>
		public object Call(object[] args) { calls++; last = args.Length > 0 ? args[0] : null; return null; }
	}

	// An object whose inspector values are set before it wakes, as a scene's objects are.
	static T MakeAsleep<T>(string name, Action<T> inspector) where T : Component
	{
		GameObject go = new GameObject(name);
		// Deactivating before AddComponent holds back Awake until SetActive(true), so the
		// component sees the values the inspector delegate set.
		go.SetActive(false);
		T c = go.AddComponent<T>();
		inspector(c);
		go.SetActive(true);
		return c;
	}

	// The MUI camera with its input, looking down +z from the origin.
	static Camera MakeMuiCamera()
	{
		GameObject go = new GameObject("MUI_Camera");
		Camera cam = go.AddComponent<Camera>();
		go.AddComponent<MUI_Input>();
		return cam;
	}

	static GameObject MakeButton(string name, Vector3 position)
	{
		GameObject button = new GameObject(name);
		button.transform.position = position;
		// A default BoxCollider is a unit cube, so a button at x covers x-0.5..x+0.5; a button at
		// 0 and one at 1 meet at 0.5.
		button.AddComponent<BoxCollider>();
		return button;
	}

	// The mouse goes down at the first point, moves a frame to each next one, and goes up at the last.
	static void Mouse(Camera cam, params Vector3[] path)
	{
		Input.SetMousePosition(cam.WorldToScreenPoint(path[0]));
		Input.SetMouseButton(0, true);
		Engine.RunFrame();
		// The loop starts again at path[0], so the first point gets a still frame after the press
		// before any movement; the release frame stays at the last point.
		foreach (Vector3 p in path)
		{
			Input.SetMousePosition(cam.WorldToScreenPoint(p));
			Engine.RunFrame();
		}
		Input.SetMouseButton(0, false);
		Engine.RunFrame();
	}

	[Fact]
	public void TheButtonUnderTheMouseIsPressedAndClicked()
	{
		Camera cam = MakeMuiCamera();
		GameObject window = new GameObject("Window");
		window.SetActive(false);
		GameObject button = MakeButton("OpenWindow", new Vector3(0, 0, 10));
		button.AddComponent<MUI_Button>();
		button.AddComponent<MUI_click_ShowHideObjects>().show = new[] { window };

		// Pressing alone must not click: the button reports itself held and becomes MUIObject, but
		// the window stays hidden until the release frame.
		Input.SetMousePosition(cam.WorldToScreenPoint(button.transform.position));
		Input.SetMouseButton(0, true);
		Engine.RunFrame();
		BoolRef held = new BoolRef();
		button.SendMessage("IsDown", held);
		Assert.True(held.val);
		Assert.Same(button, MUI_Input.MUIObject);
		Assert.False(window.activeSelf);

		Input.SetMouseButton(0, false);
		Engine.RunFrame();
		button.SendMessage("IsDown", held);
		Assert.False(held.val);
		Assert.True(window.activeSelf);
	}

	[Fact]
	public void APressThatDragsOrLeavesTheButtonDoesNotClick()
	{
		Camera cam = MakeMuiCamera();
		GameObject window = new GameObject("Window");
		window.SetActive(false);
		GameObject button = MakeButton("OpenWindow", new Vector3(0, 0, 10));
		// No MUI_Button here, unlike the first test; the clicks below are still expected to reach
		// MUI_click_ShowHideObjects.
		button.AddComponent<MUI_click_ShowHideObjects>().show = new[] { window };
		// Its collider spans 0.5..1.5 on x, touching OpenWindow's edge at 0.5.
		MakeButton("Other", new Vector3(1, 0, 10));

		// A few pixels of movement stay a click.
		Mouse(cam, new Vector3(0.3f, 0, 10), new Vector3(0.4f, 0, 10));
		Assert.True(window.activeSelf);
		// Hidden again so the next case starts with the window closed.
		window.SetActive(false);

		// Dragged across the screen and back: a swipe, not a click.
		Mouse(cam, Vector3.forward * 10, new Vector3(-3, 0, 10), Vector3.forward * 10);
		Assert.False(window.activeSelf);
		Assert.False(MUI_Input.drag);

		// Released just over the next button.
		Mouse(cam, new Vector3(0.45f, 0, 10), new Vector3(0.55f, 0, 10));
		Assert.False(window.activeSelf);

		// A screen that takes the press away (as the map's ship list does) cancels the click.
		Input.SetMousePosition(cam.WorldToScreenPoint(button.transform.position));
		Input.SetMouseButton(0, true);
		Engine.RunFrame();
		// Clearing MUIObject between press and release takes the press away from the button.
		MUI_Input.MUIObject = null;
		Input.SetMouseButton(0, false);
		Engine.RunFrame();
		Assert.False(window.activeSelf);
	}

	static MUI_Fade MakeFade()
	{
		TextMesh hint = new GameObject("Hint").AddComponent<TextMesh>();
		// The hint TextMesh must be in place as MUI_Fade's text before the fade wakes.
		return MakeAsleep<MUI_Fade>("Fade", f => f.text = hint);
	}

	[Fact]
	public void ALoadSceneButtonFadesOutThenLoadsItsLevel()
	{
		// Starting from a known level gives the assertions a level name that must stay unchanged
		// until the fade ends.
		Application.LoadLevel("sea");
		MUI_Fade fade = MakeFade();
		Assert.False(fade.renderer.enabled);
		MUI_click_LoadScene_Fade button = MakeAsleep<MUI_click_LoadScene_Fade>("Back", b => { b.sceneName = "mainmenu"; b.fadeTime = 1f; });
		// One frame lets the fade and the button run their start-up code before the click.
		Engine.RunFrame();

		button.SendMessage("Click");
		Engine.Wait(0.5f);
		Assert.Equal("sea", Application.loadedLevelName);
		Assert.True(fade.renderer.enabled);
		// Halfway through a fadeTime of 1, the alpha should be near 0.5; the range allows for
		// frame steps.
		Assert.InRange(fade.renderer.material.color.a, 0.4f, 0.6f);

		// 0.5 + 0.52 = 1.02 seconds, just past fadeTime, so the load has happened.
		Engine.Wait(0.52f);
		Assert.Equal("mainmenu", Application.loadedLevelName);
	}

	[Fact]
	public void ALoadSceneButtonIgnoresASecondClickAndUnpauses()
	{
		Application.LoadLevel("sea");
		MakeFade();
		MUI_click_LoadScene_Fade button = MakeAsleep<MUI_click_LoadScene_Fade>("Back", b => { b.sceneName = "mainmenu"; b.fadeTime = 1f; });
		int loads = 0;
		Action<string> counted = level => loads++;
		// Counts every level load; removed in finally so the handler never outlives this test.
		Engine.LevelLoaded += counted;
		try
		{
			// A paused game: the click must still run its fade and set timeScale back to 1.
			Time.timeScale = 0f;
			button.SendMessage("Click");
			Engine.Wait(0.6f);
			// A second click during the fade must not start a second load, hence exactly one load
			// below.
			button.SendMessage("Click");
			Assert.Equal(1f, Time.timeScale);
			Engine.Wait(2f);
		}
		finally { Engine.LevelLoaded -= counted; }
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Assert.Equal(1, loads);
	}

	[Fact]
	public void AnAsyncLoadGoesThroughTheLoadingLevelAndCallsBackOnce()
	{
		// Moves to a known level first, with no loading scene involved.
		LoadingLevel.LoadLevel("ShipsBook", false);
		// The loading level's scene holds the LoadingLevel object.
		Action<string> scene = level => { if (level == LoadingLevel.levelLoading) new GameObject("Loading").AddComponent<LoadingLevel>(); };
		Engine.LevelLoaded += scene;
		Counter callback = new Counter();
		try
		{
			LoadingLevel.LoadLevel(LoadingLevel.levelGame, true, callback);
			// The async load stops at the loading level at once, before the callback runs.
			Assert.Equal("loading", Application.loadedLevelName);
			Assert.Equal(0, callback.calls);

			// Three frames are enough for the loading level to move on to levelGame, which the
			// assertions expect to be the sea scene.
			Engine.RunFrames(3);
		}
		finally { Engine.LevelLoaded -= scene; }
		Assert.Equal("sea", Application.loadedLevelName);
		Assert.Equal(1, callback.calls);
	}

	[Fact]
	public void ADirectLoadCallsBackAtOnceAndTheMainMenuShowsAnAd()
	{
		LoadingLevel.LoadLevel("sea", false);
		int ads = GameAdsController.fullScreenAdsShown;
		Counter callback = new Counter();

		// A direct load switches level and calls back during the call itself; entering the main
		// menu also counts one full-screen ad.
		LoadingLevel.LoadLevel("MainMenu", false, callback);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(1, callback.calls);
		Assert.Equal(ads + 1, GameAdsController.fullScreenAdsShown);

		// A loading level torn down later does not call it again.
		new GameObject("Loading").AddComponent<LoadingLevel>();
		Application.LoadLevel("sea");
		Assert.Equal(1, callback.calls);

		LoadingLevel.LoadLevel("ShipsBook", false);
		Assert.Equal(ads + 1, GameAdsController.fullScreenAdsShown);
		// A plain load to ShipsBook counts no ad, while this load to levelGame with the fourth
		// argument true counts one.
		LoadingLevel.LoadLevel(LoadingLevel.levelGame, false, null, true);
		Assert.Equal(ads + 2, GameAdsController.fullScreenAdsShown);
	}

	// The HUD's message: a text over a background, under the HUD.
	static Message MakeMessage()
	{
		GameObject hud = new GameObject("HUD");
		GameObject go = new GameObject("Message");
		// Kept inactive until text and background are wired, so Message wakes with both set.
		go.SetActive(false);
		go.transform.parent = hud.transform;
		go.AddComponent<MeshRenderer>();
		TextMesh text = new GameObject("Text").AddComponent<TextMesh>();
		GameObject bkg = new GameObject("Bkg");
		bkg.AddComponent<MUI_setup_Bkg>();
		// Chained assignment puts both the text and the background under the message, which sits
		// under HUD, giving the path HUD/Message/Text used later.
		text.transform.parent = bkg.transform.parent = go.transform;
		Message m = go.AddComponent<Message>();
		m.text = text;
		m.bkg = bkg;
		go.SetActive(true);
		return m;
	}

	[Fact]
	public void AMessageShowsItsTextAndHidesAfterItsDelay()
	{
		Player.NewGame();
		Message m = MakeMessage();
		Assert.False(m.text.gameObject.activeSelf);

		Message.Show("Land ho!", 2f);
		Engine.RunFrame();
		Assert.True(m.text.gameObject.activeSelf);
		Assert.True(m.bkg.activeSelf);
		Assert.Equal("Land ho!", m.text.text);
		// The background is expected to have been given a 16-vertex mesh by the time the text
		// shows.
		Assert.Equal(16, m.bkg.GetComponent<MeshFilter>().sharedMesh.vertices.Length);

		// 1.9 seconds is under the delay of 2, so the message is still up; 0.2 more passes it.
		Engine.Wait(1.9f);
		Assert.True(m.text.gameObject.activeSelf);
		Engine.Wait(0.2f);
		Assert.False(m.text.gameObject.activeSelf);
		Assert.False(m.bkg.activeSelf);
	}

	[Fact]
	public void ANewMessageRestartsTheDelayAndHideHidesAtOnce()
	{
		Player.NewGame();
		Message m = MakeMessage();
		Message.Show("First", 1f);
		Engine.Wait(0.8f);
		// The second Show comes 0.8 seconds in, and 0.8 more ends at 1.6, past the first delay of
		// 1; the message must still show because the delay restarted.
		Message.Show("Second", 1f);
		Engine.Wait(0.8f);
		Assert.Equal("Second", m.text.text);
		Assert.True(m.text.gameObject.activeSelf);
		// Shown again, the size is not scaled twice.
		Assert.Equal(MUI_data.scale, m.transform.localScale.x, 3);

		Message.Hide();
		Assert.False(m.text.gameObject.activeSelf);
		// Show without a delay must keep the message up, here for 60 seconds.
		Message.Show("Stays");
		Engine.Wait(60f);
		Assert.True(m.text.gameObject.activeSelf);
	}

	[Fact]
	public void PauseStopsAndRestartsGameTime()
	{
		GameObject hudButton = new GameObject("MapButton");
		// HideInPauseMode must know which object to hide before it wakes.
		MakeAsleep<HideInPauseMode>("HUD", h => h.objectToHide = hudButton);
		Pause pause = Make<Pause>("PauseWindow");
		Engine.RunFrame();

		pause.SendMessage("PauseOn");
		float time = Time.time;
		Engine.Wait(1f);
		// With time stopped, a second of frames leaves Time.time unchanged.
		Assert.Equal(time, Time.time);
		Assert.False(hudButton.activeSelf);

		pause.SendMessage("PauseOff");
		Engine.Wait(1f);
		// After resuming, one second of frames adds one second of game time, compared to 2
		// decimals.
		Assert.Equal(time + 1f, Time.time, 2);
		Assert.True(hudButton.activeSelf);
	}

	[Fact]
	public void PauseNeverStopsAMatchNorOutlivesItsScreen()
	{
		Pause pause = Make<Pause>("PauseWindow");
		pause.SendMessage("PauseOn");
		// Destroying the window while paused must give game time back, with timeScale 1 after the
		// next frame.
		UnityEngine.Object.Destroy(pause.gameObject);
		Engine.RunFrame();
		Assert.Equal(1f, Time.timeScale);

		Make<MultiplayerGame>();
		// With a MultiplayerGame present, PauseOn must leave time running.
		Make<Pause>("PauseWindow").SendMessage("PauseOn");
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void TheSeaFollowsTheQualitySetting()
	{
		Mesh lo = new Mesh(), hi = new Mesh();
		Material matLo = new Material(), matHi = new Material();
		GameObject sea = new GameObject("Sea");
		sea.AddComponent<MeshFilter>();
		sea.AddComponent<MeshRenderer>();
		GameObject specular = new GameObject("SeaSpecular");
		// All six fields are set before Quality wakes, so its first pass can choose a mesh and a
		// material.
		MakeAsleep<Quality>("Quality", q => { q.sea = sea; q.seaSpecular = specular; q.seaMeshLo = lo; q.seaMeshHi = hi; q.seaMatLo = matLo; q.seaMatHi = matHi; });
		Engine.RunFrame();
		// At the starting setting the sea uses the low mesh and low material, with specular off.
		Assert.Same(lo, sea.GetComponent<MeshFilter>().sharedMesh);
		Assert.Same(matLo, sea.renderer.sharedMaterial);
		Assert.False(specular.activeSelf);

		// At 0.7 the material and specular switch to high but the mesh stays low; the mesh changes
		// only at 1.
		MUI_data.SetFloat(eSlider.Quality, 0.7f);
		Engine.RunFrame();
		Assert.Same(lo, sea.GetComponent<MeshFilter>().sharedMesh);
		Assert.Same(matHi, sea.renderer.sharedMaterial);
		Assert.True(specular.activeSelf);

		MUI_data.SetFloat(eSlider.Quality, 1f);
		Engine.RunFrame();
		Assert.Same(hi, sea.GetComponent<MeshFilter>().sharedMesh);
		Assert.True(Quality.WaterWaves());
	}

	[Fact]
	public void ColourCorrectionFollowsItsSettings()
	{
		// The player's colour list is saved and replaced with an empty one, then restored in
		// finally, so no other test sees these values.
		System.Collections.Generic.List<float[]> saved = MUI_data.customColorSetup;
		MUI_data.customColorSetup = new System.Collections.Generic.List<float[]>();
		Weather.colorSetupMaterial = eColorSetupMaterial.day;
		try
		{
			Camera cam = new GameObject("GameCamera").AddComponent<Camera>();
			GameObject quad = new GameObject("Quad");
			quad.AddComponent<MeshRenderer>();
			ColorSetup setup = MakeAsleep<ColorSetup>("ColorSetup", c => { c.quad = quad; c.cam = cam; c.directPrefabs = new Material[0]; });
			// Two frames let ColorSetup set up its quad and the camera's render texture.
			Engine.RunFrames(2);
			Assert.True(quad.activeSelf);
			// At full resolution the render texture is 1280 wide, the height being 720 as the text
			// shows.
			Assert.Equal(1280, cam.targetTexture.width);
			Assert.Equal("1280x720", setup.GetResolutionText());

			// Below full resolution the slider maps into 0.5..0.8 of the screen.
			MUI_data.SetFloat(eSlider._ColorResolution, 0f);
			Engine.RunFrame();
			Assert.Equal(360, cam.targetTexture.height);
			Assert.Equal("640x360", setup.GetResolutionText());
			Assert.Equal(0.5f, MUI_Input.camera2ResolutionMul);

			// The player's own colour values replace the style's.
			MUI_data.Set(eCheck._ColorCustomSetup, true);
			// Only the tenth value, 1.2, is checked; it must reach the quad's material as
			// _saturation.
			MUI_data.customColorSetup.Add(new float[] { 0.3f, 0, 0, 0, 0, 0, 0, 0, 0, 1.2f, 1, 1, 1 });
			// Sent by hand so ColorSetup reads the new custom values.
			setup.SendMessage("OnChangedCustomSetup");
			Engine.RunFrame();
			Assert.Equal(1.2f, quad.renderer.material.GetFloat("_saturation"));

			// Switched off at full resolution: no correction, the camera draws straight to the screen.
			MUI_data.Set(eCheck._ColorCorrect, false);
			MUI_data.SetFloat(eSlider._ColorResolution, 1f);
			Engine.RunFrame();
			// Correction off and resolution at 1 together remove the quad and the render texture,
			// and the resolution multiplier is back to 1.
			Assert.False(quad.activeSelf);
			Assert.Null(cam.targetTexture);
			Assert.Equal(1f, MUI_Input.camera2ResolutionMul);
		}
		finally
		{
			MUI_data.customColorSetup = saved;
			Weather.colorSetupMaterial = eColorSetupMaterial._none_;
		}
	}

	[Fact]
	public void TheFpsCounterShowsTheRateAndRaisesTheAutoQuality()
	{
		Player.NewGame();
		TextMesh tm = new GameObject("FPS").AddComponent<TextMesh>();
		// The counter's TextMesh is set before it wakes.
		MakeAsleep<FPS_counter>("FPS_counter", f => f.tm = tm);
		// For the first 6.5 seconds the counter shows nothing.
		Engine.Wait(6.5f);
		Assert.Equal("", tm.text);
		Engine.Wait(1f);
		// A window of a second at 50 frames a second (the stand-in's frame), give or take the last frame.
		Assert.Matches("^FPS 5[01]$", tm.text);
		// Both script-quality sliders are expected to have been raised to 0.7.
		Assert.Equal(0.7f, MUI_data.GetFloat(eSlider.ScriptQuality), 3);
		Assert.Equal(0.7f, MUI_data.GetFloat(eSlider.ScriptQuality2), 3);

		// Without automatic quality it only counts.
		MUI_data.Set(eCheck.Script, false);
		// Three more seconds with eCheck.Script off must leave the quality at 0.7.
		Engine.Wait(3f);
		Assert.Equal(0.7f, MUI_data.GetFloat(eSlider.ScriptQuality), 3);
	}

	static GameObject Child(string name, GameObject parent)
	{
		GameObject c = new GameObject(name);
		c.transform.parent = parent.transform;
		return c;
	}

	/// <summary>
	/// The path is relative to o and may go several levels down, as in "ButtonClose/Text".
	/// </summary>
	static string Text(GameObject o, string path) { return o.transform.Find(path).GetComponent<TextMesh>().text; }

	static bool Shown(GameObject o, string path) { return o.transform.Find(path).gameObject.activeSelf; }

	static void Click(GameObject o, string path) { o.transform.Find(path).SendMessage("Click"); }

	static void Press(KeyCode key)
	{
		// The key is down for one frame; it is released without a frame, so the next frame sees it
		// up.
		Input.SetKey(key, true);
		Engine.RunFrame();
		Input.SetKey(key, false);
	}

	/// <summary>
	/// Any exception or error in the engine's log fails the test, warnings aside.
	/// </summary>
	static void NoErrors() { Assert.DoesNotContain(Debug.lines, l => l.Key == LogType.Exception || l.Key == LogType.Error); }

	// A Mission_UI of this file's scenes is gone with them.
	public override void Dispose()
	{
		base.Dispose();
		ResetStatics(typeof(Mission_UI));
	}

	// The sea scene on a mission: camera, helm, HUD and Mission_UI with its windows, the message box
	// (each of its buttons closes it, gives the HUD back and answers Mission_UI) and the info banner.
	static Mission_UI MakeMissionUI()
	{
		Player.NewGame();
		// Set to the value the mission scene is tested with; MakeSpeedButton sets the same.
		Player.area = 200;
		Make<CameraMovement>("Camera");
		Make<ShipControl>();
		GameObject hud = Make<IngameUI>("HUD").gameObject;
		GameObject go = new GameObject("Mission_UI");
		go.SetActive(false);
		Mission_UI ui = go.AddComponent<Mission_UI>();
		// Each name must match a public field of Mission_UI: GetField returns null for a missing
		// one and SetValue then throws.
		foreach (string f in new[] { "mapButton", "VictoryWindow", "DefeatWindow", "MultiplayerFinishMissionWindow", "MultiplayerLostShipsWindow",
			"MultiplayerWarningWindow", "timeLimitItem", "racingInfoItem", "racingScoreWindow", "racingScoreBkg" })
			typeof(Mission_UI).GetField(f).SetValue(ui, Child(f, go));
		GameObject box = ui.MessageBoxWindow = Child("MessageBox", go);
		Child("Text", box).AddComponent<TextMesh>();
		Child("Text_LeftAligned", box).AddComponent<TextMesh>();
		Child("Bkg", box).AddComponent<MUI_setup_Bkg>();
		// Eight buttons, each closing the box, showing the HUD again and sending OnClickMessageBox
		// plus its name with a trailing 2 or 3 trimmed, so Yes, Yes2 and Yes3 all reach
		// OnClickMessageBoxYes.
		foreach (string n in "Close Yes No Close2 Yes2 No2 Yes3 No3".Split(' '))
		{
			GameObject b = Child("Button" + n, box);
			MUI_click_ShowHideObjects close = b.AddComponent<MUI_click_ShowHideObjects>();
			(close.hide, close.show) = (new[] { box }, new[] { hud });
			MUI_Button answer = b.AddComponent<MUI_Button>();
			(answer.target, answer.function) = (go, "OnClickMessageBox" + n.TrimEnd('2', '3'));
			Child("Text", b).AddComponent<TextMesh>();
		}
		ui.IngameMessageWindow = Child("IngameMessage", go);
		Child("Text", Child("Anchor Upper_Center", ui.IngameMessageWindow)).AddComponent<TextMesh>();
		// Both windows start hidden, as Mission_UI's scene holds them.
		box.SetActive(false);
		ui.IngameMessageWindow.SetActive(false);
		ui.windowsToHide = new[] { hud };
		ui.chatLines = new TextMesh[0];
		GameObject shop = new GameObject("IAPShop");
		shop.SetActive(false);
		ui.iapShopScript = shop.AddComponent<GameIAPShop>();
		go.SetActive(true);
		// One frame after waking lets Mission_UI finish its start-up.
		Engine.RunFrame();
		return ui;
	}

	[Fact]
	public void AYesNoMessageBoxAnswersWhatThePlayerClickedOnce()
	{
		Mission_UI ui = MakeMissionUI();
		GameObject box = ui.MessageBoxWindow, hud = IngameUI.GetWindow();
		Counter answer = new Counter();
		// The second argument true asks for a Yes/No box: only the first Yes and No buttons show.
		Mission_UI.MessageBox("tDeleteSaveWarningInfo1", true, answer);
		Assert.True(box.activeSelf);
		Assert.False(hud.activeSelf);
		Assert.Equal(Trl.Get("tDeleteSaveWarningInfo1"), Text(box, "Text"));
		Assert.True(Shown(box, "ButtonYes") && Shown(box, "ButtonNo"));
		Assert.False(Shown(box, "ButtonClose") || Shown(box, "ButtonYes2") || Shown(box, "ButtonYes3"));

		Click(box, "ButtonNo");
		Assert.False(box.activeSelf);
		Assert.True(hud.activeSelf);
		Assert.Equal(1, answer.calls);
		// No answers false through the callback's first argument.
		Assert.Equal(false, answer.last);
		// A late second click answers nothing more.
		ui.SendMessage("OnClickMessageBoxYes");
		Assert.Equal(1, answer.calls);

		Mission_UI.MessageBox("tDeleteSaveWarningInfo1", true, answer);
		Click(box, "ButtonYes");
		Assert.Equal(2, answer.calls);
		Assert.Equal(true, answer.last);
		NoErrors();
	}

	[Fact]
	public void AnUntranslatedMessageBoxClosesOnItsCloseButton()
	{
		Mission_UI ui = MakeMissionUI();
		GameObject box = ui.MessageBoxWindow, hud = IngameUI.GetWindow();
		// No callback is given, so Close must just close the box; its label is the translated
		// tClose.
		Mission_UI.MessageBoxNoTranslate("Land ho!", false, null);
		Assert.Equal("Land ho!", Text(box, "Text"));
		Assert.Equal(Trl.Get("tClose"), Text(box, "ButtonClose/Text"));
		Assert.False(Shown(box, "ButtonYes") || Shown(box, "ButtonClose2"));
		Click(box, "ButtonClose");
		Assert.False(box.activeSelf);

		// Over the HUD: the second button set; Close answers as Yes does.
		Counter answer = new Counter();
		// With the last two arguments false the HUD stays visible and the second button set,
		// Close2, is used.
		Mission_UI.MessageBoxNoTranslate("Over the HUD", false, answer, false, false);
		Assert.True(hud.activeSelf);
		Assert.False(Shown(box, "ButtonClose"));
		Click(box, "ButtonClose2");
		Assert.False(box.activeSelf);
		Assert.Equal(true, answer.last);

		// A box that waits for an empty screen shows once the open window is gone.
		IngameUI.Hide();
		Mission_UI.MessageBoxNoTranslate("Later", false, null, true, true);
		Engine.Wait(1f);
		Assert.False(box.activeSelf);
		IngameUI.Show();
		Engine.Wait(0.25f);
		Assert.True(box.activeSelf);
		Assert.Equal("Later", Text(box, "Text"));
		NoErrors();
	}

	[Fact]
	public void TheInfoBannerHidesAfterItsTimeOrWhenSkipped()
	{
		Mission_UI ui = MakeMissionUI();
		GameObject banner = ui.IngameMessageWindow;
		Mission_UI.MessageInfo("Enemy sighted", 3f, false);
		Assert.True(banner.activeSelf);
		Assert.Equal("Enemy sighted", Text(banner, "Anchor Upper_Center/Text"));
		// With the third argument false, a click on the banner must not hide it; it goes after its
		// 3 seconds.
		ui.SendMessage("OnClickInfoMessage");
		Engine.Wait(2.9f);
		Assert.True(banner.activeSelf);
		Engine.Wait(0.2f);
		Assert.False(banner.activeSelf);

		// Without a time it stays until skipped or cleared.
		Mission_UI.MessageInfo("Skip me", 0f, true);
		Engine.Wait(60f);
		Assert.True(banner.activeSelf);
		ui.SendMessage("OnClickInfoMessage");
		Assert.False(banner.activeSelf);
		Mission_UI.MessageInfo("Stays", 0f, false);
		// Empty text hides the banner at once.
		Mission_UI.MessageInfo("", 0f, false);
		Assert.False(banner.activeSelf);
		NoErrors();
	}

	[Fact]
	public void ATimedHintShowsItsMessageBoxOnlyUpToItsLevel()
	{
		Mission_UI ui = MakeMissionUI();
		GameObject box = ui.MessageBoxWindow;
		// Builds the hint anew each call; it must fire after its 5 second delay, not before.
		Action hint = () => MakeAsleep<ShowMessaageBox>("Hint", h => { h.text = "tFreeCameraHelpKbd"; h.maxLevel = 2; h.delay = 5f; });
		hint();
		Engine.Wait(4.9f);
		Assert.False(box.activeSelf);
		Engine.Wait(0.2f);
		Assert.True(box.activeSelf);
		Assert.Equal(Trl.Get("tFreeCameraHelpKbd"), Text(box, "Text"));
		Click(box, "ButtonClose");

		// This experience takes the player past maxLevel 2, so a new hint must not show its box.
		Player.AddExperience(Player.ExpPerLevel(3));
		hint();
		Engine.Wait(6f);
		Assert.False(box.activeSelf);
		NoErrors();
	}

	[Fact]
	public void AProgressFadeShowsAHintThenTheTripAdThenLoadsItsLevel()
	{
		Player.NewGame();
		Application.LoadLevel("sea");
		MUI_Fade fade = MakeFade();
		MUI_click_LoadScene_Progress_Fade button = MakeAsleep<MUI_click_LoadScene_Progress_Fade>("ToPort", b => { b.sceneName = "ShipsBook"; b.fadeTime = 1f; });
		// Ads are allowed for this trip, so the load is expected to show one.
		Player.canShowAdsInCurrentTrip = true;
		int ads = GameAdsController.fullScreenAdsShown, hint = MUI_Fade.hint;
		Engine.RunFrame();

		button.SendMessage("Click");
		Assert.True(fade.text.gameObject.activeSelf);
		// The fade shows the next hint, the one after MUI_Fade.hint as it was before the click.
		Assert.Equal(ShowHint.GetHintText(hint + 1), fade.text.text);
		Engine.Wait(0.9f);
		// At 0.9 seconds the fade has not finished: the level and the ad count are unchanged; at
		// 1.01 both have moved on.
		Assert.Equal("sea", Application.loadedLevelName);
		Assert.Equal(ads, GameAdsController.fullScreenAdsShown);
		Engine.Wait(0.11f);
		Assert.Equal("ShipsBook", Application.loadedLevelName);
		Assert.Equal(ads + 1, GameAdsController.fullScreenAdsShown);
	}

	[Fact]
	public void AnAsyncProgressFadeOffTripGoesToTheLoadingLevelWithoutAnAdOrHint()
	{
		Player.NewGame();
		Application.LoadLevel("sea");
		MUI_Fade fade = MakeFade();
		MUI_click_LoadScene_Progress_Fade button = MakeAsleep<MUI_click_LoadScene_Progress_Fade>("ToPort",
			b => { b.sceneName = "ShipsBook"; b.async = true; b.showLoadingText = false; });
		int ads = GameAdsController.fullScreenAdsShown;
		button.SendMessage("Click");
		Assert.False(fade.text.gameObject.activeSelf);
		Engine.Wait(1f);
		Assert.Equal(LoadingLevel.levelLoading, Application.loadedLevelName);
		// The trip flag is not set here, so no ad is counted.
		Assert.Equal(ads, GameAdsController.fullScreenAdsShown);
	}

	// The HUD's speed button (its icon shows the speed) with the pause button beside it, at sea.
	static TimeManager MakeSpeedButton()
	{
		// LockGameInput's statics are reset each time this runs, so every call starts from their
		// initial values.
		ResetStatics(typeof(LockGameInput));
		Player.NewGame();
		Player.area = 200;
		// The speed button's messages need the HUD message box.
		MakeMessage();
		GameObject pause = new GameObject("PauseButton", typeof(MeshRenderer));
		GameObject go = new GameObject("SpeedButton");
		go.SetActive(false);
		go.AddComponent<MeshRenderer>();
		TimeManager tm = go.AddComponent<TimeManager>();
		(tm.x1, tm.x2, tm.pauseOn, tm.pauseOff, tm.pauseButton) = (new Material(), new Material(), new Material(), new Material(), pause);
		// With no target set, Click reaches MUI_Button, which calls ChangeTime.
		go.AddComponent<MUI_Button>().function = "ChangeTime";
		go.SetActive(true);
		Engine.RunFrame();
		return tm;
	}

	[Fact]
	public void TheSpeedButtonAndKeySwitchBetweenOneAndThreeTimes()
	{
		TimeManager tm = MakeSpeedButton();
		Assert.Equal(1f, Time.timeScale);
		Assert.Same(tm.x1, tm.renderer.sharedMaterial);

		tm.SendMessage("Click");
		Assert.Equal(3f, Time.timeScale);
		Assert.Same(tm.x2, tm.renderer.sharedMaterial);
		TextMesh message = GameObject.Find("HUD/Message/Text").GetComponent<TextMesh>();
		Assert.Equal(Trl.GetFormat("tTimeX", "3"), message.text);
		// A second of frames is three of game time.
		float time = Time.time;
		// At 3 times speed 50 frames, one second at the engine's rate, add 3 seconds of game time.
		Engine.RunFrames(50);
		Assert.Equal(time + 3f, Time.time, 2);

		// The T key toggles the speed as the button does, back to 1.
		Press(KeyCode.T);
		Assert.Equal(1f, Time.timeScale);
		Assert.Same(tm.x1, tm.renderer.sharedMaterial);
		Assert.Equal(Trl.GetFormat("tTimeX", "1"), message.text);
		NoErrors();
	}

	[Fact]
	public void PauseKeepsTheSpeedToResumeAndThePauseWindowHoldsAgainstTheKeys()
	{
		TimeManager tm = MakeSpeedButton();
		GameObject pauseButton = tm.pauseButton;
		tm.SendMessage("Click");
		// Pausing keeps the 3 times icon on the speed button, and the next P resumes at 3.
		Press(KeyCode.P);
		Assert.Equal(0f, Time.timeScale);
		Assert.Same(tm.pauseOn, pauseButton.renderer.sharedMaterial);
		Assert.Same(tm.x2, tm.renderer.sharedMaterial);
		Press(KeyCode.P);
		Assert.Equal(3f, Time.timeScale);
		Assert.Same(tm.pauseOff, pauseButton.renderer.sharedMaterial);

		// The pause window locks the keys while it is open.
		GameObject window = new GameObject("PauseWindow");
		window.AddComponent<LockGameInput>();
		window.AddComponent<Pause>().SendMessage("PauseOn");
		// While the pause window holds LockGameInput, neither key changes timeScale, which stays
		// at 0.
		Press(KeyCode.T);
		Press(KeyCode.P);
		Assert.Equal(0f, Time.timeScale);
		window.SendMessage("PauseOff");
		window.SetActive(false);
		// Once PauseOff has run and the window is inactive, the T key acts again; the test expects
		// 3.
		Press(KeyCode.T);
		Assert.Equal(3f, Time.timeScale);

		// In a match the keys do nothing and a new speed button goes.
		Make<MultiplayerGame>();
		// In a match, neither key changes the speed.
		Press(KeyCode.T);
		Press(KeyCode.P);
		Assert.Equal(3f, Time.timeScale);
		// A destroyed component converts to false in Unity, so the speed button made during a
		// match must have removed itself.
		Assert.False(MakeSpeedButton());
		NoErrors();
	}
}
