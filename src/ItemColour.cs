/*
 * Wraps one settable Color32 value with no other state or logic.
 */
using UnityEngine;

public class ItemColour
{
    public ItemColour()
    {
    }

    public Color32 itemColour
    {
        get;
        set;
    }
}
