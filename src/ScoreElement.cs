/*
 * Fills a row's four TextMeshPro fields from the given values; pay is written to killsText and
 * category to deathsText.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ScoreElement : MonoBehaviour
{
    public TMP_Text usernameText;
    public TMP_Text killsText;
    public TMP_Text deathsText;
    public TMP_Text xpText;

    public void NewScoreElement(string _username, int _pay, int _category, int _xp)
    {
        usernameText.text = _username;
        killsText.text = _pay.ToString();
        deathsText.text = _category.ToString();
        xpText.text = _xp.ToString();
    }
}
