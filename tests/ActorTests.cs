using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs D4-D11 and D14: actors assembled from the w11 actor files (tests/data/apk/.../actor/w11a, w11w),
// driven from Lua through the System library. Globals start with w11, entity ids with 11.
public class ActorTests
{
	const float Eps = 0.01f;

	// A fresh world: the w11 scene loaded (its terrain stands at y 0.5), no actors left over.
	static void Scene(uint id)
	{
		Harness.Boot();
		Harness.Lua("w11log = {} function w11cb(id, kind, view, tag) w11log[#w11log + 1] = tag .. ':' .. id .. ':' .. kind .. ':' .. view end " +
			"System.createScene('w11s', " + id + ")");
		Assert.True(Harness.Frames(() => (double)Harness.Lua("return System.getLoadPercent()") >= 1, 200));
		PlayerLoop.Run(3);
	}

	static string Create(string kind, long id, string view, float x = 0, float z = 0, bool battle = false, string equips = "",
		string weapons = "", string wing = "")
	{
		return string.Format(CultureInfo.InvariantCulture,
			"System.createActorAsync('{0}', {1}, '{2}', 'w11a', '{3}', '{4}', '{5}', {6}, {7}, 0, 1, {8}, 5, nil, 1, 1, 1, nil, nil, '', 'w11cb', 'c') ",
			kind, id, view, equips, weapons, wing, x, z, battle ? "true" : "false");
	}

	// The actor once its parts are on and the script callback has run.
	static actorbase Loaded(long id)
	{
		Assert.True(Harness.Frames(() => (bool)Harness.Lua("for _, e in ipairs(w11log) do if e:find(':" + id + ":') then return true end end return false"), 200),
			"actor " + id + " loaded");
		return baselogic.getActor(id);
	}

	static actorbase Actor(string kind, long id, string view, float x = 0, float z = 0)
	{
		Harness.Lua(Create(kind, id, view, x, z));
		return Loaded(id);
	}

	static Animator Anim(actorbase a)
	{
		return a.mRoot.GetComponent<Animator>();
	}

	static int State(string name)
	{
		return Animator.StringToHash("Base Layer." + name);
	}

	static string[] Mats(actorbase a)
	{
		return a.mRoot.renderer.sharedMaterials.Select(m => m.name).ToArray();
	}

	// D4: the local hero and a remote actor are assembled from actor_w11a (skeleton, the two default
	// parts combined into one skinned mesh over the skeleton's bones, their materials), the callback
	// reaches Lua with the entity id, the camera follows the hero; scale, layer, shader and destroy.
	[Fact]
	public void D4_ActorsAreAssembledAndManaged()
	{
		Scene(11);
		actorbase hero = Actor("local", 11001, "user", 2, 3);
		actorbase npc = Actor("remote", 11002, "npc", 6, 3);
		Assert.Contains("c:11001:local:user", (string)Harness.Lua("return table.concat(w11log, ' ')"));
		Assert.Same(hero.mRoot, pad.sHero);
		Assert.NotNull(npc.mRoot.GetComponent<remoteactor>());
		SkinnedMeshRenderer smr = (SkinnedMeshRenderer)hero.mRoot.renderer;
		Assert.Equal(2, smr.sharedMesh.subMeshCount);
		Assert.Equal(new[] { "b_root", "b_spine", "b_head" }, smr.bones.Select(b => b.name));
		Assert.Same(hero.mRoot.transform.FindChild("b_root/b_spine/b_head"), smr.bones[2]);
		Assert.Equal(new[] { "w11a_body_skin_m", "w11a_head_skin_m" }, Mats(hero));
		Assert.Equal(new Vector3(6, 0.5f, 3), npc.mRoot.transform.position);

		Vector3 eye = new Vector3(0, localactor.actorHeight, 0) + localactor.CamOffset.normalized * localactor.CamLength;
		Harness.Lua("System.setHeroPosition(11001, 10, 12)");
		PlayerLoop.Run(1);
		Assert.True((baselogic.mCamera.transform.position - (new Vector3(10, 0.5f, 12) + eye)).magnitude < Eps);

		Harness.Lua("System.setEntityScale(11002, 2) System.setLayer(11002, 'scene')");
		Assert.Equal(Vector3.one * 2, npc.mRoot.transform.localScale);
		Assert.All(npc.mRoot.GetComponentsInChildren<Transform>(), t => Assert.Equal(8, t.gameObject.layer));

		// shaderactor.txt's w11a_skin_gold block: <actor>_<third part of the material name>_<effect>.
		Harness.Lua("System.setEntityShader(11001, 'gold')");
		Material gold = hero.mRoot.renderer.sharedMaterials[0];
		Assert.Equal("w11/gold", gold.shader.name);
		Assert.Equal(new Color(1, 128 / 255f, 0, 1), gold.color);
		Assert.Equal(0.5f, gold.GetFloat("_RimWidth"));
		Harness.Lua("System.setEntityShader(11001, 'default')");
		Assert.Equal("Mobile/Diffuse", hero.mRoot.renderer.sharedMaterials[0].shader.name);

		Harness.Lua("System.destroyActor(11002)");
		Assert.False((bool)Harness.Lua("return System.isEntityExist(11002)"));
		Assert.True(npc.mRoot == null);
		Assert.True((bool)Harness.Lua("return System.isEntityExist(11001)"));
	}

