/*
 * Handles a click on one saved-file button. With blocks on the board it opens the SaveYesNo dialog
 * so the user can save first; otherwise it loads the file named by its label.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveListBtn : MonoBehaviour
{
    Load load_script;
    StepMadeGuide StepMadeGuide_script;

    [HideInInspector]
    public Text saveBlocktext;

    // Start is called before the first frame update
    void Start()
    {
        load_script = GameObject.FindWithTag("GameController").GetComponent<Load>();
        StepMadeGuide_script = GameObject.FindWithTag("GameController").GetComponent<StepMadeGuide>();

        saveBlocktext = GetComponentInChildren<Text>();
    }

    public void SaveListBtnClick() 
    {
        if (load_script.blocks_parent.childCount != 0)
        {
            load_script.yesOrNo.SetActive(true);
            // The dialog reads the file name from this button when the user answers.
            load_script.yesOrNo.GetComponent<SaveYesNo>().saveListBtn_script = this;
            load_script.SaveListDelete();
        }
        else 
        {
            // Loading is routed by mode: step-made guide first, then step load, then plain load.
            // SaveYesNo repeats this order.
            load_script.XClick();

            if (StepMadeGuide_script.isStepMade)
            {
                StepMadeGuide_script.StepMadeCtrl(saveBlocktext.text);
            }
            else 
            {
                if (load_script.isStep)
                {
                    load_script.StepLoadCtrl(saveBlocktext.text);
                }
                else
                {
                    load_script.LoadCtrl(saveBlocktext.text);
                }
            }
        }
    }
}
