using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using Xunit;

// Jobs D12, D13, D17, D18 (issue 12): effects, overhead UI and damage numbers, display quality,
// sound. Globals, content, windows and entity ids of this file start with w12 / 12xxx. The actor
// w12a is a skeleton with slots and no parts; the shared scene frame (Harness.SceneFrame) gives the
// name list the overhead widgets hang under.
public class EffectTests
{
	const long Actor = 12001;

	static EffectTests()
	{
		Harness.Boot();
		Harness.Lua(
			"w12_loaded = {}\n" +
			"function w12_onload(id) w12_loaded[id] = true end\n" +
			"function w12_uicb(...) w12_ui = { ... } end\n" +
			"local old = setShowLevelCallBack\n" +
			"function setShowLevelCallBack(show) w12_show = show; if old then old(show) end end\n");
	}

	// The name list window and the actor 12001 (a remote npc at (2, 3)), each made when missing.
	static void World()
	{
		Harness.SceneFrame();
		if (baselogic.getActor(Actor) == null) {
			Harness.Lua("w12_loaded[12001] = nil System.createActorAsync('remote', 12001, 'npc', 'w12a', nil, nil, nil, 2, 3, 0, 1, false, 5, 'w12name', 1, 1, 1, nil, nil, nil, 'w12_onload')");
			Assert.True(Harness.Frames(() => Harness.Lua("return w12_loaded[12001]") != null, 100));
		}
	}

	// Runs body with a scene present: the one loaded (D1) or, when none is, a bare stand-in for
	// it (curscene with a terrain at height 0.25) that is removed afterwards.
	static void WithScene(Action body)
	{
		GameObject own = null;
		if (baselogic.curscene == null) {
			own = new GameObject("curscene");
			GameObject ground = new GameObject("w12terrain");
			ground.transform.parent = own.transform;
			ground.transform.position = new Vector3(0, 0.25f, 0);
			baselogic.curscene = own;
			baselogic.terrain = ground.AddComponent<Terrain>();
		}
		try {
			body();
		} finally {
			if (own != null) {
				UnityEngine.Object.DestroyImmediate(own);
				baselogic.curscene = null;
				baselogic.terrain = null;
			}
		}
	}

	static void Wait(float seconds)
	{
		float end = Time.time + seconds;
		Harness.Frames(() => Time.time >= end, (int)(seconds * 40) + 10);
	}

	static Transform NameList
	{
		get { return localactor.mUIParent.transform; }
	}

	// The newest child of that name under the name list.
	static GameObject Newest(string name)
	{
		for (int i = NameList.childCount - 1; i >= 0; i--)
			if (NameList.GetChild(i).name == name)
				return NameList.GetChild(i).gameObject;
		return null;
	}

	static Texture ParticleTexture(GameObject effect)
	{
		return effect.GetComponentInChildren<ParticleSystem>().renderer.sharedMaterial.mainTexture;
	}

	static string SettingsFile
	{
		get { return Application.persistentDataPath + "/soundSetting.xml"; }
	}

	// The value of that type in soundSetting.xml; a value given is written there first.
	static string Setting(string type, string value = null)
	{
		XmlDocument doc = new XmlDocument();
		doc.Load(SettingsFile);
		XmlNode node = doc.SelectSingleNode("Employees/employee[@type='" + type + "']/volumeValue");
		if (value != null) {
			node.InnerText = value;
			doc.Save(SettingsFile);
		}
		return node.InnerText;
	}

