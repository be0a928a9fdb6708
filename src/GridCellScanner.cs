/*
 * Runs a scan as a coroutine. It lays out gridInt × gridInt GridCells under this transform and
 * then sweeps them upward one layer per pass. Each pass parks every cell high, waits one physics
 * step, moves them to the layer height and waits again, so overlaps at that height can be
 * registered while the cells stand still. When the sweep ends it clears the GridCell texture
 * cache, destroys the cells and opens the colour panel. Update keeps the block count and the RGB
 * slider readouts current every frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GridCellScanner : MonoBehaviour
{
    public int gridInt = 100;
    public GameObject gridCellPrefab;
    public GameObject scanPanel;
    public Text scanText;
    public GameObject colorPanel;
    public Text blocksCountText;
    public Slider rSlider, gSlider, bSlider;
    public Text rText, gText, bText;
    public Material[] colorMaterials;

    void Update()
    {
        // FindObjectsOfType scans all loaded objects, and this runs every frame.
        blocksCountText.text = $"총 블럭 개수: {FindObjectsOfType<OverlapBlock>().Length} 개";
        // Slider values are shown offset by 250, e.g. 300 shows 50. OpenColorPanel resets the
        // sliders to 250, which shows 0.
        rText.text = (rSlider.value - 250).ToString();
        gText.text = (gSlider.value - 250).ToString();
        bText.text = (bSlider.value - 250).ToString();
    }

    public void OpenColorPanel()
    {
        rSlider.value = 250;
        gSlider.value = 250;
        bSlider.value = 250;
        colorPanel.SetActive(true);
    }

    public void OnScanClick()
    {
        StartCoroutine(ScanOverlap());
    }

    public void OnSaveClick()
    {
        OverlapSave.SaveCtrl();
    }

    public IEnumerator ScanOverlap()
    {
        scanPanel.SetActive(true);
        scanText.text = "스캔하는 중...\n0%";

        List<GridCell> cells = new();
        for (int x = 0; x < gridInt; x++)
        {
            for (int z = 0; z < gridInt; z++)
            {
                GridCell cell = Instantiate(gridCellPrefab, transform).GetComponent<GridCell>();
                cell.SetScanner(this);
                Vector3 position = new();
                float offset = cell.transform.localScale.x;
                // The grid is centred only when the cell scale is 2, e.g. gridInt 100 and offset 2
                // give x from -99 (z = 0) to 99 (z = 99).
                position.x = -(gridInt - 1) + offset * z;
                position.y = 1f;
                // Rows run toward -z: x = 0 sits at z = 99 and x = 99 at -99 with offset 2.
                position.z = gridInt - 1 - offset * x;
                cell.transform.localPosition = position;
                cells.Add(cell);
            }
        }

        // The number of layers equals gridInt, at heights 1 + offset × progress, e.g. 1, 3, …, 199
        // for 100 layers of scale 2.
        for (int progress = 0; progress < gridInt; progress++)
        {
            foreach (var cell in cells)
            {
                var position = cell.transform.localPosition;
                // Parking every cell at gridInt × 2 (200 for 100) for one physics step makes each
                // layer a fresh move into place, rather than a shift up from the layer before.
                position.y = gridInt * 2;
                cell.transform.localPosition = position;
            }
            // WaitForFixedUpdate resumes after the physics step, so physics sees each position
            // before the next move.
            yield return new WaitForFixedUpdate();
            foreach (var cell in cells)
            {
                var position = cell.transform.localPosition;
                float offset = cell.transform.localScale.x;
                position.y = 1f + offset * progress;
                cell.transform.localPosition = position;
            }
            yield return new WaitForFixedUpdate();
            // For example, progress 49 of 100 shows 50%. A gridInt that does not divide 100 shows
            // decimals, such as 33.33333% for 3.
            scanText.text = $"스캔하는 중...\n{(((float)progress + 1) / gridInt) * 100f}%";
        }

        scanText.text = "스캔하는 중...\n100%";
        // Clearing the cache makes the next scan copy the textures again, so it picks up textures
        // that have changed since.
        GridCell.textureCache.Clear();

        foreach (var cell in cells)
        {
            // Only the scan cells are removed; the OverlapBlock clones under Blocks stay.
            Destroy(cell.gameObject);
        }

        scanPanel.SetActive(false);
        OpenColorPanel();
    }
}
