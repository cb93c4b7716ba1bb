using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine's stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty engine with its own PlayerPrefs file.</summary>
public abstract class EngineTest : IDisposable
{
	protected EngineTest()
	{
		EngineHost.Reset();
		Debug.Quiet = true;
		Debug.Lines.Clear();
		GameServerStandIn.Reset();
		Facebook.Unity.FB.Reset();
		UnityEngine.Social.Reset();
		SmartLocalization.LanguageManager.Reset();
		UnityEngine.Purchasing.StandInStore.PayNextPurchase = false;
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");
	}

	public void Dispose()
	{
		File.Delete(PlayerPrefs.FilePath);
	}

	/// <summary>Runs frames until the condition holds, and fails if it does not within the time.</summary>
	protected static void Until(Func<bool> done, float seconds = 20f)
	{
		for (float t = 0f; t < seconds && !done(); t += 1f / 30f)
			EngineHost.RunFrame(1f / 30f);
		Assert.True(done());
	}

	/// <summary>Boots the first scene with a subgame of this type as its story's second step, and plays the story on
	/// to it: the game's own fader loads the subgame's scene, which the builder makes. Returns after its first frame.</summary>
	protected static void PlaySubgame(CommonDefs.EpisodeSubGame type, string scene, Action build, int stages = 1, int stage = 0)
	{
		EngineHost.BuildScene("Main", () =>
		{
			FirstScene.Build();
			var episodes = UnityEngine.Object.FindObjectOfType<EpisodeManager>();
			episodes.Games.EpisodeGames = new[] { new GameDefinitions.EpisodeGameDefinition { SubGameType = type, SceneName = scene, NumStages = stages, StagesAreDifferentScenes = false } };
			episodes.Episodes.Episodes[0].Sequences[1].SubGame = type;
			episodes.Episodes.Episodes[0].Sequences[1].Content = CommonDefs.EpisodeGameContent.None;
		});
		EngineHost.RegisterScene(scene, build);
		Until(() => EngineHost.ScenesLoaded.Contains("StartupLogos"));
		EpisodeManager.instance.SequenceIndex = 1;
		EpisodeManager.instance.StageIndex = stage;
		EpisodeManager.instance.ContinueGame();
		Until(() => EngineHost.ScenesLoaded.Contains(scene));
		EngineHost.RunFrame();
	}

	/// <summary>A new object with one component, as a scene would hold it.</summary>
	protected static T Make<T>(string name = null, Transform parent = null) where T : Component
	{
		var go = new GameObject(name ?? typeof(T).Name);
		if (parent != null)
			go.transform.SetParent(parent, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}
}