	// D12: actor, buff, scene, scene-ex and UI effects land on their slots, textured unless
	// isComplete, with their sound; timed ones stop at their time and are destroyed 2 s later.
	[Fact]
	public void EffectsArePlacedOnTheirSlotsAndTimed()
	{
		World();
		WithScene(() => {
			Harness.Lua("System.preloadEffect('w12p')\n" +
				"System.createActorEffect(12001, 'slot_eff', 'w12e', 1)\n" +
				"System.createActorBuffEffect(12001, 'buff', 'w12c')\n" +
				"System.createSceneEffect(12001, 'slot_eff', 'w12e', 1)\n" +
				"System.createSceneEffectEx('w12x', 4, 5, 'w12p', 1, 0.5)\n" +
				"System.createUIEffect('w12ui', 'sceneframe/sceneframe', 'w12e', 1, 'w12_uicb', 'a', 7)");
			Assert.True(Harness.Frames(() => Harness.Lua("return w12_ui and #w12_ui") != null, 200));
			Assert.Equal("a 7", Harness.Lua("return w12_ui[1] .. ' ' .. w12_ui[2]"));

			Transform slot = GameObject.Find("12001/slot_eff").transform;
			GameObject actorEff = GameObject.Find("12001/slot_eff/w12e/w12e");
			Assert.Equal(slot.position, actorEff.transform.position);
			Assert.Equal("w12tex", ParticleTexture(actorEff).name);
			Assert.Equal("w12snd", actorEff.GetComponent<AudioSource>().clip.name);
			GameObject buff = GameObject.Find("12001/slot_buff/w12c/w12c");
			Assert.Null(ParticleTexture(buff));
			GameObject sceneEff = baselogic.curscene.transform.FindChild("w12e").gameObject;
			Assert.Equal(slot.position, sceneEff.transform.position);
			GameObject sceneEx = baselogic.curscene.transform.FindChild("w12p").gameObject;
			Assert.Equal(new Vector3(4, 0.5f + baselogic.terrain.GetPosition().y, 5), sceneEx.transform.position);
			GameObject uiEff = GameObject.Find("sceneframe/sceneframe/w12ui/w12ui");
			Assert.NotNull(uiEff);

			Wait(1.1f);
			Assert.False(actorEff.GetComponentInChildren<ParticleSystem>().isPlaying);
			Assert.True(buff.GetComponentInChildren<ParticleSystem>().isPlaying);
			Assert.True(actorEff != null && sceneEff != null);
			Wait(2f);
			Assert.True(actorEff == null && sceneEff == null && sceneEx == null && uiEff == null);
			Assert.NotNull(GameObject.Find("12001/slot_eff/w12e"));
			Wait(1f);
			Assert.Null(GameObject.Find("12001/slot_eff/w12e"));
			Assert.Null(GameObject.Find("sceneframe/sceneframe/w12ui"));

			Harness.Lua("System.destroyBuffEffect(12001, 'buff', 'w12c')");
			Assert.True(buff == null);
		});
	}

	// D12 rules: one request loads at a time and requests are served in order, a priority one
	// right behind the one loading; a request whose texture is missing is dropped alone; a UI
	// effect on a missing window is a Lua error; an actor effect on a missing slot is ignored.
	[Fact]
	public void EffectRequestsAreServedInOrder()
	{
		World();
		WithScene(() => {
			List<string> served = new List<string>();
			List<GameObject> made = new List<GameObject>();
			Func<string, baselogic.effShowType, bool> request = (name, type) => {
				baselogic.createSceneEffect(null, Vector3.zero, Quaternion.identity, Vector3.zero, name, 0.5f, type, go => { served.Add(go.name); made.Add(go); });
				return true;
			};
			request("w12q", baselogic.effShowType.DontDeal);
			request("w12e", baselogic.effShowType.DontDeal);
			request("w12c", baselogic.effShowType.Priority);
			Assert.Empty(served);
			Assert.True(Harness.Frames(() => served.Count == 3, 200));
			Assert.Equal(new[] { "w12q", "w12c", "w12e" }, served);

			served.Clear();
			request("w12m", baselogic.effShowType.DontDeal);
			request("w12c", baselogic.effShowType.DontDeal);
			Assert.True(Harness.Frames(() => baselogic.effectQueue.Count == 0, 200));
			Assert.Equal(new[] { "w12c" }, served);

			Assert.Equal(false, Harness.Lua("return (pcall(System.createUIEffect, 'w12ui2', 'w12nowindow', 'w12c', 1))"));
			Harness.Lua("System.createActorEffect(12001, 'slot_none', 'w12c', 1)");
			Assert.Empty(baselogic.effectQueue);
			// Not left in a loaded scene for the next test to find.
			made.ForEach(UnityEngine.Object.DestroyImmediate);
		});
	}

