/*
 * Holds the player's energy level and colour and two view flags, crosshairs and map view, which
 * the toggles flip in place.
 */
using UnityEngine;

public class PlayerAttributes
{
    public float EnergyLevel
    {
        get;
        set;
    }

    public bool CrossHairs
    {
        get;
        set;
    }

    public bool ViewingMap
    {
        get;
        set;
    }

    public Color EnergyColor
    {
        get;
        set;
    }

    public void ToggleMapView()
    {
        ViewingMap = !ViewingMap;
    }

    public void ToggleCrossHairs()
    {
        CrossHairs = !CrossHairs;
    }
}
