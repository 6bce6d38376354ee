/*
 * Holds one placed tree's state and animates its scene object: a short drop into place, an alpha
 * fade in or out, and a colour flash while highlighted. Callers start an effect with StartJump or
 * StartFade, then call JumpMe or FadeMe repeatedly while IsJumping or IsFading stays true. Both
 * effects share the same start-time and duration fields, so starting one resets the other's
 * timing.
 */
using System;
using UnityEngine;

public class Tree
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

    public Tree(float energyLevel)
    {
        this.EnergyLevel = energyLevel;
    }

    public Vector3 Position
    {
        get;
        set;
    }

    public Transform BlockTransform
    {
        get;
        set;
    }

    public Boolean Selected
    {
        get;
        set;
    }

    public float EnergyLevel
    {
        get;
        set;
    }

    public void StartJump(float jumpTime)
    {
        IsJumping = true;
        _fadeTime = jumpTime;
        _timeStartedFading = Time.time;
        // The jump starts 0.25 units above the current position and ends at it, so the tree drops
        // into place.
        JumpOrigin = new Vector3(this.BlockTransform.position.x, this.BlockTransform.position.y + 0.25f, this.BlockTransform.position.z);
        JumpDestination = this.BlockTransform.position;
    }

    public void JumpMe()
    {
        // This is the fraction of the duration elapsed. For example, a 0.5 s jump started at 10.0
        // gives 0.5 at 10.25. SmoothStep clamps it to 0..1, so the lerp lands exactly on the
        // destination.
        float timeSinceStarted = (Time.time - _timeStartedFading) / _fadeTime;
        BlockTransform.position = Vector3.Lerp(JumpOrigin, JumpDestination, Mathf.SmoothStep(0f, 1f, timeSinceStarted));

        if (BlockTransform.position == JumpDestination)
        {
            IsJumping = false;
        }
    }

    public void StartFade(float fadeAmount, float fadeTime, Boolean IsDestroy = false)
    {
        _fadeTime = fadeTime;
        _fadeAmount = fadeAmount;
        _timeStartedFading = Time.time;
        IsFading = true;
        _isDestroy = IsDestroy;
        FinishedFadingDestroyed = false;
    }

    public void FadeMe(Boolean Finalize)
    {
        float timeSinceStarted = (Time.time - _timeStartedFading) / _fadeTime;
        var renderer = BlockTransform.GetComponent<Renderer>();

        foreach (Material material in renderer.materials)
        {
            // Finalize forces full opacity at once. Otherwise each call moves the colour part way
            // from its current value toward the target alpha.
            Color colFinal = new Color(material.color.r, material.color.g, material.color.b, Finalize ? 1f : _fadeAmount);
            material.color = Finalize ? colFinal : Color.Lerp(material.color, colFinal, timeSinceStarted);
        }

        // Completion looks only at the first material and needs its alpha to equal the target
        // exactly, which happens once the elapsed fraction reaches 1.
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
        for (int i = 0; i <= renderer.materials.GetUpperBound(0); i++)
        {
            renderer.materials[i].color = st.Tree_OriginalColours[i].itemColour;
        }
        Selected = false;
    }

    public void HighlightFlash()
    {
        var renderer = BlockTransform.GetComponent<Renderer>();
        // PingPong runs 0 to 1 and back each second; for example, Time.time 0.75 gives 0.5. So the
        // tint cycles between cyan and red.
        float lerp = Mathf.PingPong(Time.time, 0.5f) / 0.5f;
        foreach (Material material in renderer.materials)
        {
            material.color = Color.Lerp(Color.cyan, Color.red, lerp);
        }
    }
}