	// D12 rules: a request whose effect info is missing is dropped alone; the next one is served.
	[Fact]
	public void AMissingEffectDropsOnlyItsOwnRequest()
	{
		World();
		Transform slot = GameObject.Find("12001/slot_eff").transform;
		try {
			Harness.Lua("System.createActorEffect(12001, 'slot_eff', 'w12nosuchfx', 1) System.createActorEffect(12001, 'slot_eff', 'w12e', 1)");
			Assert.True(Harness.Frames(() => slot.FindChild("w12e/w12e") != null, 200), "the good effect after the missing one appears");
		} finally {
			// A queue left stuck would hold up the other tests' effects.
			baselogic.effectQueue.Clear();
			foreach (string name in new[] { "w12nosuchfx", "w12e" })
				if (slot.FindChild(name) != null)
					UnityEngine.Object.DestroyImmediate(slot.FindChild(name).gameObject);
		}
	}

	// D13: the name label from the pool, relation and realm icons; titles stacked by priority
	// above it with the union title first, its cross-rank icon; titles taken down restack.
	[Fact]
	public void NamesAndTitlesHangOverTheActor()
	{
		World();
		Harness.Lua("System.hangName(12001, 'W12/nLord', 1, 0, 0, '3', 'w12rel')\n" +
			"System.hangTitle(12001, 'w12hi', 5, nil, 'High', 0, 1, 0)\n" +
			"System.hangTitle(12001, 'w12lo', 2, nil, 'Low', 'pt')\n" +
			"System.hangTitle(12001, 'w12ic', 9, 'ui1:ui1')\n" +
			"System.hangUnionTitle(12001, 'Guild', 'Elder', 'w12rank')");
		Transform name = NameList.FindChild("12001_name");
		Assert.Equal("W12\nLord", name.GetComponent<UILabel>().text);
		Assert.Equal(new Color(1, 0, 0, 1), name.GetComponent<UILabel>().color);
		Assert.Equal("w12rel", name.FindChild("12001_sign").GetComponent<UISprite>().spriteName);
		Assert.Equal("jingjie03", name.FindChild("12001_blood").GetComponent<UISprite>().spriteName);
		Harness.Frames(() => false, 2);
		Assert.True(name.gameObject.activeSelf);

		Transform hi = name.FindChild("w12hi"), lo = name.FindChild("w12lo"), ic = name.FindChild("w12ic"), union = name.FindChild("Label");
		Assert.Equal(new Color(0, 1, 0, 1), hi.GetComponent<UILabel>().color);
		Assert.Same(baselogic.mPTFont, lo.GetComponent<UILabel>().bitmapFont);
		Assert.Equal("ui1", ic.GetComponent<UISprite>().spriteName);
		Assert.Equal("Guild Elder", union.GetComponent<UILabel>().text);
		Assert.Equal(new Color(0, 0.75f, 1), union.GetComponent<UILabel>().color);
		Assert.Equal("w12rank", union.FindChild("12001_crossRank").GetComponent<UISprite>().spriteName);
		float yUnion = union.localPosition.y, yLo = lo.localPosition.y, yHi = hi.localPosition.y;
		Assert.True(yUnion < yLo && yLo < yHi && yHi < ic.localPosition.y);

		Harness.Lua("System.unhangCrossRank(12001) System.unHangTitle(12001, 'w12lo')");
		Harness.Frames(() => false, 1);
		Assert.Null(union.FindChild("12001_crossRank"));
		Assert.Null(name.FindChild("w12lo"));
		Assert.True(hi.localPosition.y < yHi);
		Harness.Lua("System.unhangUnionTitle(12001) System.unHangTitle(12001, 'w12hi') System.unHangTitle(12001, 'w12ic')");
		Assert.Equal(2, name.childCount);
	}

