using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Jobs 4 to 7: server log-on, ship screen, tab screen, episode progression.</summary>
public class ShellTests : EngineTest
{
	static EpisodeManager EM { get { return EpisodeManager.instance; } }
	static ScoreManager SM { get { return ScoreManager.instance; } }

	// The first scene with a second episode (one single-scene game) and an animated sequence ending the first,
	// a message screen and a tab screen with their parts, and a ship screen.
	static void Boot()
	{
		EngineHost.BuildScene("Main", () =>
		{
			FirstScene.Build();
			var em = Object.FindObjectOfType<EpisodeManager>();
			em.Episodes.Episodes[0].Sequences.Add(new EpisodeDefs.EpisodeSequence { Type = EpisodeDefs.SequenceType.AnimatedSequence, AnimatedSequenceSceneName = "Outro" });
			var game = new EpisodeDefs.EpisodeSequence { Type = EpisodeDefs.SequenceType.SubGame, SubGame = CommonDefs.EpisodeSubGame.Gunner, Content = CommonDefs.EpisodeGameContent.RimmerHostage };
			em.Episodes.Episodes.Add(new EpisodeDefs.EpisodeDefinition { EpisodeName = "Episode Two", Sequences = new System.Collections.Generic.List<EpisodeDefs.EpisodeSequence> { game } });
			em.Games.EpisodeGames = em.Games.EpisodeGames.Append(new GameDefinitions.EpisodeGameDefinition { SubGameType = CommonDefs.EpisodeSubGame.Gunner, SubGameContent = CommonDefs.EpisodeGameContent.RimmerHostage, SceneName = "Hostage", NumStages = 1, StagesAreDifferentScenes = false }).ToArray();
			em.Games.EpisodeGameStartIndex = new[] { 0, 1 };
			em.ThemeDefs.SpaceBoxes = new ThemeDefinitions.SpaceBoxDefinition[3];
			var master = GameMaster.instance ?? Object.FindObjectOfType<GameMaster>();
			var msg = Prefab<MessageScreenLogic>("MessageScreen");
			msg.Message = Make<Text>("Message", msg.transform);
			msg.UpdateVO = msg.gameObject.AddComponent<AudioSource>();
			master.MessageScreenPrefab = msg.transform;
			master.TabScreenPrefab = TabPrefab(em.Games).transform;
			EngineHost.RegisterScene("ShipScreen", () => ShipScreen(em.ThemeDefs));
		});
		EngineHost.RunFrame();
	}

