using System.Linq;
using UnityEngine;

/// <summary>
/// Saves the scanned blocks as block XML to a chosen file and, when asked, to the database.
/// </summary>
public class OverlapSave : MonoBehaviour
{
    public static void SaveCtrl()
    {
        FileManager.Save("블럭 저장하기", "xml", defaultPath: null, showSaveDatabaseToggle: true,
            saveCallback: data =>
            {
                Save.SA.xmlDoc = Save.SA.BlocksXml(FindObjectsOfType<OverlapBlock>().Select(block => block.transform));
                Save.SA.xmlDoc.Save(data.filePath);
                Debug.Log("Saved " + data.filePath);

                if (data.saveDatabase)
                {
                    FirebaseManager.FS.SaveOneButton(data);
                }
            });
    }
}
