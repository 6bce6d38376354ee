using System.Collections.Generic;
using UnityEngine;

// A tree that a guardian turned against the player: it turns on the spot and, once it faces the player's robot,
// forces the player to hyperspace and goes back to being a tree
public class Meanie : Opponent
{
    // Within this angle the meanie faces the player (more than a turn of one frame)
    private const float FacingAngle = 5f;

    public float AngleToPlayer { get; set; } = 180f;

    public bool ReturnToTree { get; set; }

    protected override List<ItemColour> OriginalColours(Setup st)
    {
        return st.Meanie_OriginalColours;
    }

    public void SearchForPlayer(Setup st)
    {
        if (ReturnToTree)
        {
            return;
        }

        AngleToPlayer = AngleTo(st.GetPlayerRobot().BlockTransform.position);
        if (AngleToPlayer <= FacingAngle)
        {
            ReturnToTree = true;
            st.StartHyperspace(true);
        }
    }
}