	// D4, the visible-actor cap: a player ("user") beyond the cap loads in simple mode and is not
	// counted as showing, other view types always show; actorShowing(false) hides the simple ones;
	// raising the cap shows the hidden player.
	[Fact]
	public void VisiblePlayersAreCappedByTheActorLevel()
	{
		Scene(11);
		object level = Harness.Lua("return System.getActorLevel()");
		Actor("local", 11001, "user");
		Harness.Lua("System.setActorLevel(0)");
		actorbase user = Actor("remote", 11011, "user", 3, 0);
		actorbase monster = Actor("remote", 11012, "monster", 5, 0);
		Assert.False((bool)Harness.Lua("return System.isActorShowing(11011)"));
		Assert.True((bool)Harness.Lua("return System.isActorShowing(11012)"));
		Harness.Lua("System.actorShowing(false)");
		Assert.False(user.mRoot.renderer.enabled);
		Assert.True(monster.mRoot.renderer.enabled);
		Harness.Lua("System.actorShowing(true) System.setActorLevel(1)");
		Assert.True((bool)Harness.Lua("return System.isActorShowing(11011)"));
		Assert.Equal(1, baselogic.curActorCount);
		Harness.Lua("System.setActorLevel(" + level + ")");
	}

	// D5: a part replaced and put back, a weapon on the back slot and moved to the hand by the
	// animation event, weapons of an actor in battle straight in both hands, a wing with its effect.
	[Fact]
	public void D5_EquipmentWeaponsAndWings()
	{
		Scene(11);
		actorbase hero = Actor("local", 11001, "user");
		Harness.Lua("System.equip(11001, 'robe')");
		Assert.True(Harness.Frames(() => Mats(hero).Contains("w11a_robe_skin_m"), 50));
		Assert.DoesNotContain("w11a_body_skin_m", Mats(hero));
		Harness.Lua("System.unEquip(11001, 'robe')");
		Assert.True(Harness.Frames(() => Mats(hero).Contains("w11a_body_skin_m"), 50));

		Transform root = hero.mRoot.transform;
		Harness.Lua("System.equipWeapon(11001, 1, 'w11w') System.equipWing(11001, 'w11w|w11eff|/attach_w11w/slot_e')");
		Assert.True(Harness.Frames(() => root.FindChild("slot_rb/attach_w11w") != null
			&& root.FindChild("slot_wing/attach_w11w/slot_e/w11eff/w11eff") != null, 100));
		GameObject weapon = root.FindChild("slot_rb/attach_w11w").gameObject;
		Assert.Equal(9, weapon.layer);
		Assert.Equal("w11w_blade_skin_m", weapon.renderer.sharedMaterial.name);
		hero.mRoot.SendMessage("hangWeapon", "1|1");
		Assert.Same(root.FindChild("slot_rw"), weapon.transform.parent);

		Harness.Lua(Create("remote", 11003, "npc", battle: true, weapons: "2|w11w"));
		actorbase fighter = Loaded(11003);
		Assert.True(Harness.Frames(() => fighter.mRoot.transform.FindChild("slot_lw/attach_w11w") != null
			&& fighter.mRoot.transform.FindChild("slot_rw/attach_w11w") != null, 100));
	}

