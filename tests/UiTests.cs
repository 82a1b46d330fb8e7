using System;
using System.IO;
using UnityEngine;
using Xunit;

// Jobs C1-C5, C7, C8: windows from layouts and the Window, Static, Edit, Frame, Button, Check and
// Progress libraries, called from Lua as a script calls them. Windows, globals and content files
// of these tests start with u8 (layout u8frame, atlas u8atlas); `node` and `frame` are the slot
// layouts the code loads by those names.
public class UiTests
{
	static bool s_ready;

	// Boots once and defines the Lua recorder that every handler here writes to.
	static void Boot()
	{
		Harness.Boot();
		if (s_ready) return;
		s_ready = true;
		Harness.Lua(
			"u8_log = {}\n" +
			"function u8_fmt(...)\n" +
			"  local t = {}\n" +
			"  for i = 1, select('#', ...) do local v = select(i, ...); t[i] = type(v) == 'number' and string.format('%g', v) or tostring(v) end\n" +
			"  return table.concat(t, ' ')\n" +
			"end\n" +
			"function u8_rec(tag) return function(...) u8_log[#u8_log + 1] = tag .. ' ' .. u8_fmt(...) end end\n" +
			"u8_click, u8_press, u8_drag, u8_submit, u8_update = u8_rec('click'), u8_rec('press'), u8_rec('drag'), u8_rec('submit'), u8_rec('update')\n");
	}

	// The handler calls recorded since the last read, joined with ';'.
	static string Log()
	{
		return (string)Harness.Lua("local s = table.concat(u8_log, ';') u8_log = {} return s");
	}

	static string Lua(string chunk)
	{
		return (string)Harness.Lua(chunk);
	}

	static uint Refs(string atlas)
	{
		baselogic.atlasLoad load;
		return baselogic.sAtlas.TryGetValue(atlas, out load) ? load.mRefCount : 0;
	}

	// C1: a window made from its layout, a second layout put into the content of the window's
	// uiview, labels with the shared font, sprites with the atlases of the uiatlas list ("none"
	// keeps the sprite's own), cleanParent / destroyChildren / destroyWindow keeping the cache
	// paths, and the atlas reference taken by the window released by its destroy.
	[Fact]
	public void WindowsComeFromLayouts()
	{
		Boot();
		uint refs = Refs("u8atlas");
		Screen.SetResolution(1280, 1080, true);
		string made = Lua("local w, h = Window.getUISize()\n" +
			"local n = Window.createWindow('u8frame', 'u8win', 7, 8, 6, nil)\n" +
			"Window.loadLayout('frame', 'u8win/view', 'u8in')\n" +
			"Window.loadLayout('frame', 'u8win/view', 'u8in2')\n" +
			"return u8_fmt(n, w, h, Window.isExist('u8win/view/content/u8in'), Window.isExist('u8win/own'))");
		Screen.SetResolution(1280, 720, true);
		Assert.Equal("u8win 854 720 true true", made);
		Assert.Equal(new Vector3(7, 8, 0), Harness.Win("u8win").transform.localPosition);
		Assert.Same(Harness.Win("u8win/view/content"), Harness.Win("u8win/view/content/u8in").transform.parent.gameObject);
		Assert.NotNull(baselogic.mFontObj);
		Assert.Same(baselogic.mFontObj, Harness.Get<UILabel>("u8win/title").trueTypeFont);
		UIAtlas atlas = baselogic.sAtlas["u8atlas"].mAtlas;
		Assert.Same(atlas, Harness.Get<UISprite>("u8win/icon").atlas);
		Assert.Same(atlas, Harness.Get<UISprite>("u8win/check/button/checkmark").atlas);
		Assert.Equal("u8own", Harness.Get<UISprite>("u8win/own").atlas.name);
		Assert.Equal(new[] { "u8atlas" }, Harness.Get<uidata>("u8win").mAtlas);
		Assert.Equal(refs + 1, Refs("u8atlas"));

		Assert.Equal("true false false true", Lua("Window.cleanParent('u8win/view/content/u8in2')\n" +
			"Window.destroyChildren('u8win/view/content')\n" +
			"return u8_fmt(Window.isExist('u8in2'), Window.isExist('u8win/view/content/u8in2'), Window.isExist('u8win/view/content/u8in'), Window.isExist('u8win/view/content'))"));
		Assert.Equal(0, Harness.Win("u8win/view/content").transform.childCount);
		Lua("Window.destroyWindow('u8in2') Window.destroyWindow('u8win')");
		Assert.Equal("false false", Lua("return u8_fmt(Window.isExist('u8win'), Window.isExist('u8win/title'))"));
		Assert.Equal(refs, Refs("u8atlas"));
	}

