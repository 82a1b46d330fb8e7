using System;
using System.Threading;
using UnityEngine;
using Xunit;

// Issue 9: tweens (C6), UI animations (C9), rich text (C10), item slots (C11), lucky draw (C12) and
// scroll views (C13), driven from Lua as scripts do. Windows, layouts and Lua globals start with u9.
public class UiMotionTests
{
	static UiMotionTests()
	{
		Harness.Boot();
		Harness.Lua(
			"function u9_cb(name, arg) u9_got = name .. ':' .. tostring(arg) end\n" +
			"function u9_link(path, param) u9_link_got = path .. '|' .. param end\n" +
			"function u9_win(layout, name, x, y) Window.createWindow(layout, name, x or 0, y or 0, 1) end");
	}

	static void Frames(int n)
	{
		Harness.Frames(() => false, n);
	}

	static void Near(float expected, float actual)
	{
		Assert.True(Math.Abs(expected - actual) < 0.01f, "expected " + expected + ", got " + actual);
	}

	// C6: a Window.runAction sequence moves, moves by, scales, rotates and fades the window over
	// frames, then after a delay calls Lua with the window's name and the callback's argument;
	// global:moveto takes another window to the first one's world position.
	[Fact]
	public void RunActionPlaysASequenceOverFrames()
	{
		Harness.Lua("u9_win('u9box', 'u9a') u9_win('u9box', 'u9b', -50, -50) u9_got = nil\n" +
			"u9_id = Window.runAction('u9a', 1, 'moveto', 0.5, 30, 60, 'moveby', 0.5, 10, 0, 'scaleto', 0.5, 2,\n" +
			"  'rotateto', 0.5, 90, 'fadeout', 0.5, 'delay', 0.5, 'callback', 'u9_cb', 'k7')");
		Assert.IsType<double>(Harness.Lua("return u9_id"));
		Transform a = Harness.Win("u9a").transform;
		Frames(8);
		Assert.InRange(a.localPosition.x, 1f, 29f);
		Assert.Null(Harness.Lua("return u9_got"));
		Assert.True(Harness.Frames(() => Harness.Lua("return u9_got") != null, 150));
		Assert.Equal("u9a:k7", Harness.Lua("return u9_got"));
		Assert.Equal(new Vector3(40, 60, 0), a.localPosition);
		Assert.Equal(new Vector3(2, 2, 0), a.localScale);
		Near(90f, a.rotation.eulerAngles.z);
		Assert.Equal(0f, Harness.Get<UISprite>("u9a").alpha);

		Harness.Lua("u9_id = Window.runAction('u9b', 1, 'global:moveto', 'u9a', 0.3, 'callback', 'u9_cb', 'g')");
		Frames(15);
		Assert.Equal(new Vector3(40, 60, 0), Harness.Win("u9b").transform.position);
		// The commands after global:moveto run too, and the id comes back.
		Assert.Equal("u9b:g", Harness.Lua("return u9_got"));
		Assert.IsType<double>(Harness.Lua("return u9_id"));

		// An unknown command is a Lua error naming it.
		Assert.Contains("不支持动作命令 - spin", (string)Harness.Lua("local ok, e = pcall(Window.runAction, 'u9b', 1, 'spin', 1) return e"));
	}

	// C6: System.runAction runs on an object found by path: moveby with z, rotateby (added around
	// the local axes) and a callback.
	[Fact]
	public void SystemRunActionMovesAnObjectByPath()
	{
		Harness.Lua("u9_win('u9box', 'u9s', 10, 0) u9_got = nil\n" +
			"System.runAction('u9s', 1, 'moveby', 0.3, 5, 6, 7, 'rotateby', 0.3, 0, 0, 45, 'callback', 'u9_cb', 's')");
		Assert.True(Harness.Frames(() => Harness.Lua("return u9_got") != null, 60));
		Assert.Equal("u9s:s", Harness.Lua("return u9_got"));
		Transform s = Harness.Win("u9s").transform;
		Assert.Equal(new Vector3(15, 6, 7), s.localPosition);
		Near(45f, s.rotation.eulerAngles.z);
	}