	// D5: unequipping a part the actor does not know is no Lua error and leaves its parts as they were.
	[Fact]
	public void D5_UnequipOfAnUnknownPartChangesNothing()
	{
		Scene(11);
		actorbase hero = Actor("local", 11001, "user");
		string[] parts = Mats(hero);
		Harness.Lua("System.unEquip(11001, 'w11nosuchpart')");
		PlayerLoop.Run(3);
		Assert.Equal(parts, Mats(hero));
	}

	// D6: a path of two waypoints walked over frames, ending facing its last leg; a flying leg keeps
	// its height; positions and directions set and read back.
	[Fact]
	public void D6_RemoteActorsWalkPathsAndTurn()
	{
		Scene(11);
		actorbase a = Actor("remote", 11021, "npc");
		Harness.Lua("System.remoteMove(11021, 2, 0, true, 5, 2, 3, false, 5)");
		Assert.True(Harness.Frames(() => (double)Harness.Lua("local x, z = System.getActorPosition(11021) return math.abs(x - 2) + math.abs(z - 3)") < Eps, 60));
		Assert.Equal(0.5f, a.mRoot.transform.position.y, 3);
		Assert.Equal(1, Anim(a).GetInteger("mState"));
		Assert.False(Anim(a).GetBool("inBattle"));
		PlayerLoop.Run(20);
		Assert.Equal(2.0, (double)Harness.Lua("local x, z = System.getActorPosition(11021) return x"), 3);
		Assert.InRange((double)Harness.Lua("return System.getActorDirection(11021)"), 175, 185);

		Harness.Lua("System.moveInAnystate(11021, 4, 3, 'fly', 5, 2)");
		Assert.True(Harness.Frames(() => (a.mRoot.transform.position - new Vector3(4, 2, 3)).magnitude < Eps, 40));

		Harness.Lua("System.setActorDirection(11021, 1, 0)");
		Assert.Equal(270.0, (double)Harness.Lua("return System.getActorDirection(11021)"), 2);
		Harness.Lua("System.setActorEulerAngles(11021, 45) System.setActorEulerXAngles(11021, 10)");
		Assert.True((a.mRoot.transform.localEulerAngles - new Vector3(10, 45, 0)).magnitude < Eps);
		Harness.Lua("System.remoteSetPosition(11021, 7, 0.5, 8)");
		Assert.Equal(708.0, (double)Harness.Lua("local x, z = System.getActorPosition(11021) return x * 100 + z"), 2);
	}

	// D7: skill actions, hit, death and relive, and the battle/collect/kneel/hold/wall states in the
	// Animator; an animator controller set, played and cleared by name; a selection marker.
	[Fact]
	public void D7_ActionsAndStatesReachTheAnimator()
	{
		Scene(11);
		actorbase hero = Actor("local", 11001, "user");
		actorbase m = Actor("remote", 11031, "monster", 4, 0);
		Harness.Lua("System.localSkillAction('attack1', 7, 2) System.enterBattle(11001)");
		Assert.Equal(State("attack1"), Anim(hero).GetCurrentAnimatorStateInfo(0).nameHash);
		Assert.Equal(7u, pad.sHeroComp.mSkillID);
		Assert.True(Anim(hero).GetBool("inBattle"));

		Harness.Lua("System.remoteSkillAction(11031, 'skill2') System.behit(11031)");
		Assert.Equal(State("skill2"), Anim(m).GetCurrentAnimatorStateInfo(0).nameHash);
		Harness.Lua("System.death(11031)");
		Assert.Equal(State("death"), Anim(m).GetCurrentAnimatorStateInfo(0).nameHash);
		Harness.Lua("System.relive(11031) System.behit(11031)");
		Assert.Equal(State("wounded"), Anim(m).GetCurrentAnimatorStateInfo(0).nameHash);

		Harness.Lua("System.enterBattle(11031) System.enterCollect(11031) System.enterKneel(11031) System.enterHold(11031) System.changeWallState(11031, 3)");
		Assert.True(Anim(m).GetBool("inBattle") && Anim(m).GetBool("mCollect") && Anim(m).GetBool("mKneel") && Anim(m).GetBool("mHold"));
		Assert.Equal(3, Anim(m).GetInteger("wallState"));
		Harness.Lua("System.leaveBattle(11031) System.leaveCollect(11031) System.leaveHold(11031)");
		Assert.False(Anim(m).GetBool("inBattle") || Anim(m).GetBool("mCollect") || Anim(m).GetBool("mHold"));

		Harness.Lua("System.setAnimator('11031', 'w11ctl') System.runAnimation('11031', 'dance')");
		Assert.Equal("w11ctl", Anim(m).runtimeAnimatorController.name);
		Assert.Equal(State("dance"), Anim(m).GetCurrentAnimatorStateInfo(0).nameHash);
		Harness.Lua("System.clearAnimator('11031')");
		Assert.Null(Anim(m).runtimeAnimatorController);

		Transform marker = m.mRoot.transform.FindChild("slot_selecteffect");
		Harness.Lua("System.selectEntity(11031, 'w11eff', 0)");
		Assert.True(Harness.Frames(() => marker.FindChild("w11eff/w11eff") != null, 30));
		Harness.Lua("System.unSelectEntity(11031)");
		PlayerLoop.Run(1);
		Assert.Null(marker.FindChild("w11eff/w11eff"));
	}

