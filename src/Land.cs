/// <summary>
/// Per-land progress state: its number, locked, played and first-play flags, and the best energy
/// left on it.
/// </summary>
public class Land
{
    public int LandNumber
    {
        get;
        set;
    }

    public bool Locked
    {
        get;
        set;
    }

    public bool Played
    {
        get;
        set;
    }

    public bool FirstPlay
    {
        get;
        set;
    }

    public float BestEnergyLeft
    {
        get;
        set;
    }
}