	// C6: System.runAction with loops -1 plays for ever: past the end of one play the yoyo is on its
	// way back.
	[Fact]
	public void SystemRunActionLoopsForEver()
	{
		Harness.Lua("u9_win('u9box', 'u9y', 10, 0) u9_id = System.runAction('u9y', -1, 'moveby', 0.3, 30, 0, 0)");
		Frames(15);
		float x = Harness.Win("u9y").transform.localPosition.x;
		Harness.Lua("Window.stopAction('u9y', u9_id)");
		Assert.InRange(x, 11f, 39f);
	}

	// C6: stopAction with the id runAction returned stops that sequence where it is; -1 stops
	// every sequence.
	[Fact]
	public void StopActionStopsByIdAndAll()
	{
		Harness.Lua("u9_win('u9box', 'u9t1') u9_win('u9box', 'u9t2')\n" +
			"u9_id = Window.runAction('u9t1', 1, 'moveby', 1, 100, 0, 'fadein', 1)");
		Transform t1 = Harness.Win("u9t1").transform;
		Frames(3);
		Harness.Lua("Window.stopAction('u9t1', u9_id)");
		float x = t1.localPosition.x;
		Assert.InRange(x, 1f, 99f);
		Frames(40);
		Assert.Equal(x, t1.localPosition.x);

		Harness.Lua("Window.runAction('u9t1', 1, 'moveby', 1, 100, 0) Window.runAction('u9t2', 1, 'moveby', 1, 0, 100)");
		Frames(3);
		Harness.Lua("Window.stopAction('u9t1', -1)");
		Vector3 p1 = t1.localPosition, p2 = Harness.Win("u9t2").transform.localPosition;
		Assert.True(p1.x > x && p2.y > 0);
		Frames(40);
		Assert.Equal(p1, t1.localPosition);
		Assert.Equal(p2, Harness.Win("u9t2").transform.localPosition);
	}

	// C9: playUIAnimate plays the window's uianimate frame by frame, stopUIAnimate holds the
	// given frame (frame 1 without one); playTween pauses the UITweener and resumes it.
	[Fact]
	public void UIAnimateAndTweenPlayAndStop()
	{
		Harness.Lua("u9_win('u9box', 'u9c') Frame.playUIAnimate('u9c')");
		UISprite sprite = Harness.Get<UISprite>("u9c");
		Assert.Equal("u9a1", sprite.spriteName);
		Frames(4);
		Assert.Equal("u9a2", sprite.spriteName);
		Harness.Lua("Frame.stopUIAnimate('u9c', 3)");
		Frames(10);
		Assert.Equal("u9a3", sprite.spriteName);
		Harness.Lua("Frame.stopUIAnimate('u9c')");
		Assert.Equal("u9a1", sprite.spriteName);

		Frames(2);
		TweenAlpha tween = Harness.Get<TweenAlpha>("u9c/fade");
		Harness.Lua("Frame.playTween('u9c', false)");
		float paused = tween.tweenFactor;
		Frames(5);
		Assert.Equal(paused, tween.tweenFactor);
		Harness.Lua("Frame.playTween('u9c', true)");
		Frames(5);
		Assert.True(tween.tweenFactor > paused);
		Assert.True(Harness.Get<UISprite>("u9c/fade").alpha < 1f);
	}

	// C10: setText lays a text (wrapped at the width of 100: 9 characters of 10.5), an image
	// (40x30) on the text's second row, a line break and an animation (24x24) into child widgets
	// of the content; a tap on the linked text calls its Lua callback with the path and parameter.
	[Fact]
	public void RichTextLaysOutNodesAndCallsLinks()
	{
		Harness.Lua("u9_win('u9rich', 'u9r') u9_link_got = nil\n" +
			"RichStatic.setText('u9r', \"<TextNode Text='abcdefghijkl' FontSize='20' Callback='u9_link' Param='p1'/>\" ..\n" +
			"  \"<TexNode Tex='u9atlas:u9img'/><BR/><AniNode AniTex='u9atlas:u9ani' FPS='10'/>\")");
		Transform content = Harness.Win("u9r").transform.FindChild("content");
		Assert.Equal(4, content.childCount);
		Assert.Equal("abcdefghi", content.FindChild("rs1").GetComponent<UILabel>().text);
		Assert.Equal("jkl", content.FindChild("rs2").GetComponent<UILabel>().text);
		Assert.Equal("u9img", content.FindChild("rs3").GetComponent<UISprite>().spriteName);
		Assert.NotNull(content.FindChild("rs4").GetComponent<UISpriteAnimation>());
		Assert.Equal(new Vector3(31.5f + 20, -20 - 15, 0), content.FindChild("rs3").localPosition);
		Assert.Equal(74.0, Harness.Lua("return RichStatic.getHeight('u9r')"));
		Assert.Equal(100.0, Harness.Lua("return RichStatic.getWidth('u9r')"));

		UICamera.Tap(content.FindChild("rs2").gameObject);
		Assert.Equal("u9r/content/rs2|p1", Harness.Lua("return u9_link_got"));

		Harness.Lua("RichStatic.setText('u9r', \"<TextNode Text='ab' FontSize='20'/>\")");
		Frames(1);
		Assert.Equal(1, content.childCount);
		Assert.Equal(21.0, Harness.Lua("return RichStatic.getWidth('u9r')"));
	}

