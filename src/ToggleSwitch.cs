/*
 * Uses a Slider as a two-state switch for the static isSQL flag, with 0 meaning isSQL. isFirebase
 * is always its negation, so exactly one of the two is true. The flag is static, so it persists
 * across instances and scenes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ToggleSwitch : MonoBehaviour, IPointerClickHandler
{
    public static bool isSQL = true; // 전환 여부 (isSQL, isFirebase)
    public static bool isFirebase
    {
        get
        {
            return !isSQL;
        }
    }

    Slider slider;

    void Awake()
    {
        slider = GetComponent<Slider>();
        slider.value = isSQL ? 0 : 1;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The value is logged before the flip, so it shows the previous state.
        Debug.Log("ToggleSwitch: " + slider.value.ToString());

        isSQL = !isSQL;
        slider.value = isSQL ? 0 : 1;
    }
}
