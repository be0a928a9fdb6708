/*
 * Shows and hides three panels through one shared instance. Opening the login panel also hides the
 * scoreboard, while each other call touches only its own panel.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;

    public GameObject loginUI;
    public GameObject logedinEmailUI;
    public GameObject scoreboardUI;

    void Awake()
    {
        instance = this;
    }

    public void LoginScreen()
    {
        loginUI.SetActive(true);
        scoreboardUI.SetActive(false);
    }

    public void ClearLoginScreen()
    {
        loginUI.SetActive(false);
    }

    public void logedinEmailUIScreen()
    {
        logedinEmailUI.SetActive(true);
    }

    public void ClearEmailUI()
    {
        logedinEmailUI.SetActive(false);
    }

    public void ScoreboardScreen()
    {
        scoreboardUI.SetActive(true);
    }
}