	// C2: createMultiItemNode places `node` layouts row-major from the start position, names them
	// from 1, puts the marker frame on each, binds the event and gives bag nodes their slot number;
	// createOneItemNode places one node. Destroying the grid gives back the node atlas's references.
	[Fact]
	public void ItemNodesFillAGrid()
	{
		Boot();
		uint ui1 = Refs("ui1");
		Lua("Window.createWindow('u8frame', 'u8grid', 0, 0, 1, nil)\n" +
			"Window.createMultiItemNode('u8n', 10, 20, 5, 'u8grid', 50, -60, 0, 5, 2, 'OnClick', 'u8_click', 3, true, 'bind|u8atlas:b|1|2|30|40', '', '')\n" +
			"Window.createOneItemNode('u8one', 4, 5, 2, 'u8grid', '', '', 7, '', '', '')");
		Assert.Equal(new Vector3(10, 20, 0), Harness.Win("u8grid/u8n1").transform.localPosition);
		Assert.Equal(new Vector3(60, 20, 0), Harness.Win("u8grid/u8n2").transform.localPosition);
		Assert.Equal(new Vector3(60, -40, 0), Harness.Win("u8grid/u8n4").transform.localPosition);
		Assert.Equal(new Vector3(10, -100, 0), Harness.Win("u8grid/u8n5").transform.localPosition);
		Assert.Null(Harness.Win("u8grid/u8n6"));
		Assert.Equal(new Vector3(4, 5, 0), Harness.Win("u8grid/u8one").transform.localPosition);
		Assert.Equal(7, Harness.Get<uinode>("u8grid/u8one").mGroup);
		Assert.Equal(3, Harness.Get<uinode>("u8grid/u8n4").mGroup);
		Assert.Same(Harness.Get<UILabel>("u8grid/u8n4/num"), Harness.Get<uinode>("u8grid/u8n4").mNumber);
		Assert.Equal(5, Harness.Get<UISprite>("u8grid/u8n1").depth);
		foreach (string n in new[] { "u8grid/u8n1/bind", "u8grid/u8n4/bind" }) {
			UISprite bind = Harness.Get<UISprite>(n);
			Assert.Equal("b", bind.spriteName);
			Assert.Equal(new Vector2(30, 40), bind.localSize);
			Assert.Equal(new Vector3(1, 2, 0), bind.transform.localPosition);
			Assert.Equal(8, bind.depth);
			Assert.False(bind.enabled);
		}
		Assert.Equal("bag 1 bag 4", Lua("return u8_fmt(Window.getUserData('u8grid/u8n1', 0)) .. ' ' .. u8_fmt(Window.getUserData('u8grid/u8n4', 0))"));
		Log();
		UICamera.Tap(Harness.Win("u8grid/u8n4"));
		Assert.StartsWith("click u8grid/u8n4 ", Log());
		Lua("Window.destroyWindow('u8grid')");
		Assert.Equal(ui1, Refs("ui1"));
	}

	// C2: item nodes made in a uiview sit in its content, and their marker frames go on them there,
	// not at the root.
	[Fact]
	public void ItemNodeMarkersInAViewGoOnTheirNode()
	{
		Boot();
		Lua("Window.createWindow('u8frame', 'u8vg', 0, 0, 1, nil)\n" +
			"Window.createMultiItemNode('u8c', 0, 0, 5, 'u8vg/view', 50, -60, 0, 3, 3, '', '', 0, false, '', 'u8lk|u8atlas:b|1|2|30|40', '')");
		Assert.NotNull(Harness.Win("u8vg/view/content/u8c3/u8lk"));
		Assert.Null(Harness.Win("u8lk"));
		Lua("Window.destroyWindow('u8vg')");
	}

