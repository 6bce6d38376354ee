/*
 * Drives an object standing on a block: a jump or fade is started once, then stepped each frame by
 * JumpMe or FadeMe until IsJumping or IsFading clears. Both share one start time and duration, so
 * starting one while the other runs retimes both. Unhighlight restores colours that the subclass
 * supplies.
 */
using System.Collections.Generic;
using UnityEngine;

// What the Guardian, its sentries and the meanies share: they stand on a block, fade in and out, jump when
// tapped and turn on the spot
public abstract class Opponent
{
    public bool IsJumping;
    public Vector3 JumpOrigin = Vector3.zero;
    public Vector3 JumpDestination = Vector3.zero;

    private float _fadeAmount;
    private float _fadeTime;
    private float _timeStartedFading;
    public bool IsFading;
    private bool _isDestroy;
    public bool FinishedFadingDestroyed;

    public Vector3 Position { get; set; }
    public Transform BlockTransform { get; set; }
    public bool Selected { get; set; }
    public float RotationSpeed { get; set; }          // degrees a second
    public float RotationDirection { get; set; }      // 1 or -1
    public bool Rotating { get; set; }

    // The colours the item gets back when it is no longer highlighted
    protected abstract List<ItemColour> OriginalColours(Setup st);

    public void StartJump(float jumpTime)
    {
        IsJumping = true;
        _fadeTime = jumpTime;
        _timeStartedFading = Time.time;
        // The block is set 0.25 above where it stands and JumpMe drops it back, so at y 1 it
        // starts at 1.25 and ends at 1.
        JumpOrigin = new Vector3(BlockTransform.position.x, BlockTransform.position.y + 0.25f, BlockTransform.position.z);
        JumpDestination = BlockTransform.position;
    }

    public void JumpMe()
    {
        // Elapsed share of the duration; SmoothStep clamps it to 0..1, so after the time is up the
        // block sits on the destination and the jump ends.
        float timeSinceStarted = (Time.time - _timeStartedFading) / _fadeTime;
        BlockTransform.position = Vector3.Lerp(JumpOrigin, JumpDestination, Mathf.SmoothStep(0f, 1f, timeSinceStarted));

        if (BlockTransform.position == JumpDestination)
        {
            IsJumping = false;
        }
    }

    public void StartFade(float fadeAmount, float fadeTime, bool IsDestroy = false)
    {
        _fadeTime = fadeTime;
        _fadeAmount = fadeAmount;
        _timeStartedFading = Time.time;
        IsFading = true;
        _isDestroy = IsDestroy;
        FinishedFadingDestroyed = false;
    }

    public void FadeMe(bool Finalize)
    {
        float timeSinceStarted = (Time.time - _timeStartedFading) / _fadeTime;
        var renderer = BlockTransform.GetComponent<Renderer>();

        foreach (Material material in renderer.materials)
        {
            Color colFinal = new Color(material.color.r, material.color.g, material.color.b, Finalize ? 1f : _fadeAmount);
            // Each frame lerps from the current colour, not the starting one, so alpha nears the
            // target faster than linearly; with Finalize alpha goes to 1 at once.
            material.color = Finalize ? colFinal : Color.Lerp(material.color, colFinal, timeSinceStarted);
        }

        // Only the first material's alpha is compared, by exact equality; with Finalize alpha is
        // 1, so this matches only a target of 1.
        if (renderer.materials[0].color.a == _fadeAmount)
        {
            IsFading = false;
            if (_isDestroy)
            {
                FinishedFadingDestroyed = true;
            }
        }
    }

    public void ResetObjectToHidden()
    {
        var renderer = BlockTransform.GetComponent<Renderer>();
        foreach (Material material in renderer.materials)
        {
            material.color = new Color(material.color.r, material.color.g, material.color.b, 0f);
        }
    }

    public void Unhighlight(Setup st)
    {
        var renderer = BlockTransform.GetComponent<Renderer>();
        List<ItemColour> colours = OriginalColours(st);
        // Materials and colours are paired by index, so the list needs an entry for every
        // material.
        for (int i = 0; i <= renderer.materials.GetUpperBound(0); i++)
        {
            renderer.materials[i].color = (Color)colours[i].itemColour;
        }
        Selected = false;
    }

    public void StartRotation()
    {
        Rotating = true;
    }

    // Turn about y in the rotation direction, by game time
    public virtual void Rotate(Setup st)
    {
        // Speed 90, direction -1 and a 0.02 s frame turn it 1.8 degrees the other way about its
        // own y; Rotating is not checked here.
        BlockTransform.Rotate(new Vector3(0f, RotationSpeed * RotationDirection * Time.deltaTime, 0f), Space.Self);
    }

    // The angle on the ground between the way it faces and the way to a point
    public float AngleTo(Vector3 point)
    {
        Vector3 forward = BlockTransform.forward;
        Vector3 way = point - BlockTransform.position;
        // Both vectors are flattened to y 0, so height is ignored, and the angle is 0 to 180
        // without side: 45 degrees left or right both give 45.
        return Vector3.Angle(new Vector3(forward.x, 0f, forward.z), new Vector3(way.x, 0f, way.z));
    }
}
