/*
 * Uses a Slider as a two-state switch for the static showExtractedColor flag, with 0 meaning on.
 * Because the flag is static, every instance and later scene reads the same value, and Awake
 * restores the slider from it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ColorToggleSwitch : MonoBehaviour, IPointerClickHandler
{
    public static bool showExtractedColor;
    Slider slider;

    void Awake()
    {
        slider = GetComponent<Slider>();
        slider.value = showExtractedColor ? 0 : 1;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        showExtractedColor = !showExtractedColor;
        slider.value = showExtractedColor ? 0 : 1;
    }
}