	// D13: HP bar (fill, stage sprites, hidden at zero on the last stage), talk bubble (gone
	// after 3 s) and a floating damage number (font, text, tween, gone after 2.5 s).
	[Fact]
	public void BarsBubblesAndDamageNumbersFollowTheActor()
	{
		World();
		Harness.Lua("System.hangHPBar(12001, 0.5, 3)");
		GameObject bar = Newest("hpbar"), back = Newest("hpbarback"), under = Newest("hpbarunder");
		Assert.Equal("monsterhp3", bar.GetComponent<UISprite>().spriteName);
		Assert.Equal("monsterhp2", back.GetComponent<UISprite>().spriteName);
		Assert.Equal("hpbarframe", under.GetComponent<UISprite>().spriteName);
		Harness.Lua("System.IncHPHangHPBar(12001, 0.25, 3)");
		Assert.Equal(0.25f, bar.GetComponent<UISprite>().fillAmount);
		Harness.Frames(() => false, 1);
		Assert.NotEqual(5000f, bar.transform.localPosition.x);
		Harness.Lua("System.hangHPBar(12001, 0, 0) System.IncHPHangHPBar(12001, 0.9, 0)");
		Assert.False(bar.activeSelf || back.activeSelf || under.activeSelf);

		Harness.Lua("System.talk(12001, 'hi/nthere') System.battleTextEffect(12001, 123, 0, 0, 0, 1)");
		GameObject talk = Newest("talkframe"), number = Newest(baselogic.textValRoot);
		Assert.Equal("hi\nthere", talk.transform.FindChild("talk").GetComponent<UILabel>().text);
		UILabel text = number.GetComponent<UILabel>();
		Assert.Equal("A123C", text.text);
		Assert.Same(baselogic.mPTFont, text.bitmapFont);
		Vector3 start = number.transform.localPosition;
		Wait(0.5f);
		Assert.True(talk.activeSelf);
		Assert.True(number.transform.localPosition.y > start.y + 60);
		Wait(1.5f);
		Assert.True(text.alpha < 1f);
		Wait(0.6f);
		Assert.True(number == null);
		Assert.True(talk != null);
		Wait(0.6f);
		Assert.True(talk == null);
	}

	// D17: a show level of 0 drops a big screen to 720 lines; levels cap the other players shown
	// around the hero (hidden farthest first, shown nearest first); both levels are saved in
	// soundSetting.xml and read back from it; a broken file falls back to the default one.
	[Fact]
	public void ShowLevelsChangeWhatIsShownAndAreSaved()
	{
		World();
		int level = baselogic.ShowLevel;
		GameObject hero = pad.sHero;
		localactor heroComp = pad.sHeroComp;
		long heroId = pad.sHeroID;
		Transform cam = baselogic.mCamera.transform;
		Vector3 camPos = cam.position;
		Quaternion camRot = cam.rotation;
		try {
			Harness.Lua("System.createActorAsync('local', 12100, 'npc', 'w12a', nil, nil, nil, 3000, 3000, 0, 1, false, 5, 'w12hero', 1, 1, 1, nil, nil, nil, 'w12_onload')\n" +
				"System.setActorLevel(4)\n" +
				"System.createActorAsync('remote', 12101, 'user', 'w12a', nil, nil, nil, 3001, 3000, 0, 1, false, 5, 'w12near', 1, 1, 1)\n" +
				"System.createActorAsync('remote', 12102, 'user', 'w12a', nil, nil, nil, 3005, 3000, 0, 1, false, 5, 'w12far', 1, 1, 1)");
			actorbase near = baselogic.getActor(12101), far = baselogic.getActor(12102);
			Assert.True(Harness.Frames(() => near.mRoot != null && far.mRoot != null && pad.sHeroID == 12100, 100));
			Assert.Equal(1, near.mShowing);

			Screen.SetResolution(1920, 1080, true);
			Harness.Lua("w12_show = nil System.setShowLevel(0)");
			Assert.Equal(720, Screen.height);
			Assert.Equal(1280, Screen.width);
			Assert.Equal(false, Harness.Lua("return w12_show"));
			Assert.True(near.mShowing == 0 && far.mShowing == 0);
			Assert.Equal("0", Setting("showLevel"));
			Assert.Equal("0", Setting("actorLevel"));

			Harness.Lua("System.setActorLevel(1)");
			Assert.True(near.mShowing == 1 && far.mShowing == 1);
			Assert.Equal("1", Setting("actorLevel"));

			Setting("showLevel", "3");
			Assert.Equal(3.0, Harness.Lua("return System.getShowLevel()"));
			Assert.Equal(1.0, Harness.Lua("return System.getActorLevel()"));
			Assert.Equal(1.0, Harness.Lua("return System.getDefaultShowLevel()"));
			File.WriteAllText(SettingsFile, "<Employees><employee");
			Assert.Equal(2.0, Harness.Lua("return System.getShowLevel()"));
		} finally {
			Harness.Lua("System.destroyActor(12101) System.destroyActor(12102) System.destroyActor(12100)");
			pad.sHero = hero;
			pad.sHeroComp = heroComp;
			pad.sHeroID = heroId;
			cam.position = camPos;
			cam.rotation = camRot;
			Harness.Lua("System.setShowLevel(" + level + ")");
		}
	}