	// C11: the Node calls set an item slot's frame, icon, count, quality border, colours and red
	// frame; hover moves between the slots of a group; resetNode and ResetItemNode clear them.
	[Fact]
	public void NodeCallsSetAndResetASlot()
	{
		Harness.Lua("u9_win('u9node', 'u9n1') u9_win('u9node', 'u9n2')\n" +
			"Node.setNodeFrame('u9n1', 'u9atlas:u9frame') Node.setDisplayFrame('u9n1', 'u9img') Node.setNumber('u9n1', 5)\n" +
			"Node.setNodeQuality('u9n1', 3) Node.setNodeColour('u9n1', 0.5, 0.5, 0.5) Node.setNodeQualityEffectColor('u9n1', 1, 0, 0)\n" +
			"Node.showNodeRedFrame('u9n1', true)\n" +
			"Node.setItemNode('u9n2', 'u9img', 1, 2, false, false, false, '', 1, 1, 1)\n" +
			"Node.setNodeGroup('u9n1', 7) Node.setNodeGroup('u9n2', 7) Node.setNodeHover('u9n1') Node.setNodeHover('u9n2')");
		uinode n1 = Harness.Get<uinode>("u9n1"), n2 = Harness.Get<uinode>("u9n2");
		Assert.Equal("u9frame", n1.mFrame.spriteName);
		Assert.Equal("u9img", n1.mDisplay.spriteName);
		Assert.Equal("5", n1.mNumber.text);
		Assert.Equal("quality3", n1.mQuality.spriteName);
		Assert.Equal(new Color(0.5f, 0.5f, 0.5f), n1.mFrame.color);
		Assert.Equal(new Color(1, 0, 0), n1.mQuality.color);
		Assert.True(n1.mRedFrame.enabled);
		Assert.Equal("", n2.mNumber.text);
		Assert.Equal("quality2", n2.mQuality.spriteName);
		Assert.False(n2.mRedFrame.enabled);
		Assert.False(n1.mHover.enabled);
		Assert.True(n2.mHover.enabled);

		Harness.Lua("Node.resetNode('u9n1') Node.ResetItemNode('u9n2')");
		foreach (uinode n in new[] { n1, n2 }) {
			Assert.False(n.mFrame.enabled || n.mDisplay.enabled || n.mQuality.enabled || n.mRedFrame.enabled || n.mHover.enabled);
			Assert.Equal("", n.mNumber.text);
			Assert.Equal(Color.white, n.mFrame.color);
		}

		// A window without a uinode gets one from setNodeFrame, on its own sprite.
		Harness.Lua("u9_win('u9box', 'u9n3') Node.setNodeFrame('u9n3', 'u9frame')");
		Assert.Equal("u9frame", Harness.Get<UISprite>("u9n3").spriteName);
	}

	// C12: Lucky.addItem fills the draw; startLucky runs the marker one full turn and on to slot 3,
	// where it stops and shows slot 3's pop text.
	[Fact]
	public void LuckyDrawStopsOnTheDrawnSlot()
	{
		Harness.Lua("u9_win('u9lucky', 'u9lk')\n" +
			"for i = 1, 4 do Lucky.addItem('u9lk', 100 + i, 'item' .. i) end\n" +
			"Lucky.startLucky('u9lk', 3, 1, 1)");
		uilucky lucky = Harness.Get<uilucky>("u9lk");
		Assert.Equal(new uint[] { 101, 102, 103, 104 }, lucky.mItems.ToArray());
		Frames(6);
		Assert.Equal("", lucky.mPopLabel.text);
		Frames(30);
		Assert.Equal(2, lucky.mCurrent);
		Assert.Equal(new Vector3(100, 0, 0), lucky.mSelect.localPosition);
		Assert.Equal("item3", lucky.mPopLabel.text);

		// A draw onto the slot the marker stands on, with no turns, shows its pop text at once.
		Harness.Lua("Lucky.startLucky('u9lk', 3, 1, 0)");
		Frames(2);
		Assert.Equal("item3", lucky.mPopLabel.text);
	}

