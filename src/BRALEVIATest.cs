/*
 * Draws four 100-pixel test buttons in a row with immediate-mode GUI. One picks a model file
 * through FileManager.Load and passes the path to ModelImportManager. One starts the
 * GridCellScanner scan. One destroys every OverlapBlock, and one writes the "Blocks" object to an
 * FBX file chosen in FileManager.Save.
 */
using UnityEngine;

public class BRALEVIATest : MonoBehaviour
{
    /// <summary>
    /// OnGUI can run several times per frame, but GUI.Button returns true only for the event of the
    /// click itself, so each action runs once per click.
    /// </summary>
    void OnGUI()
    {
        if (GUI.Button(new Rect(0, 0, 100, 100), "3D 모델\n불러오기"))
        {
            FileManager.Load(
                title: "3D 모델 불러오기",
                allowedExtensions: new string[] { "fbx", "obj", "gltf", "stl", "ply", "3mf" },
                null,
                loadCallback: (filePath) =>
                {
                    ModelImportManager.Instance.Import(filePath);
                },
                cancelCallback: () =>
                {
                    Debug.Log("3D 모델 불러오기 취소");
                });
        }

        if (GUI.Button(new Rect(100, 0, 100, 100), "스캔 후\nXML로 저장"))
        {
            FindObjectOfType<GridCellScanner>().OnScanClick();
        }

        if (GUI.Button(new Rect(200, 0, 100, 100), "블럭\n모두 삭제하기"))
        {
            foreach (var block in FindObjectsOfType<OverlapBlock>())
            {
                Destroy(block.gameObject);
            }
        }

        if (GUI.Button(new Rect(300, 0, 100, 100), "블럭을 FBX로\n내보내기"))
        {
            // The object is found by name; it is the root that GridCell creates to hold the blocks
            // cloned during a scan.
            var blocks = GameObject.Find("Blocks");
            if (blocks == null || blocks.transform.childCount == 0)
            {
                Debug.LogWarning("블럭이 없습니다.");
                return;
            }

            // The save-database toggle is hidden, so the callback uses only the chosen path and
            // ignores the flag and category in the data.
            FileManager.Save("FBX로 내보내기", "fbx", defaultPath: null, showSaveDatabaseToggle: false,
                saveCallback: data =>
                {
                    AsciiFBXExporter.FBXExporter.ExportGameObjAtRuntime(blocks, data.filePath);
                });
        }
    }
}
