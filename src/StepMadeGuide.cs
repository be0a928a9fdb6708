using System.Collections.Generic;
using System.Xml;
using UnityEngine;

/// <summary>
/// Shows where each block of a file goes, one guide at a time, as the user builds along.
/// </summary>
public class StepMadeGuide : MonoBehaviour
{
    public bool isStepMade;
    public GameObject madeGuidePrefab;

    List<XmlElement> steps = new List<XmlElement>();
    int step;

    public void StepMadeCtrl(string fileName)
    {
        Load load = GetComponent<Load>();
        load.XClick();
        steps = load.ReadBlocks(fileName);
        step = 0;
        ShowGuide();
    }

    public void NextStep()
    {
        step++;
        if (step < steps.Count)
        {
            ShowGuide();
        }
        else
        {
            Save.SA.PopupMessage("완성되었습니다!");
        }
    }

    void ShowGuide()
    {
        if (step < steps.Count)
        {
            Instantiate(madeGuidePrefab, Load.Position(steps[step]), Quaternion.Euler(Load.Rotation(steps[step])));
        }
    }
}
