using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs D1-D3, D15, D16: the scene w10s (a 20 x 12 terrain, a block wall at x 10 from z 3 to the
// map's far edge, area state 1 over x >= 13, z >= 6, a road (18,1)-(10,1)-(2,1), a fence collider
// at x 1.5..2.5), the local hero 10001 and remote actors of the bare actor w10h. Lua globals start
// with w10.
public class WorldTests
{
	const string Rec =
		"w10ev = {}\n" +
		"w10wrap = w10wrap or {}\n" +
		// Records an event (wrapping whatever function it already maps to) as 'name arg arg ...'.
		"function w10hook(ev, fn)\n" +
		"  if _G[fn] ~= nil and _G[fn] == w10wrap[fn] then return end\n" +
		"  local prev = _G[fn]\n" +
		"  local f = function(...)\n" +
		"    local e = { ev }\n" +
		"    for i = 1, select('#', ...) do e[#e + 1] = tostring((select(i, ...))) end\n" +
		"    w10ev[#w10ev + 1] = table.concat(e, ' ')\n" +
		"    if prev then return prev(...) end\n" +
		"  end\n" +
		"  w10wrap[fn] = f\n" +
		"  _G[fn] = f\n" +
		"end\n" +
		"function w10events(name)\n" +
		"  local t = {}\n" +
		"  for _, e in ipairs(w10ev) do if e == name or e:sub(1, #name + 1) == name .. ' ' then t[#t + 1] = e end end\n" +
		"  return table.concat(t, '\\n')\n" +
		"end\n" +
		"function w10path()\n" +
		"  local t = {}\n" +
		"  for _, p in ipairs(System.getPathList() or {}) do t[#t + 1] = p.x .. ',' .. p.y end\n" +
		"  return table.concat(t, ' ')\n" +
		"end\n";

	static void Setup(params string[] events)
	{
		Harness.Boot();
		if (Harness.Lua("return w10hook") == null) Harness.Lua(Rec);
		foreach (string e in events) {
			string fn;
			if (!baselogic.sGlobalEvents.TryGetValue(e, out fn)) {
				Harness.Lua("System.setGlobalEvent('" + e + "', '" + e + "')");
				fn = e;
			}
			Harness.Lua("w10hook('" + e + "', '" + fn + "')");
		}
		Harness.Lua("w10ev = {}");
	}

	static List<string[]> Events(string name)
	{
		string s = (string)Harness.Lua("return w10events('" + name + "')");
		return s.Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(e => e.Split(' ')).ToList();
	}

	static double Num(string s)
	{
		return double.Parse(s, CultureInfo.InvariantCulture);
	}

	static void LoadScene(string res = "w10s")
	{
		Harness.Lua("System.createScene('" + res + "', 101)");
		Assert.True(Harness.Frames(() => Convert.ToDouble(Harness.Lua("return System.getLoadPercent()")) >= 1, 200));
	}

	// An actor of w10h through System.createActorAsync, as the scripts create one; waits for it.
	static GameObject Actor(string type, long id, float x, float z)
	{
		// The first scene's UI camera carries the AudioListener that the hero turns off.
		if (baselogic.mUICamera.GetComponent<AudioListener>() == null) baselogic.mUICamera.AddComponent<AudioListener>();
		Harness.Lua(string.Format(CultureInfo.InvariantCulture,
			"System.createActorAsync('{0}', {1}, 'player', 'w10h', '', '', '', {2}, {3}, 0, 1, false, 6, nil, 1, 1, 1, nil, nil, nil, nil)",
			type, id, x, z));
		Assert.True(Harness.Frames(() => baselogic.getActorObject(id) != null, 100));
		return baselogic.getActorObject(id);
	}

	static void LogIn()
	{
		int n = Harness.Game.Received.Count;
		Harness.Lua("System.login(serverIP, serverPort, 'w10acc', '1', 'w10')");
		Assert.True(Harness.Frames(() => Harness.Game.Received.Skip(n).Any(p => p.id == 1), 3000));
	}

	// (id, state, x, y) of the move protocols that reached the server after the first n.
	static List<(int id, int state, int x, int y)> Moves(int n)
	{
		var list = new List<(int, int, int, int)>();
		foreach (var p in Harness.Game.Received.Skip(n)) {
			if (p.id == 15) list.Add((15, -1, BitConverter.ToUInt16(p.body, 0), BitConverter.ToUInt16(p.body, 2)));
			if (p.id == 19) list.Add((19, p.body[8], BitConverter.ToUInt16(p.body, 9), BitConverter.ToUInt16(p.body, 11)));
		}
		return list;
	}

	// D1: the scene's bundles and block map load; the size and blocks read back; night, skybox,
	// cameras and clearScene.
	[Fact]
	public void SceneLoadsAndReadsBack()
	{
		Setup();
		LoadScene();
		GameObject scene = GameObject.Find("curscene");
		Assert.Equal("scene", scene.tag);
		Assert.Equal("w10s_sky", RenderSettings.skybox.name);
		Assert.True(RenderSettings.fog);
		Assert.Equal(60f, RenderSettings.fogEndDistance);
		Assert.Single(LightmapSettings.lightmaps);
		Assert.Equal("20 12", Harness.Lua("local x, z = System.getSceneSize() return x .. ' ' .. z"));
		// The depth is the terrain's z size (20 x 12), not its height (5).
		string blocks = (string)Harness.Lua("local b, x, z = System.getBlockData() return b .. ' ' .. x .. ' ' .. z");
		Assert.Equal(240 + 6, blocks.Length);
		Assert.EndsWith(" 20 12", blocks);
		Assert.Equal('1', blocks[3 * 20 + 10]);

		Harness.Lua("System.switchNight(true, 4, 4)");
		Assert.Equal("w10s_night", RenderSettings.skybox.name);
		Assert.False(RenderSettings.fog);
		Assert.False(scene.transform.FindChild("static").gameObject.activeSelf);
		Assert.True(Harness.Frames(() => scene.transform.FindChild("mirror") != null, 30));
		Harness.Lua("System.switchNight(false, 4, 4)");
		Assert.Equal("w10s_sky", RenderSettings.skybox.name);
		Assert.True(scene.transform.FindChild("particle").gameObject.activeSelf);
		Harness.Frames(() => false, 1);
		Assert.Null(scene.transform.FindChild("mirror"));
		Harness.Lua("System.setSkybox('')");
		Assert.Null(RenderSettings.skybox);
		Harness.Lua("System.setSkybox('base_nightbox')");
		Assert.Equal("w10s_night", RenderSettings.skybox.name);

		Harness.Lua("System.setCameraEnable('cgCamera')");
		Assert.True(baselogic.mCGCamera.activeSelf);
		Assert.False(baselogic.mCamera.activeSelf);
		Assert.False(baselogic.mUICamera.GetComponent<Camera>().enabled);
		Harness.Lua("System.setCameraEnable('MainCamera')");
		Assert.True(baselogic.mCamera.activeSelf);
		Assert.False(baselogic.mCGCamera.activeSelf);
		Assert.True(baselogic.mUICamera.GetComponent<Camera>().enabled);

		GameObject actor = Actor("remote", 10009, 3, 3);
		Harness.Lua("System.clearScene(101)");
		Harness.Frames(() => false, 1);
		Assert.True(actor == null);
		Assert.Null(baselogic.getActorObject(10009));
	}

	// D1: on a terrain raised to y 2 the night mirror stands on the terrain (its sampled height plus
	// the terrain's y), not at the bare sampled height.
	[Fact]
	public void NightMirrorStandsOnARaisedTerrain()
	{
		Setup();
		LoadScene();
		Transform terrain = baselogic.terrain.transform;
		Vector3 was = terrain.position;
		try {
			terrain.position = new Vector3(0, 2, 0);
			Harness.Lua("System.switchNight(true, 4, 4)");
			Transform scene = GameObject.Find("curscene").transform;
			Assert.True(Harness.Frames(() => scene.FindChild("mirror") != null, 30));
			Assert.Equal(2 + baselogic.terrain.SampleHeight(new Vector3(4, 0, 4)), scene.FindChild("mirror").position.y);
		} finally {
			Harness.Lua("System.switchNight(false, 4, 4)");
			terrain.position = was;
			Harness.Frames(() => false, 1);
		}
	}

	// D2: moveTarget finds the path around the wall, on the map and through the gap; the hero
	// walks it, the server gets 15 and 19, Lua gets onMoving and onStop (with the area state);
	// stop, freezing and unFreezing.
	[Fact]
	public void HeroWalksThePathAroundTheWall()
	{
		Setup("onMoving", "onStop");
		LogIn();
		LoadScene();
		GameObject hero = Actor("local", 10001, 5, 8);
		int n = Harness.Game.Received.Count;
		Assert.Equal("15 8", Harness.Lua("local x, z = System.moveTarget(15, 8) return x .. ' ' .. z"));
		var path = ((string)Harness.Lua("return w10path()")).Split(' ')
			.Select(p => p.Split(',')).Select(p => (x: Num(p[0]), z: Num(p[1]))).ToList();
		Assert.All(path, p => { Assert.InRange(p.x, 0, 19); Assert.InRange(p.z, 0, 11); });
		Assert.Contains(path, p => p.x == 10 && p.z < 3);
		Assert.Equal((15.0, 8.0), path.Last());

		Assert.True(Harness.Frames(() => Events("onStop").Count > 0, 600));
		Assert.Equal(new Vector3(15, 0, 8), hero.transform.position);
		Assert.Equal(new[] { "onStop", "15", "8", "1" }, Events("onStop")[0]);
		Assert.True(Events("onMoving").Count > 10);
		Assert.Null(Harness.Lua("return System.getPathList()"));
		Assert.True(Harness.Frames(() => Moves(n).LastOrDefault().state == 1, 3000));
		var moves = Moves(n);
		Assert.Contains(moves, m => m.id == 15);
		Assert.Contains(moves, m => m.id == 19 && m.state == 2);
		Assert.Equal((19, 1, 1500, 800), moves.Last());

		// stop halts the walk where it is
		Harness.Lua("w10ev = {} System.moveTarget(5, 8)");
		Harness.Frames(() => false, 5);
		Harness.Lua("System.stop(10001)");
		Vector3 at = hero.transform.position;
		Assert.Single(Events("onStop"));
		Harness.Frames(() => false, 5);
		Assert.Equal(at, hero.transform.position);
		Assert.Equal("", Harness.Lua("return w10path()"));

		// a frozen hero takes no target until unfrozen
		Harness.Lua("System.freezing()");
		Assert.Equal("5 8", Harness.Lua("local x, z = System.moveTarget(5, 8) return x .. ' ' .. z"));
		Harness.Frames(() => false, 5);
		Assert.Equal(at, hero.transform.position);
		Harness.Lua("System.unFreezing()");
		Harness.Lua("System.moveTarget(5, 8)");
		Harness.Frames(() => false, 5);
		Assert.NotEqual(at, hero.transform.position);
		Harness.Lua("System.stop(10001)");
	}

	// Past 15 cells the path goes by the road data: from (16, 8) to (1, 10) it passes the road
	// node (10, 1) below the wall, which the grid search alone would cut past at (10, 2).
	[Fact]
	public void FarTargetGoesByTheRoad()
	{
		Setup();
		LoadScene();
		Actor("local", 10001, 16, 8);
		Assert.Equal("1 10", Harness.Lua("local x, z = System.moveTarget(1, 10) return x .. ' ' .. z"));
		string[] path = ((string)Harness.Lua("return w10path()")).Split(' ');
		Assert.Contains("10,1", path);
		Assert.Equal("1,10", path.Last());
		Harness.Lua("System.stop(10001)");
	}

	// A far target with no road node nearer to the start than itself (scene x21b: a wall at x 8
	// with a gap at z 3, a road only at the far corner) is found by the grid search.
	[Fact]
	public void FarTargetWithNoRoadEndTakesTheGrid()
	{
		Setup();
		LoadScene("x21b");
		Actor("local", 10001, 0, 0);
		Harness.Lua("System.moveTarget(17, 0)");
		string[] path = ((string)Harness.Lua("return w10path()")).Split(' ');
		Assert.Contains("8,3", path);
		Assert.Equal("17,0", path.Last());
		Harness.Lua("System.stop(10001)");
	}

	// D3: dragging the pad left walks the hero left until the fence stops it; the drag's end stops
	// it; with the pad off a drag does nothing.
	[Fact]
	public void PadDragMovesTheHeroUntilACollider()
	{
		Setup("onMoving", "onStop", "onMoveByPad", "onPressPadDown");
		LogIn();
		LoadScene();
		GameObject hero = Actor("local", 10001, 5, 8);
		Harness.SceneFrame();
		GameObject padObj = windowfunction.getWindowObject("sceneframe/sceneframe/pad");
		Harness.Frames(() => false, 1);
		int n = Harness.Game.Received.Count;

		UICamera.Drag(padObj, new Vector2(-40, 0));
		Harness.Frames(() => false, 8);
		Assert.Single(Events("onPressPadDown"));
		Assert.NotEmpty(Events("onMoveByPad"));
		Assert.InRange(hero.transform.position.x, 3f, 4.5f);
		Assert.Equal(8f, hero.transform.position.z, 3);
		Harness.Frames(() => false, 20);
		Assert.InRange(hero.transform.position.x, 2.49f, 2.6f);
		UICamera.DragEnd(padObj);
		Assert.Single(Events("onStop"));
		Assert.True(Harness.Frames(() => Moves(n).LastOrDefault().state == 1, 3000));
		var moves = Moves(n);
		Assert.Contains(moves, m => m.id == 15);
		Assert.Contains(moves, m => m.id == 19 && m.state == 2);

		Harness.Lua("System.setPadState(false)");
		Assert.False(padObj.GetComponent<Collider>().enabled);
		Vector3 at = hero.transform.position;
		UICamera.Drag(padObj, new Vector2(40, 0));
		Harness.Frames(() => false, 5);
		UICamera.DragEnd(padObj);
		Assert.Equal(at, hero.transform.position);
		Harness.Lua("System.setPadState(true)");
		Assert.True(padObj.GetComponent<Collider>().enabled);
	}

	// D15: a touch over an actor's collider gives its id, over nothing 0; a pinch changes
	// CamLength within 10..20 and the camera follows at that length.
	[Fact]
	public void TouchPicksTheActorAndPinchZooms()
	{
		Setup("onTouchEntity", "onTouchBegin", "onTouchEnd");
		LoadScene();
		Harness.Lua("System.setCameraEnable('MainCamera')");
		GameObject hero = Actor("local", 10001, 8, 10);
		GameObject other = Actor("remote", 10002, 8, 6);
		Harness.Frames(() => false, 1);
		Vector3 sp = baselogic.GetMainCamera().WorldToScreenPoint(other.transform.position + Vector3.up);
		foreach (Vector2 at in new[] { new Vector2(sp.x, sp.y), new Vector2(5, 5) }) {
			Input.SetTouches(new Touch(at, TouchPhase.Began));
			Harness.Frames(() => false, 1);
			Input.SetTouches();
			Harness.Frames(() => false, 1);
		}
		Assert.Equal(new[] { "10002", "0" }, Events("onTouchEntity").Select(e => e[1]));
		Assert.Equal(2, Events("onTouchEnd").Count);

		localactor.CamLength = 15f;
		float[] lengths = new float[3];
		int i = 0;
		foreach (float spread in new[] { 300f, 350f, 450f, 100f }) {
			Input.SetTouches(new Touch(new Vector2(100, 300), TouchPhase.Moved), new Touch(new Vector2(100 + spread, 300), TouchPhase.Moved));
			Harness.Frames(() => false, 1);
			if (spread != 300f) lengths[i++] = localactor.CamLength;
		}
		Input.SetTouches();
		Harness.Frames(() => false, 1);
		Assert.Equal(new[] { 10f, 10f, 20f }, lengths);
		Vector3 head = hero.transform.position + new Vector3(0, localactor.actorHeight, 0);
		Assert.Equal(20f, (baselogic.mCamera.transform.position - head).magnitude, 3);
		localactor.CamLength = 16.5f;
	}

	// D16: both shakes move their camera over the shake's time and put it back; the demo camera's
	// animator is paused meanwhile. Then the animation event's shake.
	[Fact]
	public void CameraShakesAndComesBack()
	{
		Setup();
		// No hero: its follow would put the main camera back each step.
		Harness.Lua("System.clearScene(0)");
		Harness.Frames(() => false, 1);
		Animator anim = baselogic.mCGCamera.GetComponent<Animator>() ?? baselogic.mCGCamera.AddComponent<Animator>();
		foreach (string call in new[] { "mainCameraShake", "demoCameraShake" }) {
			Transform cam = (call == "mainCameraShake" ? baselogic.mCamera : baselogic.mCGCamera).transform;
			Vector3 origin = cam.position;
			Harness.Lua("System." + call + "(0.5, 20, 0.3)");
			bool moved = false;
			bool paused = true;
			Harness.Frames(() => {
				moved |= cam.position != origin;
				paused &= call == "mainCameraShake" || !anim.enabled;
				return false;
			}, 6);
			Assert.True(moved);
			Assert.True(paused);
			Harness.Frames(() => false, 10);
			Assert.Equal(origin, cam.position);
			Assert.True(anim.enabled);
		}

		// An actor's animation event shakeCamera drifts the main camera; the hero's follow puts it back.
		LoadScene();
		Actor("local", 10001, 8, 10);
		GameObject other = Actor("remote", 10002, 8, 6);
		Harness.Frames(() => false, 1);
		Vector3 at = baselogic.mCamera.transform.position;
		other.SendMessage("shakeCamera", 0.2f);
		Harness.Frames(() => false, 2);
		Assert.NotEqual(at, baselogic.mCamera.transform.position);
		Harness.Frames(() => false, 8);
		Assert.Equal(at, baselogic.mCamera.transform.position);
	}
}
