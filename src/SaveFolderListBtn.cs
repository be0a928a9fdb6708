/*
 * Backs one folder button in the save/load list, whose label names the folder. The save click
 * hands the label to Save and saves. The load click replaces the button list with one
 * SaveListButton per file found: XML files in the local myblocks folder, or text assets under
 * Resources/BlockData.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class SaveFolderListBtn : MonoBehaviour
{
    Save save_script;
    Load load_script;

    [HideInInspector]
    public Text saveFolderBlocktext;

    // Start is called before the first frame update
    void Start()
    {
        save_script = GameObject.FindWithTag("GameController").GetComponent<Save>();
        load_script = GameObject.FindWithTag("GameController").GetComponent<Load>();

        // The label is the first Text found on this object or its children.
        saveFolderBlocktext = GetComponentInChildren<Text>();
    }

    public void SaveFolderListBtnClick_Save() 
    {
        save_script.folderName = saveFolderBlocktext.text;

        save_script.SaveCtrl();
    }

    public void SaveFolderListBtnClick_Load()
    {
        // Destroy completes at end of frame, so the loop reaches every sibling, this button
        // included, and the rest of the method still runs.
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            Destroy(transform.parent.GetChild(i).gameObject);
        }

        // This exact label selects the device folder instead of a Resources folder.
        if (saveFolderBlocktext.text == "LOCAL FOLDER")
        {
            load_script.folderName = Application.persistentDataPath + "/myblocks";

            // Before the first save there is no myblocks directory; an empty one lists no files.
            Directory.CreateDirectory(load_script.folderName);
            string[] filePaths = Directory.GetFiles(load_script.folderName, "*.xml");
            for (int i = 0; i < filePaths.Length; i++)
            {
                GameObject items = Instantiate(Resources.Load("SaveListButton"), transform.parent) as GameObject;
                // Labels here keep the .xml extension.
                string fileName = new DirectoryInfo(filePaths[i]).Name;
                items.transform.GetComponentInChildren<Text>().text = fileName;
            }
        }
        else 
        {
            load_script.folderName = saveFolderBlocktext.text;

            Object[] blockFiles;
            // Each asset found must be a TextAsset, or the cast below yields null; asset names
            // carry no extension.
            blockFiles = Resources.LoadAll("BlockData/" + saveFolderBlocktext.text);
            for (int i = 0; i < blockFiles.Length; i++)
            {
                GameObject items = Instantiate(Resources.Load("SaveListButton"), transform.parent) as GameObject;
                items.transform.GetChild(0).GetComponent<Text>().text = (blockFiles[i] as TextAsset).name;                
            }
        }
    }
}