	// C13: the View calls size, clip, move, reset and centre a uiview's content.
	[Fact]
	public void ViewCallsScrollTheContent()
	{
		Harness.Lua("u9_win('u9view', 'u9v') View.setContentSize('u9v', 200, 100) View.setMovement('u9v', 'vert')");
		Frames(2);
		UIPanel panel = Harness.Get<UIPanel>("u9v/content");
		Transform content = panel.transform;
		Assert.Equal(200, Harness.Get<UIWidget>("u9v").width);
		Assert.Equal(new Vector4(100, -50, 200, 100), panel.baseClipRegion);
		Assert.Equal(UIScrollView.Movement.Vertical, Harness.Get<UIScrollView>("u9v/content").movement);

		Harness.Lua("View.setPosition('u9v', 0, 30)");
		Assert.Equal(new Vector3(0, 30, 0), content.localPosition);
		Assert.Equal(new Vector2(0, -30), panel.clipOffset);
		Harness.Lua("View.resetPosition('u9v')");
		Assert.Equal(Vector3.zero, content.localPosition);
		Harness.Lua("View.setContentCliping('u9v', 50, -40, 100, 80)");
		Assert.Equal(new Vector4(50, -40, 100, 80), panel.baseClipRegion);
		Harness.Lua("View.setContentSize('u9v', 200, 100) View.setPositionWithTween('u9v', 0, 60)");
		Frames(60);
		Assert.Equal(new Vector3(0, 60, 0), content.localPosition);

		// i2 sits 40 below the clip centre: the view springs on by 40.
		Harness.Lua("View.centerOnChild('u9v', 'u9v/content/grid/i2')");
		Frames(60);
		Assert.Equal(new Vector3(0, 100, 0), content.localPosition);
		Assert.Equal("u9v/content/grid/i2", Harness.Lua("return View.getViewCenterObj('u9v')"));

		Harness.Lua("View.setClipOffset('u9v/content', 0, -40, true)");
		Assert.Equal(new Vector3(0, 40, 0), content.localPosition);
		Assert.Equal(40.0, Harness.Lua("local x, y = View.getViewInitPos('u9v/content') return y"));
		Assert.Equal(true, Harness.Lua("return View.isZero('u9v/content')"));
		Harness.Lua("View.setClipOffset('u9v/content', 0, -100)");
		Assert.Equal(false, Harness.Lua("return View.isZero('u9v/content')"));
		// With the content at 100, a tween still springs to the target itself.
		Harness.Lua("View.setPositionWithTween('u9v', 0, 30)");
		Frames(60);
		Assert.Equal(new Vector3(0, 30, 0), content.localPosition);
	}

	// C13: Window.setViewInRightPosition, keepMoveView and setMostFront on a uiview's content panel.
	[Fact]
	public void WindowCallsOnAScrollViewContent()
	{
		Harness.Lua("u9_win('u9view', 'u9w') View.setContentSize('u9w', 200, 100)");
		Frames(2);
		UIPanel panel = Harness.Get<UIPanel>("u9w/content");
		Harness.Lua("Window.setViewInRightPosition('u9w/content', 50)");
		Assert.Equal(new Vector2(0, 50), panel.clipOffset);
		Assert.Equal(-50f, panel.transform.localPosition.y);

		// Content 300 high in a view 100 high: the view moves so that its last 100 show.
		Harness.Lua("Window.keepMoveView('u9w/content', 300, false)");
		Assert.Equal(-50f, panel.transform.localPosition.y);
		Harness.Lua("Window.keepMoveView('u9w/content', 300, true)");
		Assert.Equal(200f, panel.transform.localPosition.y);
		Assert.Equal(-200f, panel.clipOffset.y);

		Renderer model = Harness.Win("u9w/content/model").GetComponent<Renderer>();
		Assert.Equal(3000, model.sharedMaterial.renderQueue);
		Harness.Lua("Window.setMostFront('u9w/content', true)");
		Frames(1);
		Assert.Equal(4000, model.sharedMaterial.renderQueue);
		Harness.Lua("Window.setMostFront('u9w/content', false)");
		Frames(1);
		Assert.Equal(3000, model.sharedMaterial.renderQueue);
	}