	// D8: an actor hung on another's slot follows it there, and is released where its carrier stands
	// (unhangActor detaches the actor given first).
	[Fact]
	public void D8_HangAndUnhang()
	{
		Scene(11);
		actorbase man = Actor("remote", 11041, "npc", 2, 2);
		actorbase woman = Actor("remote", 11042, "npc", 5, 5);
		Transform slot = man.mRoot.transform.FindChild("slot_hold");
		Harness.Lua("System.hangActor(11041, 11042, 'slot_hold')");
		Assert.Same(slot, woman.mRoot.transform.parent);
		Assert.Equal(slot.position, woman.mRoot.transform.position);
		Harness.Lua("System.unhangActor(11042, 11041)");
		Assert.Null(woman.mRoot.transform.parent);
		Assert.Equal(man.mRoot.transform.position, woman.mRoot.transform.position);
		Assert.Equal(State("stand"), Anim(woman).GetCurrentAnimatorStateInfo(0).nameHash);
	}

	// D9: a preview over a UI frame is drawn on the UI layer in the frame's order (UISortBehavior),
	// keeps that order when re-dressed and for its weapon and wing, and goes with unPreview; bindUI.
	[Fact]
	public void D9_PreviewOverAWidget()
	{
		Scene(11);
		Harness.Lua("Window.createWindow('w11ui', 'w11win', 0, 0, 5, nil)");
		Harness.Lua("System.preview('w11win', 8, 'w11a', '', '', '', 0, 0, 0, 180, 1, '', 'w11cb', 'p')");
		actorbase p = null;
		Assert.True(Harness.Frames(() => (p = baselogic.getPreActor(8)) != null && p.mRoot != null && p.mRoot.GetComponent<UISortBehavior>() != null, 100));
		Assert.Contains("p:8:preview:preview", (string)Harness.Lua("return table.concat(w11log, ' ')"));
		PlayerLoop.Run(1);
		Assert.Equal(5, p.mRoot.layer);
		Assert.All(p.mRoot.renderer.sharedMaterials, m => Assert.Equal(3006, m.renderQueue));

		Harness.Lua("System.previewActorEquip(8, 'robe') System.previewActorEquipWeapon(8, 0, 'w11w') " +
			"System.previewActorEquipWing(8, 'w11w|w11eff|/attach_w11w/slot_e') System.setPreviewShader(8, 'gold')");
		Transform root = p.mRoot.transform;
		Assert.True(Harness.Frames(() => Mats(p).Any(m => m.StartsWith("w11a_robe")) && root.FindChild("slot_lb/attach_w11w") != null
			&& root.FindChild("slot_wing/attach_w11w/slot_e/w11eff/w11eff") != null, 100));
		PlayerLoop.Run(1);
		Assert.All(root.GetComponentsInChildren<Renderer>(), r => Assert.All(r.sharedMaterials, m => Assert.Equal(3006, m.renderQueue)));
		Assert.Equal(5, root.FindChild("slot_lb/attach_w11w").gameObject.layer);
		Assert.Equal("w11/gold", p.mRoot.renderer.sharedMaterials[0].shader.name);

		GameObject obj = p.mRoot;
		Harness.Lua("System.unPreview(8)");
		Assert.True(obj == null);
		Assert.Null(baselogic.getPreActor(8));

		// bindUI puts a world actor into the frame, where windows find it and its slots by path.
		actorbase a = Actor("remote", 11081, "npc");
		Harness.Lua("System.bindUI(11081, 'w11win')");
		Assert.Same(windowfunction.getWindowObject("w11win"), a.mRoot.transform.parent.gameObject);
		Assert.Same(a.mRoot.transform.FindChild("slot_wing").gameObject, windowfunction.getWindowObject("w11win/11081/slot_wing"));
	}

