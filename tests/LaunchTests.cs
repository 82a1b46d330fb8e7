using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Jobs A1-A4: the update screen, the resource update on first run, the launch and the app's
// lifecycle, through a boot of the client as the host does it.
public class LaunchTests
{
	// A1 and A3: the update screen comes from the APK and the launch reaches the ready state with
	// the templates Lua read from data.client; the SDK login answer logs in to the game server.
	[Fact]
	public void LaunchReachesTheReadyState()
	{
		Harness.Boot();
		GameObject frame = GameObject.Find("resupdateframe");
		Assert.NotNull(frame.GetComponent<ResUpdate>());
		Assert.Equal("shield", Harness.Lua("return tpl.item[2].text"));
		Assert.Equal(2.25, Harness.Lua("return tpl.item[2].value"));
		Assert.True(baselogic.mScriptLoadOK);
		Assert.True(Harness.Frames(() => Harness.Game.Received.Any(p => p.id == 1), 300));
	}

	// A2, first run: the APK's content is unpacked into the write path, with done.txt and the
	// APK's version written.
	[Fact]
	public void FirstRunUnpacksTheApk()
	{
		Harness.Boot();
		string persistent = Application.persistentDataPath;
		Assert.True(File.Exists(Path.Combine(persistent, "done.txt")));
		Assert.Equal("1.0.0", File.ReadAllText(Path.Combine(persistent, "version.txt")));
		Assert.True(File.Exists(baselogic.writePath + "/assetbundles/script/entry.assetbundle"));
		Assert.True(File.Exists(baselogic.writePath + "/StreamingAssets/data.client"));
	}
}
