/*
 * Answers the dialog shown before a load replaces the board. Yes saves, clears the board and the
 * MadeGuide objects, then loads the file chosen on the stored SaveListBtn. Both answers re-enable
 * the buttons through Load and hide the dialog.
 */
using UnityEngine;

public class SaveYesNo : MonoBehaviour
{
    public Transform blocks_parent;

    StepMadeGuide StepMadeGuide_script;
    Save save_script;
    Load load_script;

    /// <summary>
    /// Set by SaveListBtn just before the dialog is shown; both answers read the file name from it.
    /// </summary>
    public SaveListBtn saveListBtn_script;

    // Start is called before the first frame update
    void Start()
    {
        // These are looked up on this object or its parents, so the dialog must sit under the
        // object that holds them.
        save_script = GetComponentInParent<Save>();
        load_script = GetComponentInParent<Load>();
        StepMadeGuide_script = GetComponentInParent<StepMadeGuide>();
    }

    public void SaveYesClick()
    {
        // Saving happens while the blocks still exist; they are destroyed only afterward.
        save_script.SaveCtrl();

        // Destroy completes at end of frame, so the loads below still run with the old children in
        // the hierarchy.
        for (int i = 0; i < blocks_parent.childCount; i++)
        {
            Destroy(blocks_parent.GetChild(i).gameObject);
        }

        // The array is built only when at least one MadeGuide object exists.
        if (GameObject.FindWithTag("MadeGuide"))
        {
            GameObject[] madeGuideBlocks = GameObject.FindGameObjectsWithTag("MadeGuide");
            foreach (GameObject go in madeGuideBlocks)
            {
                Destroy(go);
            }
        }

        if (StepMadeGuide_script.isStepMade)
        {
            StepMadeGuide_script.StepMadeCtrl(saveListBtn_script.saveBlocktext.text);
        }
        else 
        {
            if (load_script.isStep)
            {
                load_script.StepLoadCtrl(saveListBtn_script.saveBlocktext.text);
            }
            else
            {
                load_script.LoadCtrl(saveListBtn_script.saveBlocktext.text);
            }
        }        

        load_script.CanBtnClick();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Skips the save done in SaveYesClick. A load still replaces the board; a step-made guide
    /// keeps the blocks to build with.
    /// </summary>
    public void SaveNoClick()
    {
        if (GameObject.FindWithTag("MadeGuide"))
        {
            GameObject[] madeGuideBlocks = GameObject.FindGameObjectsWithTag("MadeGuide");
            foreach (GameObject go in madeGuideBlocks)
            {
                Destroy(go);
            }
        }

        if (StepMadeGuide_script.isStepMade)
        {
            StepMadeGuide_script.StepMadeCtrl(saveListBtn_script.saveBlocktext.text);
        }
        else
        {
            for (int i = 0; i < blocks_parent.childCount; i++)
            {
                Destroy(blocks_parent.GetChild(i).gameObject);
            }

            if (load_script.isStep)
            {
                load_script.StepLoadCtrl(saveListBtn_script.saveBlocktext.text);
            }
            else 
            {
                load_script.LoadCtrl(saveListBtn_script.saveBlocktext.text);
            }
        }

        load_script.CanBtnClick();
        gameObject.SetActive(false);
    }
}
