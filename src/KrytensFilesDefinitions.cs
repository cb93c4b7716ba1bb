/*
 * Asset data for a tree of nodes, which are files, folders and back entries, plus a list of
 * question and answer pairs. Each node names its children by their Reference strings in Contents.
 * SetupParents walks every node and writes each found child's ParentReference, so it must run
 * before parent links are read. GetNode searches linearly, then logs and returns null when nothing
 * matches.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[CreateAssetMenu]

public class KrytensFilesDefinitions: ScriptableObject
{
	public List<NodeDef> Nodes = new List<NodeDef>();
	public List<AccessLevelDef> Questions = new List<AccessLevelDef>();

	[Serializable]
	public class NodeDef
	{
		public string Reference;
		public string Name;
		public NodeType Type;
		public List<string> Contents = new List<string>();
		public string TextTitle;
		public string TextContents;
		public string ParentReference;
		public int AccessLevel;
	}

	public enum NodeType
	{
		File,
		Folder,
		Back
	}

	[Serializable]
	public class AccessLevelDef
	{
		public string Question;
		public string Answer;
	}

	public void AddQuestion(string question, string answer)
	{
		AccessLevelDef newLevel = new AccessLevelDef ();
		newLevel.Question = question;
		newLevel.Answer = answer;
		Questions.Add (newLevel);
	}

	public AccessLevelDef GetQuestion(int index)
	{
		return Questions [index];
	}
	
	public NodeDef GetNode(string nodeName)
	{
		foreach (NodeDef node in Nodes) 
		{
			if(node.Reference == nodeName)
			{
				// The first match wins, so a duplicate Reference hides any later node with the
				// same value.
				return node;
			}
		}

		Debug.Log ("Cannot find the node: " + nodeName);
		return null;
	}

	public void SetupParents()
	{
		foreach (NodeDef parent in Nodes) 
		{
			foreach(string child in parent.Contents)
			{
				NodeDef childDef = GetNode(child);
				if(childDef != null)
				{
					// A child listed under several parents ends up with the last of them in Nodes
					// order.
					childDef.ParentReference = parent.Reference;
				}
			}
		}
	}
}
