/*
 * Tracks which child colliders of a guide are touched and by which block, and finishes the guide
 * step once a single block touches them all. Start sizes two parallel lists to the child count and
 * flags whether the grandparent's rotation is a whole multiple of 90 degrees on each axis. TouchOn
 * and TouchOff keep the lists current, and a full match plays a sound, advances StepMadeGuide and
 * destroys the grandparent.
 */
using System.Collections.Generic;
using UnityEngine;

public class MadeGuideParent : MonoBehaviour
{
    private StepMadeGuide stepMadeGuide_script;

    private bool isEnd;
    public bool isX90;
    public bool isY90;
    public bool isZ90;
    private int count;

    void Start()
    {
        stepMadeGuide_script = GameObject.FindWithTag("GameController").GetComponent<StepMadeGuide>();

        // One slot per child, so TouchOn and TouchOff index by child index and must not run before
        // Start.
        for (int i = 0; i < transform.childCount; i++)
        {
            isTouchs.Add(false);
            touchBlocks.Add(null);
        }

        float x = Mathf.Round(transform.parent.parent.localEulerAngles.x);
        float y = Mathf.Round(transform.parent.parent.localEulerAngles.y);
        float z = Mathf.Round(transform.parent.parent.localEulerAngles.z);

        // Angles are rounded first, so only a remainder of exactly 0 passes: 270 gives true, 45
        // gives false.
        if (x % 90 > -1 && x % 90 < 1)
        {
            isX90 = true;
        }
        else
        {
            isX90 = false;
        }

        if (y % 90 > -1 && y % 90 < 1)
        {
            isY90 = true;
        }
        else
        {
            isY90 = false;
        }

        if (z % 90 > -1 && z % 90 < 1)
        {
            isZ90 = true;
        }
        else
        {
            isZ90 = false;
        }
    }

    public List<bool> isTouchs = new List<bool>();
    public List<GameObject> touchBlocks = new List<GameObject>();
    public void TouchOn(int childIndex, GameObject block)
    {
        isTouchs[childIndex] = true;
        touchBlocks[childIndex] = block;

        count = 0;
        for (int i = 0; i < isTouchs.Count; i++)
        {
            if (isTouchs[i])
            {
                count++;
            }
        }

        // Every child is touched; next, every slot must hold the same block as slot 0.
        if (count == isTouchs.Count)
        {
            count = 0;
            for (int i = 0; i < touchBlocks.Count; i++)
            {
                if (touchBlocks[0] == touchBlocks[i])
                {
                    count++;
                }
            }
            if (count == touchBlocks.Count)
            {
                // Destroy completes at end of frame, so isEnd stops later touches in that frame
                // from advancing the step again.
                if (!isEnd)
                {
                    GameObject.FindWithTag("AudioManager").GetComponent<AudioSource>().Play();
                    stepMadeGuide_script.NextStep();
                    Destroy(transform.parent.parent.gameObject);
                    isEnd = true;
                }
            }
        }
    }

    public void TouchOff(int childIndex)
    {
        isTouchs[childIndex] = false;
        touchBlocks[childIndex] = null;
    }
}