	// D18: a sound effect and an actor's voice play at the effect volume, the scene music at the
	// music volume; stopSound stops the CG camera's source; volumes are saved and read back.
	[Fact]
	public void SoundsPlayAndVolumesAreSaved()
	{
		World();
		try {
			Harness.Lua("System.setSoundEffectVolume(0.5) System.setMusicVolume(0.25)\n" +
				"System.playSound('w12snd') System.setSceneMusic('w12snd') System.actorSound(12001, 'w12snd')");
			AudioSource sound = GameObject.Find("NGUI Sound").GetComponent<AudioSource>();
			AudioSource music = baselogic.mUIRoot.GetComponent<AudioSource>();
			AudioSource voice = baselogic.mUICamera.GetComponent<AudioSource>();
			foreach (AudioSource s in new[] { sound, music, voice }) {
				Assert.Equal("w12snd", s.clip.name);
				Assert.True(s.isPlaying);
			}
			Assert.Equal(0.5f, sound.volume);
			Assert.Equal(0.25f, music.volume);
			Assert.Equal(0.5f, voice.volume);

			AudioSource cg = baselogic.mCGCamera.GetComponent<AudioSource>() ?? baselogic.mCGCamera.AddComponent<AudioSource>();
			cg.clip = sound.clip;
			cg.Play();
			Harness.Lua("System.stopSound()");
			Assert.False(cg.isPlaying);

			Harness.Lua("System.saveSoundVolumeFile('music', 0.25) System.saveSoundVolumeFile('effect', 0.5)");
			Assert.Equal("0.25", Setting("music"));
			Assert.Equal("0.5", Setting("effect"));
			Assert.Equal(true, Harness.Lua("local m, e, s = System.getSoundVolumeFile() return m == 0.25 and e == 0.5 and s == 0"));
		} finally {
			Harness.Lua("System.saveSoundVolumeFile('music', 1) System.saveSoundVolumeFile('effect', 1) System.setSceneMusic(nil)");
		}
	}

