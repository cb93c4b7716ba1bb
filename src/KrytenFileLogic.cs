/*
 * Runs a file-browser minigame over a tree of nodes from KrytensFilesDefinitions, rebuilding the
 * buttons under WindowParent for the current folder and keeping a backslash-separated path string
 * in step. Every folder or file opening passes through CanAccessNode. A node exactly one level
 * above AccessLevel opens the password box, whose LogonQuestionsLogic reports back through
 * PasswordAnsweredCorrectly or PasswordAnsweredIncorrectly; higher levels show a message instead.
 * Opening the node referenced "CaptainBollocks" reveals the restore control, and
 * RestoredCaptainBollocks ends the game with a score built from levels gained and wrong passwords.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class KrytenFileLogic : MonoBehaviour
{
    public KrytensFilesDefinitions FileDefs;
    public Text Path;
    public Text AccessLevelText;
    public Text TextTitle;
    public Text TextContents;
    public Transform TextPanel;
    public Transform LevelPasswordBox;
    public Transform CaptainBollocksRestore;

    public CharacterTextBox TextBox;

    /// <summary>
    /// This pseudo-node backs the back button placed first in every listing except the root's.
    /// </summary>
    public KrytensFilesDefinitions.NodeDef BackNode;

    public Transform WindowParent;
    public Transform FilePrefab;
    public Sprite FolderImage;
    public Sprite FileImage;
    public Sprite BackImage;
    public Sprite TrashImage;
    public Sprite LockedImage;

    /// <summary>
    /// Starts as "C:" and gains "\Name" for each folder entered.
    /// </summary>
    private string CurrentPath;

    public AudioClip SelectFileSFX;
    public AudioClip SelectFolderSFX;
    public AudioClip SelectBackSFX;
    public AudioClip SelectPasswordSFX;
    private AudioSource OneShot;


    /// <summary>
    /// The level is zero-based; the on-screen text shows AccessLevel + 1.
    /// </summary>
    public int AccessLevel = 0;
    /// <summary>
    /// Remembered so that a correct password can open the node that asked for it.
    /// </summary>
    private KrytensFilesDefinitions.NodeDef PendingPasswordNode;
    private KrytensFilesDefinitions.NodeDef CurrentNode;

    private List<KrytenFileButton> CurrenButtons = new List<KrytenFileButton>();

    private LogonQuestionsLogic PasswordLogic;
    private bool HasEnded;

    private int AnsweredIncorrectly; // The number of times the player entered an incorrect passowrd

    // Called when the player restored captain bollocks
    public void RestoredCaptainBollocks()
    {
        Debug.Log("Restored Captain Bollocks file");
        WinConditionMet();
        GameMaster.instance.ShowResultsScreen();
        HasEnded = true;
    }

    // Back button hit
    public void BackButton() 
    {
        Debug.Log("Back button " + CurrentNode.ParentReference);

        // Play the correct sound
        if (CurrentNode.Type == KrytensFilesDefinitions.NodeType.Folder)
        {
            OneShot.clip = SelectBackSFX;
            OneShot.Play();

            //remove a part of path
            int index = CurrentPath.LastIndexOf('\\');
            CurrentPath = CurrentPath.Substring(0, index);
            Path.text = CurrentPath;
        }

        // AddPath is false so the parent's name is not appended again; if GetNode returns null,
        // DisplayCurrentNode does nothing.
        DisplayCurrentNode(FileDefs.GetNode(CurrentNode.ParentReference), false);
    }

    // Start is called before the first frame update
    void Start()
    {
        OneShot = GetComponent<AudioSource>();

        CaptainBollocksRestore.gameObject.SetActive(false);

        TextPanel.gameObject.SetActive(false);

        CurrentNode = FileDefs.Nodes[0];
        // CurrentNode already equals the node passed in, so no name is appended; the path is set
        // to "C:" just below.
        DisplayCurrentNode(CurrentNode, true);
        CurrentPath = "C:";
        Path.text = CurrentPath;

        PasswordLogic = LevelPasswordBox.GetComponent<LogonQuestionsLogic>();

        // Hands the password logic this instance and the starting level.
        PasswordLogic.SetupKrytensFileLogic(this, AccessLevel);

        TextBox.StartSequence("Intro", 1.0f);
    }

    // Update is called once per frame
    void Update()
    {

    }

    // Display the textfile
    public void ShowFile(KrytensFilesDefinitions.NodeDef nodeDef)
    {
        if (CanAccessNode(nodeDef))
        {
            OneShot.clip = SelectFileSFX;
            OneShot.Play();

            TextTitle.text = nodeDef.TextTitle;
            TextContents.text = nodeDef.TextContents;
            TextPanel.gameObject.SetActive(true);

            if (nodeDef.Reference == "CaptainBollocks")
            {
                CaptainBollocksRestore.gameObject.SetActive(true);
            }
        }
    }

    // Hide the open file
    public void HideFile()
    {
        OneShot.clip = SelectBackSFX;
        OneShot.Play();
        TextPanel.gameObject.SetActive(false);
    }

    // Display the level password box
    public void DisplayLevelPasswordBox()
    {
        OneShot.clip = SelectPasswordSFX;
        OneShot.Play();
        LevelPasswordBox.gameObject.SetActive(true);
        PasswordLogic.ShowQuestion();
    }

    // Checks whether the current level is high enough to access the node
    // Will also display appropriatite messages if the access level is too low
    private bool CanAccessNode(KrytensFilesDefinitions.NodeDef nodeDef)
    {
        if (nodeDef.AccessLevel > AccessLevel)
        {
            // Only the next level can be unlocked by password; with AccessLevel 0, a level-1 node
            // opens the box and a level-2 node shows "REQUIRES ACCESS LEVEL 3", matching the
            // one-based display.
            if (nodeDef.AccessLevel == (AccessLevel + 1))
            {
                //show password window
                PendingPasswordNode = nodeDef;
                DisplayLevelPasswordBox();
            }
            else
            {
                string FileType = "FILE";
                if (nodeDef.Type == KrytensFilesDefinitions.NodeType.Folder)
                {
                    FileType = "FOLDER";
                }

                string Msg = "CANNOT UNLOCK " + FileType + ". REQUIRES ACCESS LEVEL " + (nodeDef.AccessLevel + 1) + ".";
                GameMaster.instance.ShowMessageScreen(Msg, MessageScreenLogic.Type.Normal);
            }

            // Returns false even when the box opens; PasswordAnsweredCorrectly reopens the node
            // afterwards.
            return false;
        }

        return true;
    }

    // Called when the answer to the password box is correct
    public void PasswordAnsweredCorrectly()
    {
        // Only next-level nodes become pending, so one increment is enough for the retried
        // ShowFile or DisplayCurrentNode to pass the access check.
        AccessLevel++;
        AccessLevelText.text = "" + (AccessLevel + 1) ;

        if (PendingPasswordNode.Type == KrytensFilesDefinitions.NodeType.File)
        {
            ShowFile(PendingPasswordNode);
        }
        else if (PendingPasswordNode.Type == KrytensFilesDefinitions.NodeType.Folder)
        {
            DisplayCurrentNode(PendingPasswordNode, true);
        }
    }

    // Called when the password box is wrong
    public void PasswordAnsweredIncorrectly()
    {
        AnsweredIncorrectly++;
    }

    // Displays current node
    public void DisplayCurrentNode(KrytensFilesDefinitions.NodeDef nodeDef, bool AddPath)
    {
        if (nodeDef != null && CanAccessNode(nodeDef))
        {
            // Destroy the current nodes
            foreach (Transform node in WindowParent)
            {
                // Unity's Destroy takes effect after the current frame's updates, so the buttons
                // can be destroyed while their parent's children are iterated.
                Destroy(node.gameObject);
            }

            bool UnneededPathAdd = false;
            // Redisplaying the node already shown must not append its name to the path again.
            if (nodeDef == CurrentNode)
            {
                UnneededPathAdd = true;
            }

            CurrenButtons.Clear();
            // Create the new nodes

            CurrentNode = nodeDef;

            // The root listing gets no back button.
            if (CurrentNode != FileDefs.Nodes[0])
            {
                Transform NewButton = Instantiate(FilePrefab, WindowParent);
                KrytenFileButton BackButton = NewButton.GetComponent<KrytenFileButton>();
                BackButton.SetNode(BackNode, this, false);
                CurrenButtons.Add(BackButton);
            }


            foreach (string nodeReference in nodeDef.Contents)
            {
                KrytensFilesDefinitions.NodeDef CurrentNodeDef = FileDefs.GetNode(nodeReference);

                Transform NewButton = Instantiate(FilePrefab, WindowParent);
                KrytenFileButton CurrentButton = NewButton.GetComponent<KrytenFileButton>();

                bool isLocked = false;
                // Children above AccessLevel are drawn locked, including next-level ones that a
                // password can unlock.
                if (CurrentNodeDef.AccessLevel > AccessLevel)
                {
                    isLocked = true;
                }
                CurrentButton.SetNode(CurrentNodeDef, this, isLocked);

                CurrenButtons.Add(CurrentButton);
            }

            // The path grows only when a folder is entered forwards, not when it is redisplayed or
            // reached by going back.
            if (AddPath && nodeDef.Type == KrytensFilesDefinitions.NodeType.Folder && !UnneededPathAdd)
            {
                OneShot.clip = SelectFolderSFX;
                OneShot.Play();

                CurrentPath = CurrentPath + "\\" + nodeDef.Name;
                Path.text = CurrentPath;
            }
        }
    }



    // Called when the game has been won
    private void WinConditionMet()
    {
        if (!HasEnded)
        {
            if (GameMaster.instance)
            {
                float Score = CalculateScore();

                HasEnded = true;

                GameDefinitions.EpisodeGameDefinition CurrentSubgame = EpisodeManager.instance.GetCurrentSubGame();

                // The fourth value passed is AccessLevel * 10.
                ScoreManager.instance.SetGameScores(CurrentSubgame, EpisodeManager.instance.StageIndex, Score, AccessLevel * 10);
            }
        }
    }

    // Calculate the score 0 - 1 of the minigame, the minigame has no time limit
    private float CalculateScore()
    {
        float Score = 0;

        // 30% for completion
        Score += 0.3f;

        // 70% for not taking failed passowrds, 0.5 penalty for each wrong
        float PasswordScore = AccessLevel - (AnsweredIncorrectly * 0.5f);
        // For example, AccessLevel 3 with 2 wrong answers gives 3 - 1 = 2, then 2 / 3 ≈ 0.667, so
        // the total is 0.3 + 0.467 ≈ 0.767; the clamp means wrong answers can only remove the 70%
        // part.
        if (PasswordScore < 0)
        {
            PasswordScore = 0;
        }
        PasswordScore /= AccessLevel;

        Score += (PasswordScore * 0.7f);

        return Score;
    }
}
