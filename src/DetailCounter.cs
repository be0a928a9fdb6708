/*
 * Each time it is enabled, it counts the children of blocksParent and groups them by base object
 * name and by the name of the originalMat of their Drag component. It builds one row per group
 * showing name, material text, count and a colour swatch. The rows are destroyed again when it is
 * disabled, so every enable rebuilds the list from the current blocks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DetailCounter : MonoBehaviour
{
    public GameObject blocksParent;
    public Text totalBlocks;
    public Transform content;
    public GameObject detailCounterItemPrefab;

    private void OnEnable()
    {
        List<Transform> blocks = new();
        for (int i = 0; i < blocksParent.transform.childCount; i++)
        {
            blocks.Add(blocksParent.transform.GetChild(i));
        }

        totalBlocks.text = $"Total {blocks.Count} blocks";

        // The key is the name and the material: any "(Clone)" style suffix is cut from the object name.
        var groups = blocks.GroupBy(x => (name: x.gameObject.name.Split('(')[0].Trim(), material: x.GetComponentInChildren<Drag>().originalMat.name)).ToList();
        // The height allows 15 units per row plus one spare row, e.g. 3 groups give a height of
        // 60.
        content.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 15 * (groups.Count + 1));
        for (int i = 0; i < groups.Count; i++)
        {
            var group = groups[i];
            string blockName = group.Key.name;
            // The text before the first '(' is kept without Trim, so a name like "X (Instance)"
            // shows as "X " with its trailing space.
            string colorhex = group.Key.material.Split('(')[0];
            int count = group.Count();
            var detailCounterItem = Instantiate(detailCounterItemPrefab, content);
            // Rows stack downward 15 apart, starting at -15, e.g. the third group (i = 2) sits at
            // -45.
            detailCounterItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -15 - 15 * i);

            // The three texts are taken in hierarchy order, so the prefab's first three Text
            // children must be name, material and count.
            var texts = detailCounterItem.GetComponentsInChildren<Text>();

            texts[0].text = blockName;
            texts[1].text = colorhex;
            texts[2].text = $"{count} blocks";
            // GetComponentsInChildren includes the row root's own Image first if it has one, so
            // the swatch is the second Image in hierarchy order.
            detailCounterItem.GetComponentsInChildren<Image>()[1].color = group.First().GetComponentInChildren<Drag>().originalMat.color;
        }
    }

    private void OnDisable()
    {
        // Destroy takes effect at the end of the frame, so removing children while enumerating
        // content does not disturb the loop.
        foreach (Transform child in content)
        {
            Destroy(child.gameObject);
        }
    }
}