	static T Prefab<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		go.SetActive(false);
		EngineHost.MakePrefab(go);
		return go.AddComponent<T>();
	}

	static Transform Part(Transform parent, string name) { return Make<Transform>(name, parent); }

	static Button Btn(Transform parent, string name, string label = "Text")
	{
		var b = Make<Image>(name, parent).gameObject.AddComponent<Button>();
		Make<Text>(label, b.transform);
		return b;
	}

	static TabScreen TabPrefab(GameDefinitions games)
	{
		var t = Prefab<TabScreen>("TabScreen");
		Transform r = t.transform;
		t.Games = games;
		t.Profile = Part(r, "Profile").gameObject;
		t.Episodes = Part(r, "Episodes").gameObject;
		t.Collections = Part(r, "Collections").gameObject;
		t.UnlockEpisode = Part(r, "Unlock").gameObject;
		t.UnlockEpisodeText = Make<Text>("UnlockText", t.UnlockEpisode.transform);
		t.LeaderboardsIcon = Part(r, "Icon");
		t.CollectionList = Part(t.Collections.transform, "List");
		for (int i = 0; i < 3; i++)
			Make<Image>("Got", Btn(t.CollectionList, "Item").transform);
		t.CollectedText = Make<Text>("Collected", r);
		t.ProfilePic = Make<Image>("Pic", r);
		t.FacebookPic = t.ProfilePic;
		t.SpaceMilesScore = Make<Text>("Miles", r);
		t.EnergyScore = Make<Text>("Energy", r);
		t.PlayerID = Make<Text>("ID", r);
		t.FacebookText = Make<Text>("FB", r);
		t.GamesScroller = Make<ScrollRect>("Scroller", r);
		t.EpisodeButtons = Part(r, "EpisodeButtons");
		t.EpisodeChapterButtons = new Transform[2];
		for (int e = 0; e < 2; e++)
		{
			Btn(t.EpisodeButtons, "Ep" + e);
			t.EpisodeChapterButtons[e] = Part(t.GamesScroller.transform, "Chapter" + e);
			for (int g = 0; g < 2 - e; g++)
				Btn(t.EpisodeChapterButtons[e], "Game" + g, "Score");
		}
		t.ProfileButton = Btn(r, "ProfileButton");
		t.EpisodeButton = Btn(r, "EpisodeButton");
		t.CollectionsButton = Btn(r, "CollectionsButton");
		t.ProfileButtonText = t.ProfileButton.GetComponentInChildren<Text>(true);
		t.EpisodeButtonText = t.EpisodeButton.GetComponentInChildren<Text>(true);
		t.CollectionsButtonText = t.CollectionsButton.GetComponentInChildren<Text>(true);
		t.SelectedButtonBackground = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
		return t;
	}

	// The ship screen: its episode name, leaderboards icon and Kryten's one-line tutorial.
	static void ShipScreen(ThemeDefinitions themes)
	{
		var ship = Make<UIShipScreen>("ShipScreen");
		ship.ThemeDefs = themes;
		ship.EpisodeName = Make<Text>("EpisodeName", ship.transform);
		ship.LeaderbaordsIcon = Part(ship.transform, "Icon");
		var tut = Make<TutorialKrytenLogic>("KrytenTutorial", ship.transform);
		ship.KrytenTutorial = tut.transform;
		tut.TextBox = Make<SpeechBox>("Speech", tut.transform);
		tut.TextBox.TheText = Make<Text>("Text", tut.TextBox.transform);
		tut.TextBox.TextTyping = tut.TextBox.TextSkipped = tut.TextBox.gameObject.AddComponent<AudioSource>();
		tut.TutTexts = new[] { new TutorialKrytenLogic.TutorialText { Text = "Hello." } };
	}

	static string Scene() { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; }

	static void Until(System.Func<bool> done, float seconds = 10f)
	{
		for (float t = 0f; t < seconds && !done(); t += 1f / 30f)
			EngineHost.RunFrame(1f / 30f);
		Assert.True(done());
	}

	static void Load(string scene)
	{
		GameMaster.LoadScene(scene);
		Until(() => Scene() == scene);
		EngineHost.RunFrame();
	}

	static void LogOn(string reply)
	{
		GameServerStandIn.Reply = reply;
		DatabaseInterface.instance.LogOn();
		EngineHost.RunFrame();
	}

	static MessageScreenLogic Message() { return Object.FindObjectOfType<MessageScreenLogic>(); }

	[Fact]
	public void LogOnSendsStateAndAppliesEachReplyKey()
	{
		Social.SetLocalUser("Dave", "G42");
		Facebook.Unity.FB.SetLocalUser("fb9", "Dave L", "dave@example.com");
		Boot();
		SocialHandler.instance.FacebookLogin();
		LogOn("playerID=7,message=Hello,predac=100,bartle=60,wrent1=2,wrent2=1");
		var q = GameServerStandIn.LastQuery;
		Assert.Equal(("0", "Dave", "G42", "fb9", "dave@example.com", "1"), (q["playerID"], q["userName"], q["GCID"], q["fbID"], q["email"], q["numPlays"]));
		Assert.Equal(DatabaseInterface.instance.UniqueID, q["uniqueID"]);
		var db = DatabaseInterface.instance;
		Assert.Equal((7, "Hello", true, true), (db.PlayerID, db.DBMessage, db.PendingMessage, db.PendingChange));
		Assert.Equal((100f, 60, 1), (SM.TotalScore, SM.TotalEnergy, SM.ShipLevel));
		Assert.Equal(new[] { 2, 1 }, EM.EpisodeGamesUnlockedOverride);
		LogOn("gromp=500,finog=7,wrent1=1");
		q = GameServerStandIn.LastQuery;
		Assert.Equal(("7", "100", "60"), (q["playerID"], q["score"], q["energy"]));
		Assert.Equal((500f, 7, 2), (SM.TotalScore, SM.TotalEnergy, EM.EpisodeGamesUnlockedOverride[0]));
		Assert.Empty(EngineHost.Exceptions);

		// A new run reads back what the replies changed.
		EngineHost.Reset();
		Boot();
		Assert.Equal((7, 2, 1), (SM.TotalEnergy, EM.EpisodeGamesUnlockedOverride[0], EM.EpisodeGamesUnlockedOverride[1]));
	}

	[Theory]
	[InlineData(null, "503 Service Unavailable")]
	[InlineData("", null)]
	[InlineData("hello,score=5,playerID", null)]
	[InlineData("playerID=seven", null)]
	public void LogOnFailedEmptyOrMalformedReplyChangesNothing(string reply, string error)
	{
		Boot();
		GameServerStandIn.Error = error;
		LogOn(reply);
		var db = DatabaseInterface.instance;
		Assert.Equal((0, false, false, 0f, 0), (db.PlayerID, db.PendingMessage, db.PendingChange, SM.TotalScore, SM.TotalEnergy));
		Assert.Equal(error != null, Debug.Lines.Contains("WWW Error: " + error));
	}
}