	// C3: a tap, press, drag and submit on widgets call their Lua handlers with the path and the
	// event's values; OnUpdate runs each frame; a press plays the layout's click sound; push
	// animation shrinks a pressed button (doubling its collider) and restores it on release.
	// No hero meanwhile (one left by another test would add its freezing and facing to the values).
	[Fact]
	public void EventsReachTheirLuaHandlers()
	{
		Boot();
		localactor hero = pad.sHeroComp;
		pad.sHeroComp = null;
		try {
			Lua("Window.createWindow('u8frame', 'u8ev', 0, 0, 1, nil)\n" +
				"Window.enablePushAnim('u8ev/btn', true)\n" +
				"Window.setWindowEvent('u8ev/btn', 'OnClick', 'u8_click')\n" +
				"Window.setWindowEvent('u8ev/title', 'OnPress', 'u8_press')\n" +
				"Window.setWindowEvent('u8ev/icon', 'OnDrag', 'u8_drag')\n" +
				"Window.setWindowEvent('u8ev/input', 'OnSubmit', 'u8_submit')");
			Log();
			Input.mousePosition = new Vector3(650, 380, 0);
			UICamera.Tap(Harness.Win("u8ev/title"));
			Assert.Equal("press u8ev/title true 10 20 0 0;press u8ev/title false 10 20 0 0", Log());
			Assert.Equal("u8click", GameObject.Find("NGUI Sound").GetComponent<AudioSource>().clip.name);
			UICamera.Drag(Harness.Win("u8ev/icon"), new Vector2(5, -3));
			UICamera.DragEnd(Harness.Win("u8ev/icon"));
			UICamera.Submit(Harness.Win("u8ev/input"));
			Assert.Equal("drag u8ev/icon 5 -3;submit u8ev/input", Log());

			GameObject btn = Harness.Win("u8ev/btn");
			UICamera.Press(btn, true);
			Assert.Equal(new Vector3(20, 20, 0), btn.GetComponent<BoxCollider>().size);
			Harness.Frames(() => false, 10);
			Assert.Equal(0.8f, btn.transform.localScale.x, 3);
			UICamera.Press(btn, false);
			// The touch point is in the shrunken button's local space.
			Assert.Equal("click u8ev/btn 12.5 25 0 0", Log());
			Assert.Equal(new Vector3(10, 10, 0), btn.GetComponent<BoxCollider>().size);
			Input.mousePosition = Vector3.zero;
			Harness.Frames(() => false, 30);
			Assert.Equal(1f, btn.transform.localScale.x, 3);

			Lua("Window.setWindowEvent('u8ev/bar', 'OnUpdate', 'u8_update')");
			Harness.Frames(() => false, 2);
			Lua("Window.destroyWindow('u8ev')");
			Assert.Equal("update u8ev/bar;update u8ev/bar", Log());
		} finally {
			pad.sHeroComp = hero;
		}
	}

