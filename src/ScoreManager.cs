/*
 * Keeps the player's progress in PlayerPrefs and works out scores and ship level from it. Awake
 * sizes the per-episode lists from EpisodeManager, so EpisodeManager.instance must already exist.
 * It then builds and loads one GameStageScore record per stage of every game in GameDefs, derives
 * the ship level and reads the rest of the progress through LoadGameData. After a stage is played,
 * SetGameScores scales the result into points. On a game's last stage it also applies the ship
 * bonus, updates the best and total scores and persists everything.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScoreManager : MonoBehaviour
{
    public GameDefinitions GameDefs;

    public float TotalScore;

    public int TotalEnergy;

    public int ShipLevel;

    public int NumGames;

    public int NumPlays;

    public int CollectedItems;

    public int AdditionalScore;

    [System.Serializable]
    public class GameStageScore
    {
        public int PerformanceScore;

        public int CurrentScore;

        public int EnergyCollected;

        public int PreviousBestScore;

        public int BestScore;

        public CommonDefs.EpisodeSubGame SubGame;

        public CommonDefs.EpisodeGameContent Content;

        public int Stage;
    }

    /// <summary>
    /// One record per sub-game, content and stage, built in Awake; GetGameStageScore finds entries
    /// by matching those three fields and returns the first match.
    /// </summary>
    public List<GameStageScore> GameScores = new List<GameStageScore>();

    /// <summary>
    /// Split evenly across a game's stages: with 2 stages, each stage is worth up to 2500 points.
    /// </summary>
    public float MaxScorePerGame = 5000.0f;

    public int FirstLevelUpgrade = 50;

    public float NextLevelFactor = 1.5f;

    /// <summary>
    /// Score multiplier added per ship level, so level 2 gives 1.2 times the performance score.
    /// </summary>
    public float PercentageIncreasePerLevel = 0.1f;

    /// <summary>
    /// Saved sequence position per episode, sized in Awake with one zero per episode.
    /// </summary>
    public List <int> EpisodeSequenceIndices = new List<int>();

    /// <summary>
    /// Per episode, 0 or 1, persisted as FinishedEpisode&lt;n&gt; with n one-based; sized in Awake.
    /// </summary>
    public List<int> HasFinishedEpisode = new List<int> (); 

    public static ScoreManager instance
    {
        get;
        private set;
    }

    public bool HasEpisodeBeenCompleted(int episodeIndex)
    {
        return HasFinishedEpisode[episodeIndex] > 0;
    }

    /// <summary>
    /// Episode 0 is always open, and any later episode opens once the one before it is finished.
    /// Indices must lie within the lists sized in Awake.
    /// </summary>
    public bool IsEpisodeUnlocked(int episodeIndex)
    {
        if (episodeIndex == 0)
        {
            return true;
        }

        return HasFinishedEpisode[episodeIndex - 1] > 0;
    }

    public void FinishedTheEpisode(int episodeIndex, bool loop)
    {
        HasFinishedEpisode[episodeIndex] = 1;

        // Looping resets this episode's saved sequence to the start and writes it at once; for
        // episode index 0 the key is Ep1_SequenceIndex.
        if (loop)
        {
            EpisodeSequenceIndices[episodeIndex] = 0;

            string Keyname = "Ep" + (episodeIndex + 1) + "_";
            Keyname += "SequenceIndex";
            PlayerPrefs.SetInt(Keyname, EpisodeSequenceIndices[episodeIndex]);
        }

        string name = "FinishedEpisode" + (episodeIndex + 1);
        PlayerPrefs.SetInt(name, HasFinishedEpisode[episodeIndex]);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Items are bits in one int, so index 3 sets the value 8. The mask is written and flushed at
    /// once.
    /// </summary>
    public void CollectItem(int index)
    {
        int SetToValue = 1 << index;
        CollectedItems |= SetToValue;

        string keyName = "CollectedItems";
        PlayerPrefs.SetInt(keyName, CollectedItems);
        PlayerPrefs.Save();
    }

    public bool HasCollectedItem(int index)
    {
        int ItemValue = 1 << index;
        if ((CollectedItems & ItemValue) > 0)
        {
            return true;
        }

        return false;
    }

    public int GetGameScore(int episode, int gameIndex)
    {
        // Games are stored in one flat list; the episode's start offset plus gameIndex selects the
        // definition.
        int gameOffset = GameDefs.EpisodeGameStartIndex[episode] + gameIndex;
        GameDefinitions.EpisodeGameDefinition game = GameDefs.EpisodeGames[gameOffset];

        // A game that declares 0 stages is still treated as one stage.
        int maxStages = Mathf.Max(1, game.NumStages);

        int totalScore = 0;
        for (int stageIndex = 0; stageIndex < maxStages; ++stageIndex)
        {
            ScoreManager.GameStageScore score = GetGameStageScore(game, stageIndex);
            // Sums the raw PerformanceScore, without the ship bonus that CurrentScore carries.
            totalScore += score.PerformanceScore;
        }

        return totalScore;
    }

    /// <summary>
    /// Each value is applied only when its key exists, so on a first run the in-memory defaults
    /// stay. The per-episode lists must already be sized, which Awake does before calling this.
    /// </summary>
    public void LoadGameData()
    {
        EpisodeManager episodes = EpisodeManager.instance;

        string keyName = "Version";
        if (PlayerPrefs.HasKey(keyName))
        {
            int Version = PlayerPrefs.GetInt(keyName);
        }

        keyName = "EpisodeIndex";
        if (PlayerPrefs.HasKey(keyName))
        {
            episodes.EpisodeIndex = PlayerPrefs.GetInt(keyName);
        }

        keyName = "NumGames";
        if (PlayerPrefs.HasKey(keyName))
        {
            NumGames = PlayerPrefs.GetInt(keyName);
        }

        keyName = "NumPlays";
        if (PlayerPrefs.HasKey(keyName))
        {
            NumPlays = PlayerPrefs.GetInt(keyName);
        }

        keyName = "CollectedItems";
        if (PlayerPrefs.HasKey(keyName))
        {
            CollectedItems = PlayerPrefs.GetInt(keyName);
        }


        for (int i = 0; i < episodes.Episodes.Episodes.Count; ++i)
        {
            string KeyPrefix = "Ep" + (i + 1) + "_";

            keyName = KeyPrefix + "SequenceIndex";
            if (PlayerPrefs.HasKey(keyName))
            {
                EpisodeSequenceIndices[i] = PlayerPrefs.GetInt(keyName);
            }

            int SeqNum = episodes.Episodes.Episodes[i].Sequences.Count;

            // make sure the sequence is max of the game
            if (EpisodeSequenceIndices[i] >= SeqNum)
            {
                // Clamps to the last sequence: with 5 sequences, a stored 7 becomes 4.
                EpisodeSequenceIndices[i] = SeqNum - 1;
            }

            // Every episode's StageIndex key writes the one shared episodes.StageIndex, so the
            // highest-numbered episode with a saved key sets the final value.
            keyName = KeyPrefix + "StageIndex";
            if (PlayerPrefs.HasKey(keyName))
            {
                episodes.StageIndex = PlayerPrefs.GetInt(keyName);
            }

            keyName = "GamesOverride" + (i + 1);
            if (PlayerPrefs.HasKey(keyName))
            {
                episodes.EpisodeGamesUnlockedOverride[i] = PlayerPrefs.GetInt(keyName);
            }

            // Runs after the override is read, so unlocking uses the loaded value.
            episodes.CalculateUnlockedGames(i);
           
            keyName = "FinishedEpisode" + (i + 1);
            if (PlayerPrefs.HasKey(keyName))
            {
                HasFinishedEpisode[i] = PlayerPrefs.GetInt(keyName);
            }
        }

        // Done after the loop so it uses both the loaded EpisodeIndex and the clamped sequence
        // list.
        episodes.SequenceIndex = EpisodeSequenceIndices[episodes.EpisodeIndex];
    }

    /// <summary>
    /// Does not call PlayerPrefs.Save itself; SetGameScores saves after calling it.
    /// </summary>
    public void SaveGameData()
    {
        EpisodeManager episodes = EpisodeManager.instance;
        
        string keyName = "Version";
        PlayerPrefs.SetInt(keyName, GameMaster.instance.VersionNum);

        keyName = "EpisodeIndex";
        PlayerPrefs.SetInt(keyName, episodes.EpisodeIndex);

        keyName = "NumGames";
        PlayerPrefs.SetInt(keyName, NumGames);

        keyName = "NumPlays";
        PlayerPrefs.SetInt(keyName, NumPlays);

        keyName = "CollectedItems";
        PlayerPrefs.SetInt(keyName, CollectedItems);

        keyName = "TotalEnergyScore";
        PlayerPrefs.SetInt(keyName, TotalEnergy);

        keyName = "AdditionalScore";
        PlayerPrefs.SetInt(keyName, AdditionalScore);


        for (int i = 0; i < episodes.Episodes.Episodes.Count; ++i)
        {
            string KeyPrefix = "Ep" + (i + 1) + "_";
            // when you play again you don't want to overwritten your current progress
            if (!EpisodeManager.instance.PlayAgainMode)
            {
                if (episodes.EpisodeIndex == i)
                {
                    // The active episode's live position is copied into the list first, so the
                    // saved value is current.
                    EpisodeSequenceIndices[i] = episodes.SequenceIndex;
                }
                keyName = KeyPrefix + "SequenceIndex";                
                PlayerPrefs.SetInt(keyName, EpisodeSequenceIndices[i]);

                keyName = KeyPrefix + "StageIndex";
                // Each episode's StageIndex key gets the same shared episodes.StageIndex.
                PlayerPrefs.SetInt(keyName, episodes.StageIndex);
            }

            keyName = "GamesOverride" + (i + 1);
            PlayerPrefs.SetInt(keyName, episodes.EpisodeGamesUnlockedOverride[i]);

            episodes.CalculateUnlockedGames(i);

            keyName = "FinishedEpisode" + (i + 1);
            PlayerPrefs.SetInt(keyName, HasFinishedEpisode[i]);
        }
    }

    /// <summary>
    /// Order matters here. The lists are sized before LoadGameData indexes them, and CalcShipLevel
    /// runs after the score loop because LoadScores is what reads TotalEnergyScore and
    /// AdditionalScore.
    /// </summary>
    void Awake()
    {
        // Clearing first keeps exactly one entry per episode even if the serialized lists already
        // held values.
        HasFinishedEpisode.Clear();
        EpisodeSequenceIndices.Clear();

        for (int i = 0; i < EpisodeManager.instance.Episodes.Episodes.Count; ++i)
        {
            HasFinishedEpisode.Add(0);
            EpisodeSequenceIndices.Add(0);
        }


        instance = this;
        TotalScore = 0;

        foreach (GameDefinitions.EpisodeGameDefinition game in GameDefs.EpisodeGames)
        {
            int maxStages = Mathf.Max(1, game.NumStages);
            for (int stageIndex = 0; stageIndex < maxStages; ++stageIndex)
            {
                GameStageScore score = new GameStageScore();


                LoadScores(game, stageIndex, score);
                score.SubGame = game.SubGameType;
                score.Content = game.SubGameContent;
                score.Stage = stageIndex;

                // Adds the BestScore of each stage record; SetGameScores writes a best score only
                // on a game's last stage record.
                TotalScore += score.BestScore;

                GameScores.Add(score);
            }
        }

        TotalScore += AdditionalScore;

        ShipLevel = CalcShipLevel(TotalEnergy);

        LoadGameData();
        

        // Counts this launch. The count is written to file only on the next SaveGameData, but is set
        // at once so the ship screen's LoadGameData does not take it back.
        NumPlays++;
        PlayerPrefs.SetInt("NumPlays", NumPlays);
    }

    /// <summary>
    /// Linear search on SubGameType, SubGameContent and stage. It logs and returns null when
    /// nothing matches, so the game and stage passed in must be among those built in Awake.
    /// </summary>
    private GameStageScore GetGameStageScore(GameDefinitions.EpisodeGameDefinition game, int stage)
    {
        foreach (var score in GameScores)
        {
            if (score.SubGame == game.SubGameType && score.Content == game.SubGameContent && score.Stage == stage)
            {
                return score;
            }
        }

        Debug.Log("Could not find score for the game stage " + game.SubGameType + " " + stage);

        return null;
    }

    /// <summary>
    /// Keys take the form SubGameType_SubGameContent_stage_field, so stage 1's best score ends in
    /// _1_BestScore. The two global values at the end are read again on every call, with the same
    /// result each time.
    /// </summary>
    private void LoadScores(GameDefinitions.EpisodeGameDefinition game, int stage, GameStageScore newScore)
    {
        string Keyname = game.SubGameType.ToString() + "_" + game.SubGameContent.ToString() + "_" + stage;
        Keyname += "_" + "PerformanceScore";
        if (PlayerPrefs.HasKey(Keyname))
        {
            newScore.PerformanceScore = PlayerPrefs.GetInt(Keyname);
        }

        Keyname = game.SubGameType.ToString() + "_" + game.SubGameContent.ToString() + "_" + stage;
        Keyname += "_" + "CurrentScore";
        if (PlayerPrefs.HasKey(Keyname))
        {
            newScore.CurrentScore = PlayerPrefs.GetInt(Keyname);
        }

        Keyname = game.SubGameType.ToString() + "_" + game.SubGameContent.ToString() + "_" + stage;
        Keyname += "_" + "PreviousBestScore";
        if (PlayerPrefs.HasKey(Keyname))
        {
            newScore.PreviousBestScore = PlayerPrefs.GetInt(Keyname);
        }

        Keyname = game.SubGameType.ToString() + "_" + game.SubGameContent.ToString() + "_" + stage;
        Keyname += "_" + "BestScore";
        if (PlayerPrefs.HasKey(Keyname))
        {
            newScore.BestScore = PlayerPrefs.GetInt(Keyname);
        }

        Keyname = game.SubGameType.ToString() + "_" + game.SubGameContent.ToString() + "_" + stage;
        Keyname += "_" + "Energy";
        if (PlayerPrefs.HasKey(Keyname))
        {
            newScore.EnergyCollected = PlayerPrefs.GetInt(Keyname);
        }

        Keyname = "TotalEnergyScore";
        if (PlayerPrefs.HasKey(Keyname))
        {
            TotalEnergy = PlayerPrefs.GetInt(Keyname);
        }

        Keyname = "AdditionalScore";
        if (PlayerPrefs.HasKey(Keyname))
        {
            AdditionalScore = PlayerPrefs.GetInt(Keyname);
        }

    }

    /// <summary>
    /// Uses the same keys as LoadScores, flushes with PlayerPrefs.Save and submits the current
    /// TotalScore to the leaderboard. SetGameScores updates TotalScore before calling this.
    /// </summary>
    private void SaveScores(GameDefinitions.EpisodeGameDefinition game, int stage, GameStageScore scores)
    {
        string Keyname = game.SubGameType.ToString() + "_" + game.SubGameContent.ToString() + "_" + stage;
        Keyname += "_" + "PerformanceScore";
        PlayerPrefs.SetInt(Keyname, scores.PerformanceScore);

        Keyname = game.SubGameType.ToString() + "_" + game.SubGameContent.ToString() + "_" + stage;
        Keyname += "_" + "CurrentScore";
        PlayerPrefs.SetInt(Keyname, scores.CurrentScore);

        Keyname = game.SubGameType.ToString() + "_" + game.SubGameContent.ToString() + "_" + stage;
        Keyname += "_" + "PreviousBestScore";
        PlayerPrefs.SetInt(Keyname, scores.PreviousBestScore);

        Keyname = game.SubGameType.ToString() + "_" + game.SubGameContent.ToString() + "_" + stage;
        Keyname += "_" + "BestScore";
        PlayerPrefs.SetInt(Keyname, scores.BestScore);

        Keyname = game.SubGameType.ToString() + "_" + game.SubGameContent.ToString() + "_" + stage;
        Keyname += "_" + "Energy";
        PlayerPrefs.SetInt(Keyname, scores.EnergyCollected);

        Keyname = "TotalEnergyScore";
        PlayerPrefs.SetInt(Keyname, TotalEnergy);

        Keyname = "AdditionalScore";
        PlayerPrefs.SetInt(Keyname, AdditionalScore);

        PlayerPrefs.Save();

        Leaderboards.instance.SubmitScore((int)TotalScore);
    }

    /// <summary>
    /// Combines the current sub-game's stages: performance, current score and energy are summed,
    /// while the best scores come from the last stage, where SetGameScores keeps them.
    /// </summary>
    public GameStageScore AllStagesScore()
    {
        Debug.Log("AllStagesScore called" );

        GameStageScore AllStagesScore = new GameStageScore();
        GameDefinitions.EpisodeGameDefinition game = EpisodeManager.instance.GetCurrentSubGame();

        AllStagesScore.PerformanceScore = 0;
        AllStagesScore.CurrentScore = 0;
        AllStagesScore.EnergyCollected = 0;

        int maxStages = Mathf.Max(1, game.NumStages);
        for (int iStage = 0; iStage < maxStages; iStage++)
        {
            GameStageScore stageScore = GetGameStageScore(game, iStage);

            AllStagesScore.PerformanceScore += stageScore.PerformanceScore;
            AllStagesScore.CurrentScore += stageScore.CurrentScore;
            AllStagesScore.EnergyCollected += stageScore.EnergyCollected;

            // With NumStages 0 or 1 this is true at stage 0.
            if (iStage + 1 >= game.NumStages)
            {
                AllStagesScore.PreviousBestScore = stageScore.PreviousBestScore;
                AllStagesScore.BestScore = stageScore.BestScore;

            }
        }

        return AllStagesScore;
    }

    /// <summary>
    /// score is a performance fraction, up to 1.0 from ShipScan's CalculateScore. Every call stores
    /// this stage's points and energy, but the whole-game totals are worked out only on the last
    /// stage.
    /// </summary>
    public void SetGameScores(GameDefinitions.EpisodeGameDefinition game, int Stage, float score, int energy)
    {
        int BestScore = 0;

        GameStageScore gameStageScore = GetGameStageScore(game, Stage);

        float numStages = Mathf.Max(1, game.NumStages);
        float MaxScorePerStage = MaxScorePerGame / numStages;

        // For example, MaxScorePerGame 5000 with 2 stages and a score of 0.8 gives 2000 points.
        gameStageScore.PerformanceScore = (int) (score * MaxScorePerStage);

        gameStageScore.EnergyCollected = energy;

        // Stage is zero-based, so with 3 stages only stage 2 passes this test.
        if (Stage + 1 >= numStages)
        {
            int TotalGameEnergy = 0;

            int maxStages = Mathf.Max(1, game.NumStages);
            for (int iStage = 0; iStage < maxStages; iStage++)
            {

                GameStageScore stageScore = GetGameStageScore(game, iStage);
                TotalGameEnergy += stageScore.EnergyCollected;
            }

            // Added before the bonus is read, so this game's energy already counts toward the ship
            // level used below.
            TotalEnergy += TotalGameEnergy;

            float ShipBonus = 1.0f + GetShipLevelBonus();

            // add up all scores
            for (int iStage = 0; iStage < maxStages; iStage++)
            {
                GameStageScore stageScore = GetGameStageScore(game, iStage);
                // At ship level 2 (bonus 1.2), stage scores of 2000 and 2500 become 2400 and 3000,
                // a candidate best of 5400.
                stageScore.CurrentScore = (int)(stageScore.PerformanceScore * ShipBonus);

                BestScore += stageScore.CurrentScore;
            }

            // The game's best is kept on the last stage's record, and the old best goes to
            // PreviousBestScore even when it is not beaten.
            gameStageScore.PreviousBestScore = gameStageScore.BestScore;
            if (BestScore > gameStageScore.BestScore)
            {
                gameStageScore.BestScore = BestScore; 
            }

            CalculateTotalScore();
        }
        // Only this stage's record is written here; SaveGameData then writes progress and
        // PlayerPrefs.Save flushes it.
        SaveScores(game, Stage, gameStageScore);
        SaveGameData();
        PlayerPrefs.Save();
        DatabaseInterface.instance.LogOn();
    }

    /// <summary>
    /// Rebuilt from scratch as each game's last-stage BestScore plus AdditionalScore.
    /// </summary>
    private void CalculateTotalScore()
    {
        // its the total score the eposide that counts
        TotalScore = 0;

        foreach (GameDefinitions.EpisodeGameDefinition game in GameDefs.EpisodeGames)
        {
            int maxStages = Mathf.Max(1, game.NumStages);
            GameStageScore score = GetGameStageScore(game, maxStages-1);
            TotalScore += score.BestScore;
        }

        TotalScore += AdditionalScore;
    }

    private void Start () {
	
	}
	
	private void Update () {
	
	}

    /// <summary>
    /// Each level's threshold is the previous one times NextLevelFactor, rounded up to a multiple
    /// of 100. With the defaults: 50, then 75 rounds to 100, 150 rounds to 200, 300 stays 300. So
    /// 160 energy is level 2.
    /// </summary>
    public int CalcShipLevel(int energy)
    {
        int level = 0;

        int LevelNeed = FirstLevelUpgrade;

        while (LevelNeed <= energy)
        {
            LevelNeed = (int) (LevelNeed * NextLevelFactor);
            LevelNeed = (int) (Mathf.Ceil(LevelNeed / 100.0f) * 100.0f);
            level++;
        }

        return level;
    }

    /// <summary>
    /// Progress from the previous threshold to the next. At ShipLevel 2 the thresholds are 100 and
    /// 200, so 160 energy gives 0.6. This relies on ShipLevel matching TotalEnergy.
    /// </summary>
    public float GetNextShipLevelProgress()
    {
        int PrevLevelEnergy = 0;

        int LevelNeed = FirstLevelUpgrade;

        for (int i = 0; i < ShipLevel; ++i)
        {
            PrevLevelEnergy = LevelNeed;
            LevelNeed = (int)(LevelNeed * NextLevelFactor);
            LevelNeed = (int)(Mathf.Ceil(LevelNeed / 100.0f) * 100.0f);
        }

        int CurrLevelEngery = TotalEnergy - PrevLevelEnergy;
        int NextLevelEnergy = LevelNeed - PrevLevelEnergy;

        return (float)CurrLevelEngery / (float)NextLevelEnergy;
    }

    /// <summary>
    /// Also refreshes ShipLevel as a side effect.
    /// </summary>
    public float GetShipLevelBonus() 
    {
        // percentage boost per level 
        ShipLevel = CalcShipLevel(TotalEnergy);
        return ShipLevel * PercentageIncreasePerLevel;
    }

    /// <summary>
    /// Changes here stay in memory until SaveGameData or SaveScores writes them.
    /// </summary>
    public void AddPoints(int AddPoints)
    {
        AdditionalScore += AddPoints;
        CalculateTotalScore();
        UpdateScoreHUD();
    }

    /// <summary>
    /// Not persisted here; the level is recomputed so the HUD shows the new value.
    /// </summary>
    public void AddEnergy(int AddEnergy)
    {
        TotalEnergy += AddEnergy;

        ShipLevel = CalcShipLevel(TotalEnergy);
        UpdateScoreHUD();
    }

    public void UpdateScoreHUD()
    {
        GameMaster.instance.UpdateScoreHUD();
    }
}