	// D10: a precious appears beside its owner with its effect on its slot, catches up when the
	// owner moves away, takes a new effect, and is destroyed; an effect for an unknown owner does
	// nothing.
	[Fact]
	public void D10_PreciousFollowsItsOwner()
	{
		Scene(11);
		actorbase owner = Actor("remote", 11051, "npc");
		Harness.Lua("System.createPrecious(11051, '11051_baoju', 'w11w', 1, 1, 0, 1, 'slot_e', 'w11eff', '', 'actor')");
		Assert.True(Harness.Frames(() => GameObject.Find("11051_baoju/slot_e/star/w11eff") != null, 100));
		GameObject pet = GameObject.Find("11051_baoju");
		Assert.NotNull(pet.GetComponent<preciousactor>());

		Harness.Lua("System.remoteSetPosition(11051, 10, 0.5, 0)");
		PlayerLoop.Run(90);
		Vector3 d = pet.transform.position - owner.mRoot.transform.position;
		d.y = 0;
		Assert.True(d.magnitude < 3f, "precious at " + d.magnitude);

		GameObject oldStar = GameObject.Find("11051_baoju/slot_e/star");
		Harness.Lua("System.createPreciousEffect('11051_baoju', 'slot_e', 'w11eff')");
		Assert.True(Harness.Frames(() => oldStar == null && GameObject.Find("11051_baoju/slot_e/star/w11eff") != null, 30));
		Harness.Lua("System.destroyPrecious('11051_baoju')");
		Assert.True(pet == null);
		Harness.Lua("System.createPreciousEffect('11999_x23s', 'slot_e', 'w11eff')");
	}

	// D11: loading scene 0 preloads the four class demo actors (entities 1-4, high above the ground)
	// with their wings; the demo calls act on them by name; unPreloadActor removes them.
	[Fact]
	public void D11_DemoActorsOfSceneZero()
	{
		Harness.Boot();
		Harness.Lua("System.unPreloadActor()");
		Scene(0);
		string[] names = { "zsh", "fsh", "gjsh", "ltsh" };
		for (int i = 0; i < 4; i++) {
			actorbase d = baselogic.preloadCache[names[i]];
			Assert.Equal(i + 1, d.mRoot.GetComponent<demoactor>().mEntityID);
			Assert.Equal(100f, d.mRoot.transform.position.y);
			Assert.Same(d.mRoot.transform.FindChild("slot_wing"), d.mWing.mRoot.transform.parent);
		}
		actorbase zsh = baselogic.preloadCache["zsh"];
		Assert.Equal("attach_zscbxr", zsh.mWing.mRoot.name);
		Harness.Lua("System.setActorActive('zsh', true)");
		Assert.False(zsh.mWing.mRoot.renderer.enabled);
		Harness.Lua("System.demoEquipWing('zsh')");
		Assert.True(zsh.mWing.mRoot.renderer.enabled);

		Harness.Lua("System.demoSkillAction('zsh', 'xrjm') System.demoFadeAction('fsh', 'run', 0.3) System.demoSetPosition('gjsh', 1, 2, 3)");
		Assert.Equal(State("xrjm"), Anim(zsh).GetCurrentAnimatorStateInfo(0).nameHash);
		Assert.Equal(State("run"), Anim(baselogic.preloadCache["fsh"]).GetCurrentAnimatorStateInfo(0).nameHash);
		Assert.Equal(new Vector3(1, 2, 3), baselogic.preloadCache["gjsh"].mRoot.transform.position);

		GameObject obj = zsh.mRoot;
		Harness.Lua("System.unPreloadActor()");
		Assert.True(obj == null);
		Assert.Empty(baselogic.preloadCache);
	}

