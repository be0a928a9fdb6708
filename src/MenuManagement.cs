/*
 * Keeps five side panels mutually exclusive. All start hidden, and ButtonAction opens the clicked
 * button's panel, or closes it if it was already open.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuManagement : MonoBehaviour
{
    public GameObject fileSide;
    public GameObject loadSide;
    public GameObject modelSide;
    public GameObject blockSide;
    public GameObject searchSide;

    public bool fileStatus;
    public bool loadStatus;
    public bool modelStatus;
    public bool blockStatus;
    public bool searchStatus;

    void Start()
    {
        AllHideMenu();
    }

    void AllHideMenu() 
    {
        // All five panels must be assigned, since a null entry throws on SetActive.
        List<GameObject> hideLists = new List<GameObject>();
        hideLists.Add(fileSide);
        hideLists.Add(loadSide);
        hideLists.Add(modelSide);
        hideLists.Add(blockSide);
        hideLists.Add(searchSide);

        foreach (GameObject go in hideLists) 
        {
            go.SetActive(false);
        }
    }

    /// <summary>
    /// All panels are hidden first, so at most one is open. Each flag first takes whether its
    /// panel shows, so a panel that another button hid opens again on its own button's click.
    /// </summary>
    public void ButtonAction(GameObject btn) 
    {
        // Read before hiding, because AllHideMenu makes every panel inactive. Example: with the
        // file panel open, clicking its button gives fileStatus true, so the toggle leaves it
        // hidden.
        fileStatus = fileSide.activeSelf;
        loadStatus = loadSide.activeSelf;
        modelStatus = modelSide.activeSelf;
        blockStatus = blockSide.activeSelf;
        searchStatus = searchSide.activeSelf;
        AllHideMenu();

        // Buttons are matched by GameObject name, so a renamed button falls to the default case.
        switch (btn.name) 
        {
            case "Btn_FileMenu":
                fileSide.SetActive(fileStatus = !fileStatus);
                break;
            case "Btn_LoadMenu":
                loadSide.SetActive(loadStatus = !loadStatus);
                break;
            case "Btn_ModelMenu":
                modelSide.SetActive(modelStatus = !modelStatus);
                break;
            case "Btn_BlockMenu":
                blockSide.SetActive(blockStatus = !blockStatus);
                break;
            case "Btn_SearchMenu":
                searchSide.SetActive(searchStatus = !searchStatus);
                break;
            // An unknown name leaves every panel hidden.
            default:
                AllHideMenu();
                break;
        }
    }

}