	// C4: positions, visibility, styles, depths and colliders set from Lua and read back.
	[Fact]
	public void WindowPropertiesAreSetAndReadBack()
	{
		Boot();
		string got = Lua("Window.createWindow('u8frame', 'u8prop', 0, 0, 1, nil)\n" +
			"Window.setPosition('u8prop/btn', 7, 8, 9)\n" +
			"Window.setPosition('u8prop/icon', 1, 2)\n" +
			"Window.setVisible('u8prop/check', false)\n" +
			"Window.setVisibleEx('u8prop/own', false)\n" +
			"Window.setWindowStyle('u8prop/btn', 'depth', 4)\n" +
			"Window.setWindowStyle('u8prop/btn', 'alpha', 0.5)\n" +
			"Window.setWindowStyle('u8prop/btn', 'rotation', 30)\n" +
			"Window.setWindowStyle('u8prop/icon', 'scale', 2)\n" +
			"Window.setWindowDepth('u8prop/title', 9)\n" +
			"Window.setPanelDepth('u8prop', 12)\n" +
			"Window.setBoxColSize('u8prop/title', 50, 60)\n" +
			"Window.setBoxColCenter('u8prop/title', 1, 2)\n" +
			"Window.setBoxColVisible('u8prop/title', false)\n" +
			"Window.setBoxColSize('u8prop/icon', 5, 6)\n" +
			"Window.setWinShowAll(false)\n" +
			"return u8_fmt(Window.getPosition('u8prop/btn')) .. ' ' .. u8_fmt(Window.getRotate('u8prop/btn'), Window.isVisible('u8prop/check'),\n" +
			"  Window.isVisible('u8prop/title'), Window.getWindowDepth('u8prop/title'), Window.getPanelDepth('u8prop'))");
		bool showAll = windowfunction.winShowAll;
		Lua("Window.setWinShowAll(true)");
		Assert.Equal("7 8 30 false true 9 12", got);
		Assert.False(showAll);
		Assert.Equal(new Vector3(7, 8, 9), Harness.Win("u8prop/btn").transform.localPosition);
		Assert.Equal(new Vector3(1, 2, 0), Harness.Win("u8prop/icon").transform.localPosition);
		Assert.Equal(new Vector3(2, 2, 0), Harness.Win("u8prop/icon").transform.localScale);
		Assert.False(Harness.Get<UISprite>("u8prop/check/button/checkmark").enabled);
		Assert.False(Harness.Get<BoxCollider>("u8prop/check").enabled);
		Assert.Equal(0f, Harness.Get<UISprite>("u8prop/own").alpha);
		Assert.True(Harness.Get<UISprite>("u8prop/own").enabled);
		UISprite btn = Harness.Get<UISprite>("u8prop/btn");
		Assert.Equal(4, btn.depth);
		Assert.Equal(0.5f, btn.alpha);
		BoxCollider box = Harness.Get<BoxCollider>("u8prop/title");
		Assert.Equal(new Vector3(50, 60, 0), box.size);
		Assert.Equal(new Vector3(1, 2, 0), box.center);
		Assert.False(box.enabled);
		Assert.Equal(new Vector3(5, 6, 0), Harness.Get<BoxCollider>("u8prop/icon").size);
		Lua("Window.destroyWindow('u8prop')");
	}

	// C5: the values stored under a key come back to Lua as stored, each key on its own.
	[Fact]
	public void UserDataIsStoredPerKey()
	{
		Boot();
		string got = Lua("Window.createWindow('u8frame', 'u8ud', 0, 0, 1, nil)\n" +
			"Window.setUserData('u8ud/btn', 1, 5, 'x', true, { 7, k = 'v' })\n" +
			"Window.setUserData('u8ud/btn', 2, 'two')\n" +
			"local n, s, b, t = Window.getUserData('u8ud/btn', 1)\n" +
			"return u8_fmt(n, s, b, t[1], t.k, Window.getUserData('u8ud/btn', 2))");
		Lua("Window.destroyWindow('u8ud')");
		Assert.Equal("5 x true 7 v two", got);
	}

