/*
 * Reorders the children of the blocks container so the order runs outward from a chosen centre
 * through blocks joined edge to edge on the x–z grid. Sort works as a two-press button: the first
 * press shows the centre marker, and the second runs the sort. GetChildren first cuts the children
 * down to one listed block per x–z column, and GenerateCoordinates yields the square rings walked
 * around the centre. Blocks that cannot be reached through neighbours are lifted and reported in a
 * popup.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using UnityEngine;
using TMPro;

public class BlockSort : MonoBehaviour
{
    public int size = 2;
    public GameObject blocks;
    public GameObject center;

    public GameObject sortBtn;
    public TMP_Text sortBtnTxt;


    /// <summary>
    /// Positions are compared after an int cast, which truncates toward zero, so x values 1.9 and
    /// 1.2 share column 1. When two children share a column and their heights differ by something
    /// other than size, the newcomer replaces the earlier block only if its y is a whole number;
    /// otherwise the newcomer is destroyed. When they differ by exactly size, the newcomer stays in
    /// the hierarchy but is left out of the returned list.
    /// </summary>
    public List<GameObject> GetChildren(GameObject go)
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform tran in go.transform)
        {
            GameObject containBlock = children.Find(item => (int)item.transform.position.x == (int)tran.position.x && (int)item.transform.position.z == (int)tran.position.z);

            if (containBlock)
            {
                if (!Mathf.Approximately(System.Math.Abs(containBlock.transform.position.y - tran.position.y), size))
                {
                    if (System.Math.Floor(tran.position.y) == tran.position.y)
                    {
                        Destroy(containBlock);
                        children[children.IndexOf(containBlock)] = tran.gameObject;
                    }
                    else
                    {
                        Destroy(tran.gameObject);
                    }
                }
                else if (containBlock.transform.position.y - tran.position.y == 0)
                {
                    Destroy(tran.gameObject);
                }
            }
            else
            {
                children.Add(tran.gameObject);
            }
        }
        return children;
    }

    /// <summary>
    /// Returns the square ring of half-width x around the origin, stepping by size, with Point.Y
    /// used as z. For x=2 and size=2 it starts at (-4,2), and the four loops give
    /// (-2,2),(0,2),(2,2),(2,0),(2,-2),(0,-2),(-2,-2),(-2,0),(-2,2). Removing the first point drops
    /// the repeated corner and leaves 8 points.
    /// </summary>
    public static List<Point> GenerateCoordinates(int x, int size)
    {
        int x1 = (x * -1) - size;
        int y1 = x;
        List<Point> coordinates = new List<Point>();
        for (int i = 0; i < (x / size) * 2 + 1; i++)
        {
            coordinates.Add(new Point(x1 = x1 + size, y1));
        }
        for (int i = 0; i < (x / size) * 2; i++)
        {
            coordinates.Add(new Point(x1, y1 = y1 - size));
        }
        for (int i = 0; i < (x / size) * 2; i++)
        {
            coordinates.Add(new Point(x1 = x1 - size, y1));
        }
        for (int i = 0; i < (x / size) * 2; i++)
        {
            coordinates.Add(new Point(x1, y1 = y1 + size));
        }
        coordinates.RemoveAt(0);
        return coordinates;
    }

    public void Sort()
    {
        if (sortBtnTxt.text == "Sort")
        {
            center.SetActive(true);
            sortBtnTxt.text = "center";

        }
        else if (sortBtnTxt.text == "center")
        {
            center.SetActive(false);
            int sizeStandard = size;
            List<GameObject> children = GetChildren(blocks);

            List<GameObject> sortedBlocks = new List<GameObject>();
            List<GameObject> unsortedBlocks = new List<GameObject>();

            // The centre block seeds the connected set. If no child sits in the centre's column,
            // or its parent's name differs, nothing is seeded and every block ends up detached.
            GameObject centerBlock = children.Find(item => (int)item.transform.position.x == (int)center.transform.position.x && (int)item.transform.position.z == (int)center.transform.position.z);

            if (centerBlock && centerBlock.transform.parent.name == blocks.name)
            {
                sortedBlocks.Add(centerBlock);
            }

            // Stops once every child is classified or the radius reaches 400; blocks beyond that
            // range, or off the centre's pitch grid, join the detached ones after the walk.
            while (sizeStandard < 400 && sortedBlocks.Count + unsortedBlocks.Count < children.Count)
            {
                foreach (Point coordinate in GenerateCoordinates(sizeStandard, size))
                {
                    GameObject block = children.Find(item => (int)item.transform.position.x == coordinate.X + (int)center.transform.position.x && (int)item.transform.position.z == coordinate.Y + (int)center.transform.position.z);
                    if (block && block.transform.parent.name == blocks.name)
                    {
                        // Adjacency means a sorted block lies exactly size away along x or z. It
                        // is checked only against blocks sorted so far, so a ring block whose only
                        // link is visited later on the same ring waits for the second pass.
                        GameObject up = sortedBlocks.Find(item => (int)item.transform.position.x == (int)block.transform.position.x && (int)item.transform.position.z == (int)block.transform.position.z + size);
                        GameObject down = sortedBlocks.Find(item => (int)item.transform.position.x == (int)block.transform.position.x && (int)item.transform.position.z == (int)block.transform.position.z - size);
                        GameObject left = sortedBlocks.Find(item => (int)item.transform.position.x == (int)block.transform.position.x - size && (int)item.transform.position.z == (int)block.transform.position.z);
                        GameObject right = sortedBlocks.Find(item => (int)item.transform.position.x == (int)block.transform.position.x + size && (int)item.transform.position.z == (int)block.transform.position.z);

                        if (up || down || left || right)
                        {
                            sortedBlocks.Add(block); //나머지 블럭들중에 인접해있는(x,z값이 size만큼 차이나는 블럭이 있으면) 블럭만 sortedBlocks에 추가
                        }
                        else
                        {
                            unsortedBlocks.Add(block); //인접하지 않은 블럭은 unsortedBlocks에 추가(재정렬)
                        }

                        //while문의 조건이 카운트라서 최대 크기까지 재정렬을 하려면 size를 따로 증가시켜야함
                    }
                }
                sizeStandard += size;
            }
            unsortedBlocks.AddRange(children.Except(sortedBlocks).Except(unsortedBlocks));
            bool isRemain = false;
            while (sortedBlocks.Count < children.Count && !isRemain)
            {
                int roCount = 0;
                // The scan walks a copy so blocks can be removed from unsortedBlocks mid-loop.
                // roCount counts misses since the last attachment; once it reaches the number
                // still unsorted, isRemain is set and the outer loop stops.
                foreach (GameObject block in unsortedBlocks.ToList())
                {
                    GameObject up = sortedBlocks.Find(item => (int)item.transform.position.x == (int)block.transform.position.x && (int)item.transform.position.z == (int)block.transform.position.z + size);
                    GameObject down = sortedBlocks.Find(item => (int)item.transform.position.x == (int)block.transform.position.x && (int)item.transform.position.z == (int)block.transform.position.z - size);
                    GameObject left = sortedBlocks.Find(item => (int)item.transform.position.x == (int)block.transform.position.x - size && (int)item.transform.position.z == (int)block.transform.position.z);
                    GameObject right = sortedBlocks.Find(item => (int)item.transform.position.x == (int)block.transform.position.x + size && (int)item.transform.position.z == (int)block.transform.position.z);

                    roCount++;

                    if (up || down || left || right)
                    {
                        roCount = 0;
                        unsortedBlocks.RemoveAt(unsortedBlocks.IndexOf(block));
                        sortedBlocks.Add(block);
                    }
                    else if (roCount >= unsortedBlocks.Count)
                    {
                        isRemain = true;
                    }
                }
            }
            if (isRemain)
            {
                foreach (GameObject unsortedBlock in unsortedBlocks)
                {
                    // Detached blocks are raised by five block sizes, which is 10 units for size
                    // 2.
                    unsortedBlock.transform.position = new Vector3(unsortedBlock.transform.position.x,unsortedBlock.transform.position.y + size * 5, unsortedBlock.transform.position.z);
                }
                Save.SA.PopupMessage("떨어져 있는 블럭이 있어 정렬을 진행할 수 없습니다.");
            }
            else
            {
                Save.SA.PopupMessage("모든 블럭을 성공적으로 정렬하였습니다.");
            }
            // Moving each sorted block to the end in turn leaves them last among the siblings, in
            // the order they were connected, with any other children ahead of them.
            foreach (GameObject sortedBlock in sortedBlocks)
            {
                sortedBlock.transform.SetAsLastSibling();
            }

            sortBtnTxt.text = "Sort";

        }
    }
}
