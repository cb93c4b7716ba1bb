/*
 * Describes each episode as an ordered list of steps. A step is a dialogue cutscene, a subgame
 * with its content, or a scene to load. It also gives index-based access to those steps and to the
 * dialogue lines inside them.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class EpisodeDefs : ScriptableObject 
{
	public int							CurrentEpisodeIndex = 0;
	public int							CurrentEpisodeSequence = 0;

	public List<EpisodeDefinition>		Episodes = new List<EpisodeDefinition>();

	public string						CutsceneSceneName = "BasicCutscene";

	/// <summary>
	/// Only the fields matching Type are meant to be filled; the other fields of an EpisodeSequence
	/// are ignored for that step.
	/// </summary>
	public enum SequenceType
	{
		Cutscene,
		SubGame,
		AnimatedSequence,
	}

	[System.Serializable]
	public class DialogueText
	{
		public string					Text;
		public CommonDefs.CharacterName	Character;
		public int						CharacterVariation;
	}

	[System.Serializable]
	public class DialogueSequence
	{
		public CommonDefs.Location				Background;

		public List<DialogueText>				TextSequence = new List<DialogueText>();
	}

	[System.Serializable]
	public class EpisodeSequence
	{
		public SequenceType									Type;
		
		//if cutscene
		public DialogueSequence								DialogueSeq;

		//if subgame
		public CommonDefs.EpisodeSubGame					SubGame;
		public CommonDefs.EpisodeGameContent				Content;

		//if animated sequence
		public string										AnimatedSequenceSceneName;
	}
	
	[System.Serializable]
	public struct EpisodeDefinition
	{
		public string							EpisodeName;
		public List<EpisodeSequence>			Sequences;
	}
	
	/// <summary>
	/// A sequence index past the end is clamped to the last step, so an over-advanced position
	/// keeps returning the final sequence. An episode with no sequences still throws.
	/// </summary>
	public EpisodeSequence GetEpisodeSequence(int episodeIndex, int seqIndex)
	{
		int numSeqs = Episodes[episodeIndex].Sequences.Count;
		if (seqIndex >= numSeqs) seqIndex = numSeqs - 1;
		return Episodes[episodeIndex].Sequences[seqIndex];
	}
	
	/// <summary>
	/// This and GetDialogSequenceLength assume the sequence is a cutscene whose DialogueSeq is set.
	/// </summary>
	public DialogueText GetDialogText(EpisodeSequence sequence, int dialogueIndex)
	{
		return sequence.DialogueSeq.TextSequence[dialogueIndex];
	}
	
	public int GetDialogSequenceLength(EpisodeSequence sequence)
	{
		return sequence.DialogueSeq.TextSequence.Count;
	}
}