	// C7: label text (with "/n" breaks and the pixel-perfect flag), size, printed size, colour,
	// alignment and font; an input's text and size.
	[Fact]
	public void LabelsAndInputs()
	{
		Boot();
		string got = Lua("Window.createWindow('u8frame', 'u8txt', 0, 0, 1, nil)\n" +
			"local w = 'u8txt/title'\n" +
			"Static.setFontSize(w, 10)\n" +
			"Static.setStaticSize(w, 100, 50)\n" +
			"Static.setText(w, 'ab/ncde')\n" +
			"local r = u8_fmt(Static.getText(w) == 'ab\\ncde', Static.getStaticSize(w)) .. ' ' .. u8_fmt(Static.getPrintedSize(w))\n" +
			"Static.setStaticSize(w, 20, 10)\n" +
			"Static.setText(w, 'abcdefgh', true)\n" +
			"r = r .. ' ' .. u8_fmt(Static.getStaticSize(w))\n" +
			"Static.setColorWithChidren('u8txt', 0, 1, 0)\n" +
			"Static.setColour(w, 1, 0.5, 0)\n" +
			"Static.setAlign(w, 3)\n" +
			"Static.setStaticFont(w, 'zlFnt')\n" +
			"Edit.setText('u8txt/input', 'typed')\n" +
			"Edit.setEditSize('u8txt/input', 80, 30)\n" +
			"return r .. ' ' .. Edit.getText('u8txt/input')");
		Assert.Equal("true 100 50 15 20 40 10 typed", got);
		UILabel title = Harness.Get<UILabel>("u8txt/title");
		Assert.Equal(new Color(1, 0.5f, 0, 1), title.color);
		Assert.Equal(NGUIText.Alignment.Right, title.alignment);
		Assert.Same(baselogic.mZLFont, title.bitmapFont);
		UILabel input = Harness.Get<UILabel>("u8txt/input");
		Assert.Equal(new Color(0, 1, 0, 1), input.color);
		Assert.Equal("typed", input.text);
		Assert.Equal(new Vector2(80, 30), input.localSize);
		Lua("Window.destroyWindow('u8txt')");
	}

	// C8: sprite artwork, draw type, flip, fill, sizes, aspect, colour and collider; button artwork
	// per state and enabling; checkbox artwork, size and value; a progress bar's value;
	// System.checkAtlas.
	[Fact]
	public void SpritesButtonsChecksProgress()
	{
		Boot();
		string got = Lua("Window.createWindow('u8frame', 'u8spr', 0, 0, 1, nil)\n" +
			"Frame.setAtlas('u8spr/icon', 'u8atlas', 'b', true)\n" +
			"Frame.setDrawType('u8spr/icon', 3)\n" +
			"Frame.setFlip('u8spr/icon', 2)\n" +
			"Frame.setProgress('u8spr/icon', 0.25)\n" +
			"Frame.setColour('u8spr/icon', 0, 0, 1)\n" +
			"Frame.setAtlasEx('u8spr/own', 'u8atlas:a')\n" +
			"Frame.setFrameSize('u8spr/own', 60, 30)\n" +
			"Frame.setAspect('u8spr/own', 'WIDTH')\n" +
			"Frame.setFrameSizeEx('u8spr/own', 'WIDTH', 120)\n" +
			"Frame.addCollider('u8spr/own')\n" +
			"Button.setAtlas('u8spr/btn', 'u8atlas', 'a', 'b', 'c')\n" +
			"Button.setEnable('u8spr/btn', false)\n" +
			"local r = u8_fmt(Frame.getFrameSizeEx('u8spr/own'))\n" +
			"Check.setAtlas('u8spr/check', 'u8atlas', 'a', 'b')\n" +
			"Check.setCheck('u8spr/check', true)\n" +
			"Progress.setPercent('u8spr/bar', 0.4)\n" +
			"return r .. ' ' .. u8_fmt(Check.isCheck('u8spr/check'), System.checkAtlas('u8atlas:b'), System.checkAtlas('u8atlas:zz'))");
		Assert.Equal("120 60 true true false", got);
		UIAtlas atlas = baselogic.sAtlas["u8atlas"].mAtlas;
		UISprite icon = Harness.Get<UISprite>("u8spr/icon");
		Assert.Same(atlas, icon.atlas);
		Assert.Equal("b", icon.spriteName);
		Assert.Equal(new Vector2(40, 24), icon.localSize);
		Assert.Equal(UIBasicSprite.Type.Filled, icon.type);
		Assert.Equal(UIBasicSprite.Flip.Vertically, icon.flip);
		Assert.Equal(0.25f, icon.fillAmount);
		Assert.Equal(new Color(0, 0, 1, 1), icon.color);
		UISprite own = Harness.Get<UISprite>("u8spr/own");
		Assert.Same(atlas, own.atlas);
		Assert.Equal("a", own.spriteName);
		Assert.Equal(new Vector3(120, 60, 0), Harness.Get<BoxCollider>("u8spr/own").size);
		UISprite btn = Harness.Get<UISprite>("u8spr/btn");
		Assert.Equal("c", btn.spriteName);
		Assert.False(Harness.Get<UIButton>("u8spr/btn").isEnabled);
		Assert.Equal(new Vector2(30, 20), btn.localSize);
		Lua("Button.setEnable('u8spr/btn', true) Button.setButtonSize('u8spr/btn', 70, 35) Check.setCheckSize('u8spr/check', 50, 44)");
		Assert.Equal("a", btn.spriteName);
		Assert.Equal(new Vector2(70, 35), btn.localSize);
		Assert.Equal("a", Harness.Get<UISprite>("u8spr/check/button").spriteName);
		UISprite mark = Harness.Get<UISprite>("u8spr/check/button/checkmark");
		Assert.Equal("b", mark.spriteName);
		Assert.Equal(new Vector2(50, 44), mark.localSize);
		Assert.Equal(UIBasicSprite.Type.Sliced, mark.type);
		Assert.Equal(new Vector2(40, 24), Harness.Get<UIWidget>("u8spr/check").localSize);
		Assert.Equal(new Vector3(50, 44, 0), Harness.Get<BoxCollider>("u8spr/check").size);
		Assert.True(Harness.Get<UIToggle>("u8spr/check").value);
		Assert.Equal(0.4f, Harness.Get<UIProgressBar>("u8spr/bar").value);
		Lua("Window.destroyWindow('u8spr')");
	}

