/*
 * SaveCtrl gathers the direct children of blocks_parent, turns them into an XmlDocument through
 * BlocksXml and writes it under a folder chosen by folderName. OverlapSave calls the public
 * BlocksXml with scanned blocks instead. Each block's position comes from its Drag body, its
 * rotation from ModelOf, and its colour from Drag.originalMat, which SetColor and SetMaterial keep
 * current. Numbers are rounded to three decimals and written with the invariant culture, so the
 * decimal point is always '.'.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Writes the board's blocks as block XML: each block's name, position, rotation and colour.
/// </summary>
public class Save : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; other classes reach the saver and its xmlDoc through this.
    /// </summary>
    public static Save SA;

    public Transform blocks_parent;
    public GameObject popupPanel;
    public Text popupText;
    public GameObject findUI;
    public Text inputNameTxt;

    public XmlDocument xmlDoc;
    public string folderName = "LOCAL FOLDER";

    void Awake()
    {
        SA = this;
    }

    public void PopupMessage(string message)
    {
        popupText.text = message;
        popupPanel.SetActive(true);
        Debug.Log("Popup: " + message);
    }

    /// <summary>
    /// "LOCAL FOLDER" is persistentDataPath/myblocks; any other folder is under Resources/BlockData.
    /// </summary>
    public void SaveCtrl()
    {
        var blocks = new List<Transform>();
        // Enumerating a Transform yields only its direct children, so nested objects are not saved
        // as blocks.
        foreach (Transform block in blocks_parent)
        {
            blocks.Add(block);
        }
        xmlDoc = BlocksXml(blocks);

        string folder = folderName == "LOCAL FOLDER"
            ? Application.persistentDataPath + "/myblocks"
            : Application.dataPath + "/Resources/BlockData/" + folderName;
        // Does nothing when the folder already exists, so repeated saves are fine.
        Directory.CreateDirectory(folder);
        // The file is named by the input text as typed, and an existing file of that name is
        // replaced.
        string path = folder + "/" + inputNameTxt.text + ".xml";
        xmlDoc.Save(path);
        Debug.Log("Saved " + path);
    }

    public XmlDocument BlocksXml(IEnumerable<Transform> blocks)
    {
        XmlDocument doc = new XmlDocument();
        XmlElement root = doc.CreateElement("Blocks");
        doc.AppendChild(root);
        foreach (Transform block in blocks)
        {
            Drag drag = block.GetComponentInChildren<Drag>();
            // World position of the Drag body, not of the block's root object.
            Vector3 position = drag.transform.position;
            Vector3 rotation = ModelOf(drag.transform).eulerAngles;

            XmlElement element = doc.CreateElement("Block");
            // Drops everything from the first '(' on, so "Cube (3)" and "Cube(Clone)" both become
            // "Cube".
            element.SetAttribute("name", block.name.Split('(')[0].Trim());
            element.SetAttribute("x", Number(position.x));
            element.SetAttribute("y", Number(position.y));
            element.SetAttribute("z", Number(position.z));
            element.SetAttribute("rx", Number(rotation.x));
            element.SetAttribute("ry", Number(rotation.y));
            element.SetAttribute("rz", Number(rotation.z));
            element.SetAttribute("color", Hex(drag.originalMat.color));
            root.AppendChild(element);
        }
        return doc;
    }

    /// <summary>
    /// The part of a block that turns: its guide-line set's model, else the block's body itself.
    /// </summary>
    public static Transform ModelOf(Transform body)
    {
        GuideLineParent guide = body.GetComponentInChildren<GuideLineParent>();
        // GetComponentInChildren also checks the body itself before its children.
        return guide != null ? guide.model : body;
    }

    static string Number(float value)
    {
        // For example, 1.23456 becomes 1234.56, then 1235, then "1.235".
        return (Mathf.Round(value * 1000) / 1000).ToString(CultureInfo.InvariantCulture);
    }

    public static string Hex(Color color)
    {
        // Each channel is clamped, scaled to 0..255, rounded and written as two uppercase hex
        // digits with alpha dropped, so pure red gives "FF0000".
        return ((int)Mathf.Round(Mathf.Clamp01(color.r) * 255)).ToString("X2")
            + ((int)Mathf.Round(Mathf.Clamp01(color.g) * 255)).ToString("X2")
            + ((int)Mathf.Round(Mathf.Clamp01(color.b) * 255)).ToString("X2");
    }
}
