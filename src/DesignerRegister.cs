/*
 * Hides its panel on Awake; the buttons either open the registration page in the browser or hide
 * the panel again.
 */
using UnityEngine;

public class DesignerRegister : MonoBehaviour
{
    private void Awake()
    {
        gameObject.SetActive(false);
    }
    public void OnRegisterButtonClick() => Application.OpenURL("https://web.example/designer_register.php");
    public void OnCloseButtonClick() => gameObject.SetActive(false);
}