	// D14: a drop made from the preloaded drop "ddjb" bounces up and back to the ground; the pick-up
	// flies with its effect to above the hero and goes.
	[Fact]
	public void D14_DropBouncesAndIsPickedUp()
	{
		Scene(11);
		Actor("local", 11001, "user");
		Harness.Lua("System.createDropAsync('remote', 11201, 'dropnpc', 'ddjb', 3, 4, 0, 1, nil, 1, 1, 1, 'w11cb', 'd')");
		Assert.Contains("d:11201:remote:dropnpc", (string)Harness.Lua("return table.concat(w11log, ' ')"));
		GameObject drop = baselogic.getActor(11201).mRoot;
		Assert.Equal(new Vector3(3, 0.5f, 4), drop.transform.position);

		Harness.Lua("System.dropAni(11201, 3, 4, 3, 4)");
		float top = 0;
		for (int i = 0; i < 40; i++) {
			PlayerLoop.Run(1);
			top = Math.Max(top, drop.transform.position.y);
		}
		Assert.Equal(1.7f, top, 1);
		Assert.Equal(0.5f, drop.transform.position.y, 3);

		Harness.Lua("System.pickAni(11201, 11001, 'w11eff', 6, 0.9)");
		GameObject fly = GameObject.Find("11201_pick");
		Assert.True(Harness.Frames(() => fly.transform.FindChild("slot_dropeffect/w11eff/w11eff") != null, 10));
		Vector3 aim = pad.sHero.transform.position + new Vector3(0, 0.9f, 0);
		Assert.True(Harness.Frames(() => (fly.transform.position - aim).magnitude <= 0.1f, 60));
		Assert.True(Harness.Frames(() => fly == null, 40));
	}

	// Calls made while an actor is still loading are kept and applied when it loads: battle left,
	// collect left, wall state, the latest skill, death, being hung on a loaded carrier, destroy;
	// meanwhile its direction reads 0 and a precious effect for it does nothing.
	[Fact]
	public void CallsWhileLoadingAreReplayed()
	{
		Scene(11);
		Harness.Lua(Create("remote", 11061, "npc") + Create("remote", 11062, "npc", battle: true) + "System.leaveBattle(11062) System.changeWallState(11062, 2) " +
			"System.remoteSkillAction(11062, 's1') System.remoteSkillAction(11062, 's2') " +
			Create("remote", 11063, "npc") + "System.leaveCollect(11063) System.death(11063) " +
			Create("remote", 11064, "npc") + "System.hangActor(11061, 11064, 'slot_hold') " +
			Create("remote", 11065, "npc") + "System.destroyActor(11065)");
		Assert.True(new[] { 11061, 11062, 11063, 11064 }.All(id => baselogic.getActor(id).mRoot == null));
		Assert.Equal(0.0, Harness.Lua("System.createPreciousEffect('11061_x23s', 'slot_e', 'w11eff') return System.getActorDirection(11061)"));
		actorbase man = Loaded(11061), a = Loaded(11062), b = Loaded(11063), c = Loaded(11064);
		Assert.False(Anim(a).GetBool("inBattle"));
		Assert.Equal(2, Anim(a).GetInteger("wallState"));
		Assert.Equal(State("s2"), Anim(a).GetCurrentAnimatorStateInfo(0).nameHash);
		Assert.False(Anim(b).GetBool("inBattle"));
		Assert.Equal(State("death"), Anim(b).GetCurrentAnimatorStateInfo(0).nameHash);
		Assert.Same(man.mRoot.transform.FindChild("slot_hold"), c.mRoot.transform.parent);
		Assert.True(Anim(c).GetBool("mHold"));
		PlayerLoop.Run(5);
		Assert.False((bool)Harness.Lua("return System.isEntityExist(11065)"));
		Assert.Null(GameObject.Find("11065"));
	}

