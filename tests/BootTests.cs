/*
 * Boots the game's first scene through EngineHost and follows it frame by frame: the fade through
 * the startup logos, the buttons leading to the spoilers and start screens, the start screen's
 * log-on query and its unpausing start button, and pausing. Until steps the game a thirtieth of a
 * second at a time and fails the test if its condition is still false after 20 seconds.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Jobs 1 to 3: boot, startup logos, start screen.</summary>
public class BootTests : EngineTest
{
	static void Boot()
	{
		EngineHost.BuildScene("Main", FirstScene.Build);
	}

	static Color FadeColour()
	{
		// Reads the fader's non-public instance field FadeCol by reflection, so renaming that
		// field breaks these tests.
		return (Color)typeof(ScreenFader).GetField("FadeCol", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Object.FindObjectOfType<ScreenFader>());
	}

	[Fact]
	public void BootKeepsGameMasterAndFadesThroughStartupLogos()
	{
		Boot();
		EngineHost.RunFrame();
		Assert.True(FadeColour().a > 0f);
		Until(() => SceneManagerName() == "StartupLogos");
		Assert.True(FadeColour().a >= 0.95f);
		Assert.True(GameMaster.instance);
		Assert.NotNull(GameObject.Find("EpisodeManager"));
		// The alpha must return to exactly 0, which means the fade-in after the logos has
		// finished.
		Until(() => FadeColour().a == 0f);
		Assert.NotNull(Object.FindObjectOfType<StartupLogosLogic>());
	}

	static string SceneManagerName()
	{
		return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
	}

	[Fact]
	public void StartupLogosButtonsLoadSpoilersAndStartScreen()
	{
		Boot();
		Until(() => SceneManagerName() == "StartupLogos");
		Object.FindObjectOfType<StartupLogosLogic>().LoadSpoilersScreen();
		Until(() => SceneManagerName() == "Spoilers");
		Object.FindObjectOfType<StartupLogosLogic>().StartGame();
		Until(() => SceneManagerName() == "StartScreen");
	}

	[Fact]
	public void StartScreenLogsOnAndStartLoadsShipScreenUnpaused()
	{
		Boot();
		Until(() => SceneManagerName() == "StartupLogos");
		Object.FindObjectOfType<StartupLogosLogic>().StartGame();
		Until(() => SceneManagerName() == "StartScreen");
		EngineHost.RunFrame();
		Assert.Equal("LogOn", GameServerStandIn.LastQuery["command"]);
		Assert.Equal(Color.black, EpisodeManager.instance.ThemeDefs.SpaceBoxMaterial.GetColor("_Tint"));
		GameMaster.instance.PauseGame(true);
		Object.FindObjectOfType<UIStartMenu>().OnPressedStart();
		Assert.False(GameMaster.instance.IsPaused());
		Assert.Equal(1f, Time.timeScale);
		Until(() => SceneManagerName() == "ShipScreen");
	}

	[Fact]
	public void PauseTwiceNeedsOneResume()
	{
		Boot();
		EngineHost.RunFrame();
		GameMaster.instance.PauseGame(true);
		GameMaster.instance.PauseGame(true);
		Assert.Equal(0f, Time.timeScale);
		// The game was paused twice, yet one resume gives back a time scale of 1, so pauses are
		// not counted up.
		GameMaster.instance.PauseGame(false);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(GameMaster.instance.IsPaused());
	}
}
