/*
 * Update repaints only when the slider-adjusted colour or the ColorToggleSwitch mode differs from
 * what was last painted. Paint records both values first and then hands the block's Drag either a
 * new colour of its own or a shared palette material.
 */
using UnityEngine;

/// <summary>
/// A scanned block: its colour is the extracted colour moved by the scanner's R/G/B sliders, shown as it is or as the
/// nearest colour of the scanner's palette.
/// </summary>
public class OverlapBlock : MonoBehaviour
{
    public GridCellScanner gridCellScanner;
    public Color extractedColor;

    Drag drag;
    Color shownColor;
    bool shownExtracted;

    void Start()
    {
        drag = GetComponentInChildren<Drag>();
        Paint();
    }

    void Update()
    {
        if (shownColor != CurrentColor() || shownExtracted != ColorToggleSwitch.showExtractedColor)
        {
            Paint();
        }
    }

    Color CurrentColor()
    {
        // A slider at 250 leaves its channel as extracted, and each step above or below adds or
        // removes 1/255. For example, r 0.5 with the slider at 301 gives 0.5 + 51/255 = 0.7, and
        // every channel is clamped to 0..1.
        return new Color(
            Mathf.Clamp01(extractedColor.r + (gridCellScanner.rSlider.value - 250) / 255f),
            Mathf.Clamp01(extractedColor.g + (gridCellScanner.gSlider.value - 250) / 255f),
            Mathf.Clamp01(extractedColor.b + (gridCellScanner.bSlider.value - 250) / 255f));
    }

    void Paint()
    {
        shownColor = CurrentColor();
        // Both values are stored before painting so the next Update sees no change and stops
        // repainting.
        shownExtracted = ColorToggleSwitch.showExtractedColor;
        if (shownExtracted)
        {
            // SetColor builds a new Material on each call, so each slider change in this mode
            // makes another material.
            drag.SetColor(shownColor);
        }
        else
        {
            drag.SetMaterial(NearestMaterial(shownColor));
        }
    }

    Material NearestMaterial(Color color)
    {
        // Only the red, green and blue channels count, with alpha ignored. Squared distance ranks
        // the same as true distance, and since only a strictly smaller distance replaces the pick,
        // the earlier material wins a tie.
        Material nearest = gridCellScanner.colorMaterials[0];
        float best = float.MaxValue;
        foreach (Material material in gridCellScanner.colorMaterials)
        {
            Color c = material.color;
            float distance = (c.r - color.r) * (c.r - color.r) + (c.g - color.g) * (c.g - color.g) + (c.b - color.b) * (c.b - color.b);
            if (distance < best)
            {
                best = distance;
                nearest = material;
            }
        }
        return nearest;
    }
}
