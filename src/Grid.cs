/*
 * Keeps an on/off grid flag that GridOnOff flips each call.
 */
using UnityEngine;

public class Grid : MonoBehaviour
{
    public bool isGridOn = true;

    public void GridOnOff()
    {
        isGridOn = !isGridOn;
    }
}
