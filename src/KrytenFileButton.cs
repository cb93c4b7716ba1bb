/*
 * Represents one entry in the file browser window. SetNode stores the node and its owning
 * KrytenFileLogic and picks the label and icon, and Pressed routes a click back to that logic by
 * node type: go back, open a file or enter a folder.
 */
using UnityEngine.UI;
using UnityEngine;

public class KrytenFileButton : MonoBehaviour
{
    public Text Name;
    public Text LockedLevel;

    private KrytenFileLogic Logic;
    private KrytensFilesDefinitions.NodeDef Node;
    private Image Icon;

    public void SetNode(KrytensFilesDefinitions.NodeDef node, KrytenFileLogic logic, bool IsLocked)
    {
        Node = node;
        Logic = logic;
        Name.text = node.Name;

        Icon = GetComponent<Image>();

        // A locked node shows the lock icon and its required access level whatever its type.
        if (IsLocked)
        {
            Icon.sprite = logic.LockedImage;
            LockedLevel.gameObject.SetActive(true);
            LockedLevel.text = "" + node.AccessLevel;
        }
        else
        {
            LockedLevel.gameObject.SetActive(false);
            if (node.Type == KrytensFilesDefinitions.NodeType.File)
            {
                Icon.sprite = logic.FileImage;
            }
            else if (node.Type == KrytensFilesDefinitions.NodeType.Back)
            {
                Icon.sprite = logic.BackImage;
            }
            else if (node.Name == "Trash")
            {
                Icon.sprite = logic.TrashImage;
            }
            else
            {
                Icon.sprite = logic.FolderImage;
            }
        }
    }

    public void Pressed()
    {
        if (Node.Type == KrytensFilesDefinitions.NodeType.Back)
        {
            Logic.BackButton();
        }
        else if (Node.Type == KrytensFilesDefinitions.NodeType.File)
        {
            // ShowFile and DisplayCurrentNode both check access, so pressing a locked entry leads
            // to the password box or a message rather than opening it.
            Logic.ShowFile(Node);
        }
        else 
        {
            Logic.DisplayCurrentNode(Node, true);
        }
    }
    // Start is called before the first frame update
    void Start()
    {
        
    }
}