	// Rule: a call on a path that is not a window prints that it was not found and returns nothing.
	[Fact]
	public void MissingWindowPrintsAndReturnsNothing()
	{
		Boot();
		TextWriter stdout = Console.Out;
		StringWriter captured = new StringWriter();
		Console.SetOut(captured);
		string got;
		try {
			got = Lua("return u8_fmt(select('#', Window.getPosition('u8nope')), select('#', Window.getUserData('u8nope', 1)),\n" +
				"  select('#', Static.getText('u8nope/a')), select('#', Frame.getFrameSizeEx('u8nope')), select('#', Check.isCheck('u8nope')))");
		} finally {
			Console.SetOut(stdout);
		}
		Assert.Equal("0 0 0 0 0", got);
		Assert.Contains("窗口对象 - u8nope没有找到", captured.ToString());
		Assert.Contains("窗口对象 - u8nope/a没有找到", captured.ToString());
	}

	// Rule: a "module:function" handler (window event or global event) loads its module script,
	// once, and calls the function; registering an event again replaces its function.
	[Fact]
	public void ModuleHandlersLoadTheirModule()
	{
		Boot();
		Lua("Window.createWindow('u8frame', 'u8mw', 0, 0, 1, nil)\n" +
			"Window.setWindowEvent('u8mw/btn', 'OnClick', 'u8_click')\n" +
			"Window.setWindowEvent('u8mw/btn', 'OnClick', 'u8mod:u8_modClick')\n" +
			"System.setGlobalEvent('u8_global', 'u8mod:u8_modGlobal')");
		Log();
		UICamera.Tap(Harness.Win("u8mw/btn"));
		baselogic.fireGlobalEvent("u8_global", "g1");
		Lua("Window.destroyWindow('u8mw')");
		Assert.Equal("", Log());
		Assert.Equal("click u8mw/btn;global g1; 1", Lua("return u8_modLog .. ' ' .. u8_modLoads"));
	}

	// Rule: a nil user-data value removes that key only; a stored value can be read again.
	[Fact]
	public void NilUserDataRemovesTheKey()
	{
		Boot();
		string got = Lua("Window.createWindow('u8frame', 'u8nil', 0, 0, 1, nil)\n" +
			"Window.setUserData('u8nil', 1, 'a')\n" +
			"Window.setUserData('u8nil', 2, 'b')\n" +
			"local first = Window.getUserData('u8nil', 2)\n" +
			"Window.setUserData('u8nil', 1, nil)\n" +
			"return u8_fmt(select('#', Window.getUserData('u8nil', 1)), first, Window.getUserData('u8nil', 2))");
		Lua("Window.destroyWindow('u8nil')");
		Assert.Equal("0 b b", got);
	}
}