	// Calls for unknown entities do nothing (getActorDirection still answers 0), a second create
	// with a live id is ignored, and an equip the actor file does not list leaves the parts alone.
	[Fact]
	public void UnknownActorsAndEquipsAreIgnored()
	{
		Scene(11);
		actorbase a = Actor("remote", 11071, "npc");
		Harness.Lua("System.death(11999) System.equip(11999, 'robe') System.remoteMove(11999, 1, 1, true, 5) System.setEntityShader(11999, 'gold')");
		Assert.False((bool)Harness.Lua("return System.isEntityExist(11999)"));
		Assert.Equal(0.0, Harness.Lua("return System.getActorDirection(11999)"));
		Assert.Null(Harness.Lua("return System.isActorShowing(11999)"));

		Harness.Lua(Create("remote", 11071, "npc", 9, 9) + "System.equip(11071, 'cape')");
		PlayerLoop.Run(10);
		Assert.Same(a, baselogic.getActor(11071));
		Assert.Equal(new Vector3(0, 0.5f, 0), a.mRoot.transform.position);
		Assert.Single(GameObject.FindObjectsOfType<remoteactor>(), r => r.mEntityID == 11071);
		Assert.Equal(new[] { "w11a_body_skin_m", "w11a_head_skin_m" }, Mats(a));
	}

	// D4: an actor whose actor file fails to load stays unbuilt; the actors queued after it load.
	[Fact]
	public void D4_ActorsAfterAFailedActorFileStillLoad()
	{
		Scene(11);
		Harness.Lua(Create("remote", 21001, "npc").Replace("'w11a'", "'x21anone'") + Create("remote", 21002, "npc"));
		Loaded(21002);
		Assert.Null(baselogic.getActor(21001).mRoot);
	}

	// D5: an equip whose part bundle fails to load (x21a's x21agone) leaves no part behind, also
	// when the actor goes during the load; the equips after it load.
	[Fact]
	public void D5_EquipsAfterAFailedPartStillLoad()
	{
		Scene(11);
		actorbase a = Actor("remote", 21011, "npc");
		Harness.Lua(Create("remote", 21012, "npc").Replace("'w11a'", "'x21a'"));
		Loaded(21012);
		Harness.Lua("System.equip(21012, 'x21agone') System.equip(21011, 'robe')");
		Assert.True(Harness.Frames(() => Mats(a).Contains("w11a_robe_skin_m"), 50));
		Harness.Lua("System.equip(21012, 'x21agone') System.destroyActor(21012) System.unEquip(21011, 'robe')");
		Assert.True(Harness.Frames(() => Mats(a).Contains("w11a_body_skin_m"), 50));
	}

	// D8: a carrier whose carried actor was destroyed while both loaded still loads, and so do the
	// actors after it.
	[Fact]
	public void D8_CarrierOfADestroyedActorStillLoads()
	{
		Scene(11);
		Harness.Lua(Create("remote", 21021, "npc") + Create("remote", 21022, "npc") +
			"System.hangActor(21021, 21022, 'slot_hold') System.destroyActor(21022) " + Create("remote", 21023, "npc"));
		Assert.Equal(0, Loaded(21021).mRoot.transform.FindChild("slot_hold").childCount);
		Loaded(21023);
	}

	// D10: a precious asked for while its owner is still loading is no Lua error; the owner loads.
	[Fact]
	public void D10_PreciousOfALoadingOwner()
	{
		Scene(11);
		Harness.Lua(Create("remote", 21031, "npc") + "System.createPrecious(21031, '21031_baoju', 'w11w', 1, 1, 0, 1, 'slot_e', 'w11eff', '', 'actor')");
		Loaded(21031);
	}

	// A3/D5: a slotactor.txt with bare "\n" line endings, as an update may leave it in the write
	// path, gives each skeleton its own slots.
	[Fact]
	public void SlotFileWithUnixLineEndingsIsReadByLine()
	{
		Harness.Boot();
		string path = baselogic.getDataPath("slotactor.txt"), kept = File.ReadAllText(path);
		File.WriteAllText(path, "name:x21ab\nwingslot:slot_x21ab\nname:x21ac\nwingslot:slot_x21ac\n");
		try { actorslot.loadActorSlot(); } finally { File.WriteAllText(path, kept); }
		Assert.Equal("slot_x21ab", actorslot.getSlotInfo("x21ab").slotItem["wingslot"]);
		Assert.Equal("slot_x21ac", actorslot.getSlotInfo("x21ac").slotItem["wingslot"]);
	}
}