	// C10: in fixed style a character wider than the box takes a row of its own (the layout looped for
	// ever, adding rows); run on a thread, so that a loop ends at its next font lookup and fails.
	[Fact]
	public void RichTextPlacesACharacterWiderThanTheBox()
	{
		Harness.Lua("u9_win('u9rich', 'x23uw') RichStatic.setContentSize('x23uw', 10, 40)");
		Font font = baselogic.mFontObj;
		Thread t = new Thread(() => { try { Harness.Lua("RichStatic.setText('x23uw', \"<TextNode Text='\u00e9a' FontSize='40'/>\")"); } catch (Exception) { } });
		t.Start();
		if (!t.Join(2000)) {
			baselogic.mFontObj = null;
			t.Join();
			baselogic.mFontObj = font;
			Assert.Fail("the layout did not end");
		}
		Transform content = Harness.Win("x23uw").transform.FindChild("content");
		Assert.Equal("\u00e9", content.FindChild("rs1").GetComponent<UILabel>().text);
		Assert.Equal("a", content.FindChild("rs2").GetComponent<UILabel>().text);
		Assert.Equal(80.0, Harness.Lua("return RichStatic.getHeight('x23uw')"));
	}

	// C13: a view whose centring has centred nothing yet (an empty grid) gives an empty name (reading
	// the unset centred item threw).
	[Fact]
	public void ViewCenterObjOfAnEmptyGridIsEmpty()
	{
		Harness.Lua("u9_win('x23uview', 'x23uv')");
		Frames(2);
		Assert.Equal("", Harness.Lua("return View.getViewCenterObj('x23uv')"));
		Assert.Equal("", Harness.Lua("return View.getGridCenterObj('x23uv')"));
	}

	// C10: an underlined text wrapped in fixed style: only the segment holding the closing tag gives
	// back its width, and the second row starts at the left (the first lost it too, shifting the rest).
	[Fact]
	public void RichTextUnderlineWrapsOntoTheNextRow()
	{
		Harness.Lua("u9_win('u9rich', 'x23uu') RichStatic.setText('x23uu', \"<TextNode Text='[u]abcdefghijkl[/u]' FontSize='20'/>\")");
		Transform content = Harness.Win("x23uu").transform.FindChild("content");
		Assert.Equal(new Vector3(48, -10, 0), content.FindChild("rs1").localPosition);
		Assert.Equal("[u]jkl[/u]", content.FindChild("rs2").GetComponent<UILabel>().text);
		Assert.Equal(new Vector3(17.5f, -30, 0), content.FindChild("rs2").localPosition);
	}

	// C10: in autoinc style a text sits on its row like a fixed one, centred a half font size down
	// (it was placed by the panel's height); an animation is sized by its first frame, 24x24 (it took
	// the atlas's first sprite, 40x30).
	[Fact]
	public void RichTextAutoincPlacesPiecesOnTheRow()
	{
		Harness.Lua("u9_win('u9rich', 'x23ua') RichStatic.setStyle('x23ua', 'autoinc')\n" +
			"RichStatic.setText('x23ua', \"<TextNode Text='ab' FontSize='20'/><BR/><AniNode AniTex='u9atlas:u9ani' FPS='10'/>\")");
		Transform content = Harness.Win("x23ua").transform.FindChild("content");
		Assert.Equal(new Vector3(15, -10, 0), content.FindChild("rs1").localPosition);
		Assert.Equal(new Vector3(12, -32, 0), content.FindChild("rs2").localPosition);
	}

	// C6: Window.runAction with loops -1 plays for ever, as System.runAction does (it played once).
	[Fact]
	public void WindowRunActionLoopsForEver()
	{
		Harness.Lua("u9_win('u9box', 'x23uy') u9_id = Window.runAction('x23uy', -1, 'moveby', 0.3, 30, 0)");
		Frames(15);
		float x = Harness.Win("x23uy").transform.localPosition.x;
		Harness.Lua("Window.stopAction('x23uy', u9_id)");
		Assert.InRange(x, 1f, 29f);
	}
}
