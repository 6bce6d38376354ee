/*
 * Handles UI button actions, each reading and updating the Setup component on the same GameObject.
 * Create actions check the player robot's energy, find a free spot above the selected block or
 * rock, spawn the object hidden, fade it in and charge its energy cost. Absorb reverses this for
 * whichever item is selected and refunds that item's worth. Other handlers flip a value and raise
 * a changed flag on Setup, or pass menus, ads, sign-in, leaderboards and achievements on to Setup
 * and ApplicationModel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using Assets.Scripts;

public class UIButtons : MonoBehaviour
{
    /// <summary>
    /// Ad placement identifier passed to Advertisement.IsReady and Advertisement.Show.
    /// </summary>
    public string zoneID;
    public int rewardQty = 50;

    public void ShowVideoAd()
    {
        Setup st = GetComponent<Setup>();
        // -1 means no ad result has been recorded yet, so an ad may be shown. Once a result
        // exists, the button only closes menu 20. If the placement is not ready, the press does
        // nothing.
        if (st.AdRewardResult == -1)
        {
            if (Advertisement.IsReady(zoneID))
            {
                Utilities.AddAnalyticsVideoAdStarted(1);
                ShowOptions options = new ShowOptions();
                // The outcome comes back through HandleVideoAdResult, which records it on Setup.
                options.resultCallback = HandleVideoAdResult;
                Advertisement.Show(zoneID, options);
            }
        }
        else
        {
            st.CloseMenu(20, false);
        }
    }

    void HandleVideoAdResult(ShowResult result)
    {
        Setup st = GetComponent<Setup>();
        // Maps the Unity Ads outcome onto the game's own result codes. Any other value leaves
        // AdRewardResult as it was, but that value is still reported to analytics.
        switch (result)
        {
            case ShowResult.Finished:
                st.AdRewardResult = (int)Constants.AdResult.Finished;
                break;
            case ShowResult.Skipped:
                st.AdRewardResult = (int)Constants.AdResult.Skipped;
                break;
            case ShowResult.Failed:
                st.AdRewardResult = (int)Constants.AdResult.Failed;
                break;
        }
        Utilities.AddAnalyticsVideoAdResult(1, st.AdRewardResult);
    }

    public void HideAdRewards()
    {
        Setup st = GetComponent<Setup>();
        st.CloseMenu(20, false);
    }

    public void TogglePause()
    {
        Setup st = GetComponent<Setup>();
        st.Paused = !st.Paused;
        // PauseChanged is raised on every press, whichever way Paused flipped.
        st.PauseChanged = true;
        Utilities.PlaySound(st.acMenuTap);
    }

    public void Achievements_SignIn()
    {
        Setup st = GetComponent<Setup>();
        Utilities.PlaySound(st.acMenuTap);
        ApplicationModel.SignInGPS(false);
        ApplicationModel.SaveSettingsDataFile(ApplicationModel.ConstructSettingsData());
    }

    public void Achievements_ViewLeaderboard()
    {
        Setup st = GetComponent<Setup>();
        Utilities.PlaySound(st.acMenuTap);
        ApplicationModel.ShowLeaderboardGPS();
    }

    public void Achievements_ViewAchievements()
    {
        Setup st = GetComponent<Setup>();
        Utilities.PlaySound(st.acMenuTap);
        ApplicationModel.ShowAchievementsGPS();
    }

    public void QuitGame()
    {
        Setup st = GetComponent<Setup>();
        st.CloseMenu(5, false);
    }

    public void CancelQuit()
    {
        Setup st = GetComponent<Setup>();
        st.CloseMenu(-1, false);
    }

    public void ShowMenu(int menuType)
    {
        Setup st = GetComponent<Setup>();
        st.ShowMenu(menuType);
    }

    public void Settings_ToggleAudio()
    {
        Setup st = GetComponent<Setup>();
        // SettingsMenuChanged acts as a latch. Once any setting handler has run, later setting
        // presses are ignored until the flag is cleared again.
        if (st.SettingsMenuChanged) return;
        st.SettingsMenuChanged = true;
        Utilities.PlaySound(st.acMenuTap);
        ApplicationModel.PlayAudio = !ApplicationModel.PlayAudio;
    }

    public void Settings_ToggleMusic()
    {
        Setup st = GetComponent<Setup>();
        if (st.SettingsMenuChanged) return;
        st.SettingsMenuChanged = true;
        Utilities.PlaySound(st.acMenuTap);
        ApplicationModel.PlayMusic = !ApplicationModel.PlayMusic;
    }

    public void Settings_SetGraphicsLevel(int level)
    {
        Setup st = GetComponent<Setup>();
        if (st.SettingsMenuChanged) return;
        // The level is stored before the latch is set; the check above still blocks repeated
        // changes.
        ApplicationModel.GraphicsQuality = level;
        st.SettingsMenuChanged = true;
        Utilities.PlaySound(st.acMenuTap);
    }

    public void ToggleMapView()
    {
        Setup st = GetComponent<Setup>();
        // The map camera is reset only when the toggle has just switched into map view.
        st.PlayerAttribs.ToggleMapView();
        st.MapViewChanged = true;
        Utilities.PlaySound(st.acMenuTap);
        if (st.PlayerAttribs.ViewingMap)
        {
            st.ResetMapCamera();
        }
    }

    public void ZoomIn()
    {
        Setup st = GetComponent<Setup>();
        // Negative steps zoom in and positive steps zoom out, by a step of 3.
        st.CameraZoomMouse(-3);
    }

    public void ZoomOut()
    {
        Setup st = GetComponent<Setup>();
        st.CameraZoomMouse(3);
    }

    public void ToggleCrossHairs()
    {
        Setup st = GetComponent<Setup>();
        st.PlayerAttribs.ToggleCrossHairs();
        st.CrossHairsChanged = true;
        Utilities.PlaySound(st.acMenuTap);
    }

    /// <summary>
    /// Finds where a new rock or robot would sit. A selected block is used if its column is empty,
    /// giving a point half its height above its centre. Otherwise a selected rock is used if
    /// nothing stands above it in its column, giving a point one RockHeight higher. The zero vector
    /// means no valid spot, and callers treat it as nothing to create.
    /// </summary>
    public Vector3 GetBlockOrRockPos(Setup st)
    {
        Vector3 vPos = new Vector3();
        //if selected is block then return block position + height
        //if selected is rock then add another layer of rock ontop
        // if rock then check its not a thick stucture of rocks i.e. the selected rock doesnt have an item above it associated
        Block blk = st.colBlocks.Where(a => a.Selected).FirstOrDefault();
        if (blk != null && BlockIsEmpty(st, blk.Position))
        {
            // For example, a block at (2, 1, 3) with Height 2 gives (2, 2, 3).
            vPos = new Vector3(blk.Position.x, blk.Position.y + blk.Height / 2, blk.Position.z);
        }
        else
        {
            Rock rk = st.colRocks.Where(a => a.Selected).FirstOrDefault();
            if (rk != null)
            {
                if (RockIsEmpty(st, rk.Position, false))
                {
                    vPos = new Vector3(rk.Position.x, rk.Position.y + st.RockHeight, rk.Position.z);
                    //check the drain items and make sure rock isnt one of them
                    for (int i = 0; i < st.colGuardians.Count; i++)
                    {
                        // The comparison is by reference. A rock that any guardian is draining
                        // cannot be built on, so the result goes back to the zero vector.
                        if ((object)rk == st.colGuardians[i].GetDrainItem())
                        {
                            vPos = new Vector3();
                            break;
                        }
                    }
                }
            }
        }
        return vPos;
    }

    /// <summary>
    /// Works like the block branch of GetBlockOrRockPos but never falls back to a rock, so trees
    /// can only be placed directly on blocks.
    /// </summary>
    public Vector3 GetBlockPos(Setup st)
    {
        //if selected is block then return block position + height
        Vector3 vPos = new Vector3();
        Block blk = st.colBlocks.Where(a => a.Selected).FirstOrDefault();
        if (blk != null)
        {
            if (BlockIsEmpty(st, blk.Position))
            {
                vPos = new Vector3(blk.Position.x, blk.Position.y + blk.Height / 2, blk.Position.z);
            }
        }
        return vPos;
    }

    public void CreateRock(Transform rock)
    {
        Setup st = GetComponent<Setup>();
        // Only a selected block or rock can receive the new rock. Any other selection, or none,
        // ignores the press.
        if (!(st.ItemSelected is Block) && !(st.ItemSelected is Rock)) //only icon selector
        {
            return;
        }

        // Energy must strictly exceed the cost. A robot holding exactly the rock's worth calls
        // StartJumpRock instead of creating, so creation never drops it to zero.
        if (st.GetPlayerRobot().EnergyLevel <= Constants.cstRockEnergyWorth)
        {
            st.StartJumpRock();
            return;
        }

        Vector3 vPos = GetBlockOrRockPos(st);
        Text ui = null;
        // A zero vector means no free spot was found, so nothing is spawned and no energy is
        // charged.
        if (vPos != new Vector3(0, 0, 0))
        {
            Transform RockTransform = (Transform)Instantiate(rock, vPos, Quaternion.identity);
            // Names encode the spawn coordinates; for example, a spot at (2, 2, 3) gives
            // rock_x2y2z3.
            RockTransform.name = "rock_x" + vPos.x.ToString() + "y" + vPos.y.ToString() + "z" + vPos.z.ToString();
            //create the draining ui text and hide it by default until needed for drain start, bakes
            ui = Instantiate(st.uiDrainItemText);
            ui.name = "drain_rock_x" + vPos.x.ToString() + "y" + vPos.y.ToString() + "z" + vPos.z.ToString();
            ui.transform.parent = st.canvas.transform;
            ui.enabled = false;
            Rock colRock = new Rock(Constants.cstRockEnergyWorth) { DrainingLabel = ui, Height = st.RockHeight, Position = vPos, BlockTransform = RockTransform, Selected = false };
            st.colRocks.Add(colRock);
            // Original colours are captured from the first rock created while none are stored.
            if (st.Rock_OriginalColours == null) st.Rock_OriginalColours = st.GetColours(RockTransform);
            // Hiding first makes the following fade run from alpha 0 up to 1 over 0.5 s. Without
            // it the rock would already be opaque and the fade would end at once.
            st.colRocks[st.colRocks.IndexOf(colRock)].ResetObjectToHidden();
            st.colRocks[st.colRocks.IndexOf(colRock)].StartFade(1f, 0.5f, false);
            Utilities.PlayCreateParticles(RockTransform, 0.1f);
            Utilities.PlaySound(st.acCreate1);
            Utilities.PlaySound(st.acCreate2);
            // Energy is charged only after the spawn has happened.
            st.GetPlayerRobot().EnergyLevel -= Constants.cstRockEnergyWorth;
        }

    }

    public void CreateRobot(Transform robot)
    {
        Setup st = GetComponent<Setup>();
        if (!(st.ItemSelected is Block) && !(st.ItemSelected is Rock)) //only icon selector
        {
            return;
        }

        if (st.GetPlayerRobot().EnergyLevel <= Constants.cstRobotEnergyWorth)
        {
            st.StartJumpRobot();
            return;
        }

        Vector3 vPos = GetBlockOrRockPos(st);
        Text ui = null;
        if (vPos != new Vector3(0, 0, 0))
        {
            Transform RobotTransform = (Transform)Instantiate(robot, vPos, Quaternion.identity);
            RobotTransform.name = "robot_x" + vPos.x.ToString() + "y" + vPos.y.ToString() + "z" + vPos.z.ToString();
            //create the draining ui text and hide it by default until needed for drain start, bakes
            ui = Instantiate(st.uiDrainItemText);
            ui.name = "drain_robot_x" + vPos.x.ToString() + "y" + vPos.y.ToString() + "z" + vPos.z.ToString();
            ui.transform.parent = st.canvas.transform;
            ui.enabled = false;
            // The robot gets no Position here, so emptiness checks locate robots by
            // BlockTransform.position instead.
            Robot colRobot = new Robot(Constants.cstRobotEnergyWorth) { DrainingLabel = ui, Occupied = false, BlockTransform = RobotTransform, Selected = false };
            st.colRobots.Add(colRobot);
            if (st.Robot_OriginalColours == null) st.Robot_OriginalColours = st.GetColours(RobotTransform);
            st.colRobots[st.colRobots.IndexOf(colRobot)].ResetObjectToHidden();
            st.colRobots[st.colRobots.IndexOf(colRobot)].StartFade(1f, 0.5f, false);
            Utilities.PlayCreateParticles(RobotTransform, 0.1f);
            Utilities.PlaySound(st.acCreate1);
            Utilities.PlaySound(st.acCreate2);
            st.GetPlayerRobot().EnergyLevel -= Constants.cstRobotEnergyWorth;
        }

    }

    public void CreateTree(Transform tree)
    {
        Setup st = GetComponent<Setup>();
        // Trees need a selected block; a selected rock is not enough.
        if (!(st.ItemSelected is Block)) //only icon selector
        {
            return;
        }

        if (st.GetPlayerRobot().EnergyLevel <= Constants.cstTreeEnergyWorth)
        {
            st.StartJumpTree();
            return;
        }

        Vector3 vPos = GetBlockPos(st);
        if (vPos != new Vector3(0, 0, 0))
        {
            Transform TreeTransform = (Transform)Instantiate(tree, vPos, Quaternion.identity);
            TreeTransform.name = "tree_x" + vPos.x.ToString() + "y" + vPos.y.ToString() + "z" + vPos.z.ToString();
            Tree colTree = new Tree(Constants.cstTreeEnergyWorth) { Position = vPos, BlockTransform = TreeTransform, Selected = false };
            st.colTrees.Add(colTree);
            if (st.Tree_OriginalColours == null) st.Tree_OriginalColours = st.GetColours(TreeTransform);
            st.colTrees[st.colTrees.IndexOf(colTree)].ResetObjectToHidden();
            st.colTrees[st.colTrees.IndexOf(colTree)].StartFade(1f, 0.5f, false);
            Utilities.PlayCreateParticles(TreeTransform, 0.1f);
            Utilities.PlaySound(st.acCreate1);
            Utilities.PlaySound(st.acCreate2);
            st.GetPlayerRobot().EnergyLevel -= Constants.cstTreeEnergyWorth;
        }
    }

    public Boolean BlockIsEmpty(Setup st, Vector3 position)
    {
        // Matches on x and z only, so anything in the block's column counts as occupying it, at
        // any height. Coordinates are compared with exact float equality.
        if (st.colRocks.Where(a => a.Position.x == position.x && a.Position.z == position.z).ToList().Count > 0) return false;
        if (st.colTrees.Where(a => a.Position.x == position.x && a.Position.z == position.z).ToList().Count > 0) return false;
        if (st.colRobots.Where(a => a.BlockTransform.position.x == position.x && a.BlockTransform.position.z == position.z).ToList().Count > 0) return false;
        if (st.colMeanies.Where(a => a.Position.x == position.x && a.Position.z == position.z).ToList().Count > 0) return false;
        return true;
    }

    /// <summary>
    /// Works like BlockIsEmpty, except that other rocks count only when they are higher than this
    /// one, so the rock itself and those beneath it do not block stacking. For example, a rock at
    /// y=1 with another at y=2 in the same column returns false.
    /// </summary>
    public Boolean RockIsEmpty(Setup st, Vector3 position, Boolean IsAbsorb)
    {
        //ignore the rock below the created rock
        if (st.colRocks.Where(a => a.Position.x == position.x && a.Position.y > position.y && a.Position.z == position.z).ToList().Count > 0) return false;

        //created robots cannot be placed on top of trees and other robots
        if (st.colTrees.Where(a => a.Position.x == position.x && a.Position.z == position.z).ToList().Count > 0) return false;
        if (st.colRobots.Where(a => a.BlockTransform.position.x == position.x && a.BlockTransform.position.z == position.z).ToList().Count > 0) return false;
        if (st.colMeanies.Where(a => a.Position.x == position.x && a.Position.z == position.z).ToList().Count > 0) return false;
        return true;
    }

    public void Teleport()
    {
        Setup st = GetComponent<Setup>();
        // Teleporting needs energy above its cost and a selected robot as the target; otherwise
        // the press does nothing.
        if (st.GetPlayerRobot().EnergyLevel <= Constants.cstTeleportEnergyWorth)
        {
            return;
        }
        Robot rb = st.colRobots.Where(a => a.Selected).FirstOrDefault();
        if (rb != null) //its a robot so can teleport to it
        {
            st.StartTeleporting();
        }
    }

    public void Hyperspace()
    {
        Setup st = GetComponent<Setup>();
        Robot rb = st.GetPlayerRobot();
        if (rb.EnergyLevel <= Constants.cstHyperspaceEnergyWorth)
        {
            return; //cannot hyperspace as not enough energy to do so
        }
        st.StartHyperspace(false);
    }

    /// <summary>
    /// Searches rocks, robots, trees, meanies and then guardians, returning the first selected item
    /// in that order, or null when nothing is selected. If several items are selected, the earlier
    /// collection wins.
    /// </summary>
    public System.Object GetSelectedItem(Setup st)
    {
        System.Object item = null;
        item = st.colRocks.Where(a => a.Selected).FirstOrDefault();
        if (item != null)
        {
            return item;
        }
        item = st.colRobots.Where(a => a.Selected).FirstOrDefault();
        if (item != null)
        {
            return item;
        }
        item = st.colTrees.Where(a => a.Selected).FirstOrDefault();
        if (item != null)
        {
            return item;
        }
        item = st.colMeanies.Where(a => a.Selected).FirstOrDefault();
        if (item != null)
        {
            return item;
        }
        for (int i = 0; i < st.colGuardians.Count; i++)
        {
            if (st.colGuardians[i].Selected)
            {
                item = st.colGuardians[i];
                break;
            }
        }
        return item;
    }

    public void Absorb()
    {
        Setup st = GetComponent<Setup>();
        Boolean ItemAbsorbed = false;

        System.Object obj = GetSelectedItem(st);
        if (obj == null) return;
        // A rock with something above it, or standing in its column, is not absorbed. Since it is
        // still a Rock, none of the later branches match either, and the press does nothing.
        if (obj is Rock && RockIsEmpty(st, ((Rock)obj).Position, true))
        {
            //absorb rock
            st.GetPlayerRobot().EnergyLevel += Constants.cstRockEnergyWorth;
            ((Rock)obj).StartFade(0f, 0.5f, true);
            // Fading to alpha 0 with the destroy flag sets FinishedFadingDestroyed once the fade
            // completes. Until then the object stays in its collection.
            Utilities.PlayAbsorbParticles(((Rock)obj).BlockTransform);
            Utilities.PlaySound(st.acAbsorb);
            Utilities.PlaySound(st.acCreate1);
            Utilities.PlaySound(st.acCreate2);
            ItemAbsorbed = true;
        }
        else if (obj is Robot)
        {
            //absorb robot
            st.GetPlayerRobot().EnergyLevel += Constants.cstRobotEnergyWorth;
            ((Robot)obj).StartFade(0f, 0.5f, true);
            Utilities.PlayAbsorbParticles(((Robot)obj).BlockTransform);
            Utilities.PlaySound(st.acAbsorb);
            Utilities.PlaySound(st.acCreate2);
            ItemAbsorbed = true;
        }
        else if (obj is Tree)
        {
            //absorb tree
            st.GetPlayerRobot().EnergyLevel += Constants.cstTreeEnergyWorth;
            ((Tree)obj).StartFade(0f, 0.5f, true);
            Utilities.PlayAbsorbParticles(((Tree)obj).BlockTransform);
            Utilities.PlaySound(st.acAbsorb);
            Utilities.PlaySound(st.acCreate1);
            ItemAbsorbed = true;
        }
        else if (obj is Meanie)
        {
            //absorb meanie
            st.GetPlayerRobot().EnergyLevel += Constants.cstMeanieEnergyWorth;
            Utilities.PlayAbsorbParticles(((Meanie)obj).BlockTransform);
            // Meanies skip the fade and play no sound. They leave the collection at once, and
            // their GameObject is destroyed after 0.5 s.
            st.colMeanies.Remove((Meanie)obj);
            Destroy(((Meanie)obj).BlockTransform.gameObject, 0.5f);
            ItemAbsorbed = true;
        }
        else if (obj is Guardian)
        {
            //absorb guardian
            st.GetPlayerRobot().EnergyLevel += Constants.cstGuardianEnergyWorth;
            ((Guardian)obj).StartFade(0f, 0.5f, true);
            // Guardians fade out like the other items and are also flagged Absorbed.
            Utilities.PlayAbsorbParticles(((Guardian)obj).BlockTransform);
            ((Guardian)obj).Absorbed = true;
            Utilities.PlaySound(st.acAbsorb);
            Utilities.PlaySound(st.acCreate2);
            Utilities.PlaySound(st.acDrain);
            ItemAbsorbed = true;
        }
        // Selection is cleared only when something was absorbed, so a refused attempt keeps the
        // current selection.
        if (ItemAbsorbed) st.ItemSelected = null;
    }
}
