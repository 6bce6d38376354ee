using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The Guardian (Primary) and its sentries: while the land's energy is out of balance they turn, look for what
// they can see and drain its energy
public class Guardian : Opponent
{
    // What a guardian sees lies within this angle, centred on the way it faces
    private const float FieldOfView = 40f;

    // Drain level (100 a unit of energy) taken each second: one unit every 4 seconds
    private const float DrainSpeed = 25f;

    private bool _draining;
    private object _drainItem;
    private Vector3 _drainItemPosition;

    public bool Primary { get; set; }
    public bool Absorbed { get; set; }
    public bool GuardianHighlighted { get; set; }

    // A guardian that stops draining lets go of its drain item
    public bool Draining
    {
        get { return _draining; }
        set
        {
            _draining = value;
            if (!value && _drainItem != null)
            {
                SetItemDraining(_drainItem, false);
                _drainItem = null;
            }
        }
    }

    protected override List<ItemColour> OriginalColours(Setup st)
    {
        return Primary ? st.Guardian_OriginalColours : st.Sentry_OriginalColours;
    }

    public void HighlightAvailable()
    {
        foreach (Material material in BlockTransform.GetComponent<Renderer>().materials)
        {
            material.color = Color.yellow;
        }
    }

    public object GetDrainItem()
    {
        return Draining ? _drainItem : null;
    }

    public Transform GetDrainItemTransform()
    {
        return ItemTransform(GetDrainItem());
    }

    // A draining guardian holds still
    public override void Rotate(Setup st)
    {
        if (!Draining)
        {
            base.Rotate(st);
        }
    }

    // Look for something to drain: the player's robot first, then the other robots, then rocks
    public void SearchImbalance(Setup st)
    {
        if (Draining || Absorbed)
        {
            return;
        }

        Robot player = st.GetPlayerRobot();
        List<object> items = new List<object> { player };
        items.AddRange(st.colRobots.Where(a => a != player && !a._isDestroy).Cast<object>());
        items.AddRange(st.colRocks.Where(a => !a._isDestroy).Cast<object>());

        foreach (object item in items)
        {
            Transform tr = ItemTransform(item);
            if (tr == null || AngleTo(tr.position) > FieldOfView / 2 || st.colGuardians.Any(a => a.GetDrainItem() == item))
            {
                continue;
            }

            if (!SeesBlockUnder(st, tr.position))
            {
                // It sees the player but not the block the player stands on: a tree near the player becomes a meanie
                if (item == player)
                {
                    CreateMeanieNear(st, player);
                }
                continue;
            }

            st.CreateEnergyIndicator(item);
            SetItemDraining(item, true);
            _drainItem = item;
            _drainItemPosition = tr.position;
            _draining = true;
            return;
        }
    }

    // Take energy from the drain item, one unit each time its drain level runs out
    public void Drain(Setup st)
    {
        if (!Draining)
        {
            return;
        }

        Transform tr = GetDrainItemTransform();
        if (tr == null || tr.position != _drainItemPosition || AngleTo(tr.position) > FieldOfView / 2 || !SeesBlockUnder(st, tr.position))
        {
            // The item has gone, moved (teleport, hyperspace) or is out of sight
            Draining = false;
            return;
        }

        if (_drainItem is Robot)
        {
            Robot rb = (Robot)_drainItem;
            rb.DrainLevel -= DrainSpeed * Time.deltaTime;
            if (rb.DrainLevel > 0)
            {
                return;
            }

            rb.ReduceEnergyLevel();
            if (rb == st.GetPlayerRobot())
            {
                if (rb.EnergyLevel <= 0)
                {
                    st.GameOver = true;
                    Draining = false;
                }
            }
            else if (rb.EnergyLevel < Constants.cstRobotEnergyWorth)
            {
                // The robot turns into a rock and a tree: the drain goes on into the rock it left
                st.ConvertItemToPreviousForm(rb, tr);
                _drainItem = st.colRocks[st.colRocks.Count - 1];
            }
        }
        else
        {
            Rock rk = (Rock)_drainItem;
            rk.DrainLevel -= DrainSpeed * Time.deltaTime;
            if (rk.DrainLevel > 0)
            {
                return;
            }

            rk.ReduceEnergyLevel();
            if (rk.EnergyLevel < Constants.cstRockEnergyWorth)
            {
                // The rock turns into trees, which are not drained
                st.ConvertItemToPreviousForm(rk, tr);
                Draining = false;
            }
        }
    }

    // The guardian looks down on the block under a point when it stands at least as high as that block's top
    private bool SeesBlockUnder(Setup st, Vector3 point)
    {
        Block b = st.GetPlayerBlock(point);
        return b != null && BlockTransform.position.y >= b.Position.y + b.Height / 2 - 0.001f;
    }

    private void CreateMeanieNear(Setup st, Robot player)
    {
        if (st.colMeanies.Count >= st.GetMaxMeaniesAllowed())
        {
            return;
        }

        Tree tree = st.colTrees.Where(a => a.BlockTransform.name != st.LastTreeForMeanie && !a.IsFading)
                               .OrderBy(a => Vector3.Distance(a.BlockTransform.position, player.BlockTransform.position))
                               .FirstOrDefault();
        if (tree != null)
        {
            st.LastTreeForMeanie = tree.BlockTransform.name;
            st.CreateMeanie(tree);
        }
    }

    private static Transform ItemTransform(object item)
    {
        if (item is Robot)
        {
            return ((Robot)item).BlockTransform;
        }
        if (item is Rock)
        {
            return ((Rock)item).BlockTransform;
        }
        return null;
    }

    private static void SetItemDraining(object item, bool draining)
    {
        if (item is Robot)
        {
            ((Robot)item).Draining = draining;
        }
        else if (item is Rock)
        {
            ((Rock)item).Draining = draining;
        }
    }
}
