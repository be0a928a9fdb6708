/*
 * Reads the Block elements of an XML file and makes a prefab from each one, setting its position,
 * rotation and colour from the element's attributes. The file comes from disk when the folder is
 * rooted, and from a text asset under Resources/BlockData otherwise. LoadCtrl places every block
 * in one frame, while StepLoadCtrl places one block every stepDelay seconds through a coroutine.
 * Both first rebuild the list as folder entries and put the file name, without extension, in the
 * save-name field.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Places a block file's blocks on the board, all at once or one at a time, and keeps the load list.
/// </summary>
public class Load : MonoBehaviour
{
    public Transform blocks_parent;
    public GameObject yesOrNo;
    public bool isStep;
    public string folderName;

    public Transform listContent;
    public GameObject listPanel;
    public GameObject folderButtonPrefab;
    public string[] folders;
    public float stepDelay = 0.5f;

    public void LoadCtrl(string fileName)
    {
        XClick();
        foreach (XmlElement block in ReadBlocks(fileName))
        {
            Place(block);
        }
        Save.SA.inputNameTxt.text = Path.GetFileNameWithoutExtension(fileName);
    }

    public void StepLoadCtrl(string fileName)
    {
        XClick();
        Save.SA.inputNameTxt.text = Path.GetFileNameWithoutExtension(fileName);
        StartCoroutine(StepLoad(ReadBlocks(fileName)));
    }

    IEnumerator StepLoad(List<XmlElement> blocks)
    {
        foreach (XmlElement block in blocks)
        {
            Place(block);
            yield return new WaitForSeconds(stepDelay);
        }
    }

    /// <summary>
    /// A LOCAL FOLDER entry is a file in that folder (its name keeps ".xml"); any other is a text asset in
    /// Resources/BlockData.
    /// </summary>
    public List<XmlElement> ReadBlocks(string fileName)
    {
        XmlDocument doc = new XmlDocument();
        // A rooted folderName is read from disk. Any other folderName is a subfolder of
        // Resources/BlockData, and fileName is appended to the resource path unchanged.
        if (Path.IsPathRooted(folderName))
        {
            doc.Load(folderName + "/" + fileName);
        }
        else
        {
            doc.LoadXml(Resources.Load<TextAsset>("BlockData/" + folderName + "/" + fileName).text);
        }

        List<XmlElement> blocks = new List<XmlElement>();
        foreach (XmlElement block in doc.GetElementsByTagName("Block"))
        {
            blocks.Add(block);
        }
        return blocks;
    }

    public static Vector3 Position(XmlElement block)
    {
        return new Vector3(Number(block, "x"), Number(block, "y"), Number(block, "z"));
    }

    public static Vector3 Rotation(XmlElement block)
    {
        return new Vector3(Number(block, "rx"), Number(block, "ry"), Number(block, "rz"));
    }

    static float Number(XmlElement block, string name)
    {
        // The invariant culture makes "1.5" parse the same in every locale. A missing attribute
        // comes back as an empty string, which makes Parse throw.
        return float.Parse(block.GetAttribute(name), CultureInfo.InvariantCulture);
    }

    void Place(XmlElement block)
    {
        GameObject prefab = Resources.Load<GameObject>("Block/" + block.GetAttribute("name"));
        // The prefab is created unrotated. The saved rotation then goes on the transform that
        // Save.ModelOf returns for the Drag object.
        GameObject newBlock = Instantiate(prefab, Position(block), Quaternion.identity, blocks_parent);
        Drag drag = newBlock.GetComponentInChildren<Drag>();
        Save.ModelOf(drag.transform).eulerAngles = Rotation(block);
        drag.SetColor(HexColor(block.GetAttribute("color")));
    }

    public static Color HexColor(string hex)
    {
        int rgb = int.Parse(hex, NumberStyles.HexNumber);
        // For example, "FF8000" becomes red 255/255 = 1, green 128/255 ≈ 0.502 and blue 0. Alpha
        // is 1.
        return new Color((rgb >> 16 & 255) / 255f, (rgb >> 8 & 255) / 255f, (rgb & 255) / 255f);
    }

    /// <summary>
    /// While the yes/no prompt is up, the file entries go and the list's buttons can't be clicked.
    /// </summary>
    public void SaveListDelete()
    {
        foreach (SaveListBtn entry in listContent.GetComponentsInChildren<SaveListBtn>())
        {
            Destroy(entry.gameObject);
        }
        // Disabling every Button found under listPanel keeps the list frozen until CanBtnClick
        // enables them again.
        SetButtons(false);
    }

    public void CanBtnClick()
    {
        SetButtons(true);
    }

    void SetButtons(bool interactable)
    {
        foreach (Button button in listPanel.GetComponentsInChildren<Button>())
        {
            button.interactable = interactable;
        }
    }

    /// <summary>
    /// The list shows its folder entries again.
    /// </summary>
    public void XClick()
    {
        // Destroy takes effect at the end of the frame, so the old and new entries exist side by
        // side until then.
        foreach (Transform entry in listContent)
        {
            Destroy(entry.gameObject);
        }
        foreach (string folder in folders)
        {
            GameObject entry = Instantiate(folderButtonPrefab, listContent);
            entry.GetComponentInChildren<Text>().text = folder;
        }
    }
}