	// D18 rules: an actor's voice is not restarted by the same actor within the clip's length but
	// another actor's interrupts it; the same music is not restarted, none stops it; silent mode
	// plays nothing; a broken settings file is replaced by the default when a volume is saved.
	[Fact]
	public void SoundRules()
	{
		World();
		// An earlier voice's cooldown has run out and its timer has ended (the frame after).
		Harness.Frames(() => baselogic.actorSoundCoolDown <= 0, 200);
		PlayerLoop.RunFrame();
		AudioSource voice = null;
		try {
			Harness.Lua("System.actorSound(12001, 'w12snd')");
			voice = baselogic.mUICamera.GetComponent<AudioSource>();
			Wait(0.3f);
			Harness.Lua("System.actorSound(12001, 'w12snd')");
			float left = baselogic.actorSoundCoolDown;
			Assert.True(left < 0.75f && left > 0.5f);
			Harness.Lua("System.actorSound(12002, 'w12snd')");
			Assert.True(baselogic.actorSoundCoolDown > 0.95f);
			Assert.Equal(12002L, baselogic.actorSoundLastID);

			Harness.Lua("System.setSceneMusic('w12snd')");
			AudioSource music = baselogic.mUIRoot.GetComponent<AudioSource>();
			Wait(0.5f);
			Harness.Lua("System.setSceneMusic('w12snd')");
			Wait(0.6f);
			Assert.False(music.isPlaying);
			Harness.Lua("System.setSceneMusic('w12snd') System.setSceneMusic(nil)");
			Assert.Null(music.clip);

			Harness.Lua("System.saveSoundVolumeFile('silentMode', 1)");
			AudioSource sound = GameObject.Find("NGUI Sound")?.GetComponent<AudioSource>();
			sound?.Stop();
			Harness.Lua("System.playSound('w12snd') System.actorSound(12003, 'w12snd')");
			Assert.True(sound == null || !sound.isPlaying);
			Assert.Equal(0f, voice.volume);
			Harness.Lua("System.saveSoundVolumeFile('silentMode', 0)");

			File.WriteAllText(SettingsFile, "<Employees><employee");
			Harness.Lua("System.saveSoundVolumeFile('music', 0.75)");
			Assert.Equal("0.75", Setting("music"));
		} finally {
			Harness.Lua("System.saveSoundVolumeFile('silentMode', 0) System.saveSoundVolumeFile('music', 1) System.actorSound(12003, nil)");
		}
	}

	// D13: a hero and a remote actor whose model (w10h) has no name or hp bar slot take a name,
	// titles and an hp bar without error and show none; the remote one still walks.
	[Fact]
	public void OverheadUIOnActorsWithoutSlots()
	{
		World();
		GameObject hero = pad.sHero;
		localactor heroComp = pad.sHeroComp;
		long heroId = pad.sHeroID;
		Transform cam = baselogic.mCamera.transform;
		Vector3 camPos = cam.position;
		Quaternion camRot = cam.rotation;
		try {
			Harness.Lua("System.createActorAsync('local', 21101, 'npc', 'w10h', nil, nil, nil, 5, 5, 0, 1, false, 5, nil, 1, 1, 1, nil, nil, nil, 'w12_onload')");
			Assert.True(Harness.Frames(() => Harness.Lua("return w12_loaded[21101]") != null, 100));
			Assert.Equal(true, Harness.Lua("return (pcall(System.hangName, 21101, 'x21b', 1, 1, 1, '2', 'x21brel'))"));
			Assert.Null(NameList.FindChild("21101_name"));

			Harness.Lua("System.createActorAsync('remote', 21102, 'npc', 'w10h', nil, nil, nil, 5, 5, 0, 1, false, 5, nil, 1, 1, 1, nil, nil, nil, 'w12_onload')");
			Assert.True(Harness.Frames(() => Harness.Lua("return w12_loaded[21102]") != null, 100));
			Assert.Equal(true, Harness.Lua("return (pcall(System.hangHPBar, 21102, 0.5, 1))"));
			Harness.Lua("System.remoteMove(21102, 6, 5, true, 5)");
			WithScene(() => Assert.True(Harness.Frames(() => (double)Harness.Lua("return (System.getActorPosition(21102))") > 5.9, 40)));
			Assert.Equal(true, Harness.Lua("return (pcall(function() for _, id in ipairs({ 21101, 21102 }) do System.hangTitle(id, 'x21bt', 1, 'ui1:ui1') System.unhangUnionTitle(id) end end))"));
		} finally {
			Harness.Lua("System.destroyActor(21101) System.destroyActor(21102)");
			pad.sHero = hero;
			pad.sHeroComp = heroComp;
			pad.sHeroID = heroId;
			cam.position = camPos;
			cam.rotation = camRot;
		}
	}
}
