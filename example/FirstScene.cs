using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the game's first scene holds, and the data assets its objects point at, in their plainest working form:
/// one episode with a cutscene and a subgame. No art: textures, sprites and clips are blank placeholders.
/// </summary>
public static class FirstScene
{
	/// <summary>Makes the first scene's objects (run inside EngineHost.BuildScene, so they all exist before Awake).</summary>
	public static void Build()
	{
		ThemeDefinitions themes = Themes();
		RegisterScenes(themes);

		// Everything lives under the GameMaster, which keeps its whole hierarchy across scene loads.
		var master = new GameObject("GameMaster").AddComponent<GameMaster>();
		master.TabScreenPrefab = Overlay<TabScreen>();
		master.TutorialBoxPrefab = Overlay<TutorialBox>();
		master.ResultsPrefab = Overlay<ResultsScreenLogic>();
		master.FailedPrefab = Overlay<FailedScreenLogic>();
		master.UpgradeScreenPrefab = Overlay<UpgradeScreenLogic>();
		master.MessageScreenPrefab = Overlay<MessageScreenLogic>();
		Transform root = master.transform;

		Child<ScreenFader>(root).FadeTexture = new Texture2D(1, 1);
		var episodes = Child<EpisodeManager>(root);
		episodes.Episodes = Episodes();
		episodes.Characters = ScriptableObject.CreateInstance<CharacterDefinitions>();
		episodes.Characters.Characters = new CharacterDefinitions.CharacterDefinition[0];
		episodes.Characters.CharacterImages = episodes.Characters.SpeechBoxImages = new CharacterDefinitions.CharacterImage[0];
		episodes.Games = Games();
		episodes.ThemeDefs = themes;
		Child<ScoreManager>(root).GameDefs = episodes.Games;
		Child<DatabaseInterface>(root);
		Child<SocialHandler>(root);
		Child<Leaderboards>(root).LeaderboardID = "TotalScore";
		Child<Purchaser>(root);
		var audio = Child<UIAudioManager>(root);
		audio.SFXSoft = new AudioClip("Soft", 0.2f);
		audio.SFXHard = new AudioClip("Hard", 0.2f);
		audio.SFXBack = new AudioClip("Back", 0.2f);
		audio.SFXExpand = new AudioClip("Expand", 0.3f);
		audio.SFXFoldOut = new AudioClip("FoldOut", 0.3f);
		audio.SFXFoldIn = new AudioClip("FoldIn", 0.3f);
	}

	/// <summary>The scenes the first jobs load, each with the objects its buttons call.</summary>
	static void RegisterScenes(ThemeDefinitions themes)
	{
		EngineHost.RegisterScene("StartupLogos", () => new GameObject("StartupLogos").AddComponent<StartupLogosLogic>());
		EngineHost.RegisterScene("Spoilers", () => new GameObject("Spoilers").AddComponent<StartupLogosLogic>());
		EngineHost.RegisterScene("StartScreen", () => new GameObject("StartMenu").AddComponent<UIStartMenu>().ThemeDefs = themes);
	}

	static T Child<T>(Transform parent) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.transform.SetParent(parent);
		return go.AddComponent<T>();
	}

	/// <summary>An inactive overlay prefab: the root with the overlay's logic and its parts, kept out of the scene.</summary>
	public static Transform Overlay<T>() where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.AddComponent<RectTransform>();
		go.AddComponent<AudioSource>();
		go.SetActive(false);
		Fill(go.AddComponent<T>());
		return EngineHost.MakePrefab(go).transform;
	}

	/// <summary>Gives each empty public field of engine type its own child object (arrays get four), as a prefab
	/// holds them.</summary>
	public static T Fill<T>(T c) where T : Component
	{
		foreach (var f in c.GetType().GetFields())
		{
			System.Type t = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType;
			if (f.GetValue(c) != null || !(t.Namespace ?? "").StartsWith("UnityEngine") || !(t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)))
				continue;
			var parts = System.Array.CreateInstance(t, f.FieldType.IsArray ? 4 : 1);
			for (int i = 0; i < parts.Length; i++)
			{
				var go = new GameObject(f.Name + i);
				go.transform.SetParent(c.transform, false);
				if (t == typeof(Button))
					go.AddComponent<Image>();
				parts.SetValue(t == typeof(GameObject) ? go : t == typeof(Transform) ? go.transform : (object)go.AddComponent(t), i);
			}
			f.SetValue(c, f.FieldType.IsArray ? parts : parts.GetValue(0));
		}
		return c;
	}

	public static EpisodeDefs Episodes()
	{
		var defs = ScriptableObject.CreateInstance<EpisodeDefs>();
		var cutscene = new EpisodeDefs.EpisodeSequence { Type = EpisodeDefs.SequenceType.Cutscene, DialogueSeq = new EpisodeDefs.DialogueSequence { Background = CommonDefs.Location.Starbug } };
		cutscene.DialogueSeq.TextSequence.Add(new EpisodeDefs.DialogueText { Text = "Where are we?", Character = CommonDefs.CharacterName.Lister });
		cutscene.DialogueSeq.TextSequence.Add(new EpisodeDefs.DialogueText { Text = "Deep space, sir.", Character = CommonDefs.CharacterName.Kryten });
		var subgame = new EpisodeDefs.EpisodeSequence { Type = EpisodeDefs.SequenceType.SubGame, SubGame = CommonDefs.EpisodeSubGame.Gunner, Content = CommonDefs.EpisodeGameContent.ExponoidScout, DialogueSeq = new EpisodeDefs.DialogueSequence() };
		defs.Episodes.Add(new EpisodeDefs.EpisodeDefinition { EpisodeName = "EPISODE ONE", Sequences = new List<EpisodeDefs.EpisodeSequence> { cutscene, subgame } });
		return defs;
	}

	public static GameDefinitions Games()
	{
		var games = ScriptableObject.CreateInstance<GameDefinitions>();
		games.EpisodeGames = new[]
		{
			new GameDefinitions.EpisodeGameDefinition { SubGameType = CommonDefs.EpisodeSubGame.Gunner, SubGameContent = CommonDefs.EpisodeGameContent.ExponoidScout, GameTitle = "SCOUT", SceneName = "Gunner", NumStages = 2 },
		};
		games.EpisodeGameStartIndex = new[] { 0 };
		games.GameIntroTextPrefab = Overlay<IntroTextLogic>();
		games.Games = new GameDefinitions.GameDefinition[0];
		return games;
	}

	public static ThemeDefinitions Themes()
	{
		var themes = ScriptableObject.CreateInstance<ThemeDefinitions>();
		themes.SpaceBoxMaterial = new Material();
		themes.SpaceBoxes = new[] { new ThemeDefinitions.SpaceBoxDefinition { SpaceBoxColour = Color.black }, new ThemeDefinitions.SpaceBoxDefinition { SpaceBoxColour = Color.white } };
		themes.Backgrounds = new[] { new ThemeDefinitions.BackgroundDefinition { Name = CommonDefs.Location.Starbug, Texture = new Texture2D(1, 1) } };
		return themes;
	}
}
