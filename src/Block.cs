/*
 * Tracks one land tile's scene objects and drives its time-based animations: stretching its scale
 * and position, a short drop-in jump, and alpha fades of its label and extra image. Each animation
 * has a Start method that records Time.time and raises a flag, and a per-frame method that lerps
 * by the elapsed fraction and clears the flag when done. The label fade and the jump share
 * _fadeTime and _timeStartedFading, so starting one while the other runs changes the timing of
 * both. The colour methods tint renderer material slot 2, and Unhighlight restores every slot from
 * Setup's stored colours.
 */
using UnityEngine;
using UnityEngine.UI;

public class Block
{
    private float _timeStartedStretching;

    public bool IsStretching;

    private float _fadeAmount;

    private float _fadeTime;
    private float _timeStartedFading;

    public bool IsFading;

    private float _imgfadeAmount;

    private float _imgfadeTime;
    private float _imgtimeStartedFading;

    public bool imgIsFading;

    public bool IsJumping;

    public Vector3 JumpOrigin = Vector3.zero;
    public Vector3 JumpDestination = Vector3.zero;

    private bool _landFinished;

    private const int cstMaterialChange = 2;

    public Block()
    {
    }

    public Vector3 Position
    {
        get;
        set;
    }

    public float Height
    {
        get;
        set;
    }

    public Transform BlockTransform
    {
        get;
        set;
    }

    public Transform LabelTransform
    {
        get;
        set;
    }

    public Transform ImageExtraTransform
    {
        get;
        set;
    }
    public int Worldnumber
    {
        get;
        set;
    }

    public int Landnumber
    {
        get;
        set;
    }

    public bool Selected
    {
        get;
        set;
    }

    public float LabelTimeStartedFading
    {
        get;
        set;
    }

    public bool PlayedParticles
    {
        get;
        set;
    }

    public bool FinishedStretching
    {
        get;
        set;
    }

    public bool GameObjectCreated
    {
        get;
        set;
    }

    public void StartJump(float jumpTime)
    {
        IsJumping = true;
        _fadeTime = jumpTime;
        _timeStartedFading = Time.time;

        // The origin is 0.25 above the current position and the destination is the current
        // position, so the block drops back to where it was.
        JumpOrigin = new Vector3(BlockTransform.position.x, BlockTransform.position.y + 0.25f, BlockTransform.position.z);
        JumpDestination = BlockTransform.position;
    }

    public void JumpMe()
    {
        // This is the fraction of jumpTime that has passed. SmoothStep clamps it, so once it
        // exceeds 1 the block stays at the destination. Example: jumpTime 0.5 with 0.25 s elapsed
        // gives 0.5, which puts the block halfway.
        float elapsedTime = (Time.time - _timeStartedFading) / _fadeTime;

        BlockTransform.position = Vector3.Lerp(JumpOrigin, JumpDestination, Mathf.SmoothStep(0f, 1f, elapsedTime));

        // Exact equality holds once the clamped interpolation reaches 1, because Lerp then returns
        // the destination itself.
        if (BlockTransform.position == JumpDestination)
        {
            IsJumping = false;
        }
    }

    public void StartStretch(bool LandFinished = false)
    {
        _timeStartedStretching = Time.time;
        IsStretching = true;
        _landFinished = LandFinished;
        FinishedStretching = false;
    }

    public void StretchMe(bool Finalize, bool IsLevelSelect = false)
    {
        float _stretchTime = 0.5f;
        // A finished land collapses twice as fast, in 0.25 s, and flattens to 0.01 instead of
        // Height.
        if (_landFinished) { _stretchTime = 0.25f; }

        float elapsedTime = (Time.time - _timeStartedStretching) / _stretchTime;

        // The start is re-read from the current scale on every frame, so the lerp closes a
        // shrinking gap and eases out rather than moving linearly.
        Vector3 startScale = BlockTransform.localScale;

        float stretch = Height;
        if (_landFinished) { stretch = 0.01f; }
        // In level select the stretch is negated and the block is repositioned along z instead of
        // y.
        if (IsLevelSelect) { stretch *= -1; }

        Vector3 endScale = new Vector3(BlockTransform.localScale.x, stretch, BlockTransform.localScale.z);

        if (Finalize)
        {
            BlockTransform.localScale = Vector3.Lerp(startScale, endScale, 1f);
        }
        else
        {
            BlockTransform.localScale = Vector3.Lerp(startScale, endScale, elapsedTime);
        }

        startScale = BlockTransform.position;

        if (IsLevelSelect)
        {
            endScale = new Vector3(BlockTransform.position.x, BlockTransform.position.y, (0 + stretch / 2));
        }
        else
        {
            // The centre is placed at half of Height. Example: Height 3 gives a y scale of 3 and a
            // y position of 1.5.
            endScale = new Vector3(BlockTransform.position.x, (0 + Height / 2), BlockTransform.position.z);
        }

        if (Finalize)
        {
            BlockTransform.position = Vector3.Lerp(startScale, endScale, 1f);
        }
        else
        {
            BlockTransform.position = Vector3.Lerp(startScale, endScale, elapsedTime);
        }

        // Finalize ends stretching immediately. Otherwise the flag stays up until the elapsed
        // fraction reaches 1.
        IsStretching = !Finalize;
        if (elapsedTime >= 1.0f) { FinishedStretching = true; IsStretching = false; }
    }

    public void ResetExtrasToHidden()
    {
        //Label
        Text lbl = LabelTransform.GetComponent<Text>();
        // The alpha is set to 0 but the components stay enabled, so a later fade can raise the
        // alpha again.
        Color col = new Color(lbl.color.r, lbl.color.g, lbl.color.b, 0f);
        lbl.color = col;
        lbl.enabled = true;

        //Image
        Image img = ImageExtraTransform.GetComponent<Image>();
        col = new Color(img.color.r, img.color.g, img.color.b, 0f);
        img.color = col;
        img.enabled = true;
    }

    public void StartFadeLabel(float fadeAmount, float fadeTime, bool IsDestroy = false)
    {
        _fadeTime = fadeTime;
        _fadeAmount = fadeAmount;
        _timeStartedFading = Time.time;
        IsFading = true;
    }

    public void StartFadeImage(float fadeAmount, float fadeTime, bool IsDestroy = false)
    {
        _imgfadeTime = fadeTime;
        _imgfadeAmount = fadeAmount;
        _imgtimeStartedFading = Time.time;
        imgIsFading = true;
    }

    public void FadeLabel(bool Finalize)
    {
        float elapsedTime = (Time.time - _timeStartedFading) / _fadeTime;

        Text txtComponent = LabelTransform.GetComponent<Text>();
        // With Finalize the target alpha is 1 whatever _fadeAmount is, so in that case IsFading is
        // cleared only when _fadeAmount is 1.
        Color currColor = new Color(txtComponent.color.r, txtComponent.color.g, txtComponent.color.b, Finalize ? 1f : _fadeAmount);

        txtComponent.color = Finalize ? currColor : Color.Lerp(txtComponent.color, currColor, elapsedTime);

        // Color.Lerp clamps its t, so once the elapsed fraction reaches 1 the alpha equals the
        // target exactly and this test ends the fade.
        if (txtComponent.color.a == _fadeAmount)
        {
            IsFading = false;
        }
    }

    public void FadeImage(bool Finalize)
    {
        // The extra image is optional, and a block without one simply skips the fade.
        if (ImageExtraTransform == null) { return; }
        float elapsedTime = (Time.time - _imgtimeStartedFading) / _imgfadeTime;

        Image imgComponent = ImageExtraTransform.GetComponent<Image>();
        // Unlike the label fade, Finalize here still targets _imgfadeAmount.
        Color currColor = new Color(imgComponent.color.r, imgComponent.color.g, imgComponent.color.b, _imgfadeAmount);

        imgComponent.color = Finalize ? currColor : Color.Lerp(imgComponent.color, currColor, elapsedTime);

        if (imgComponent.color.a == _imgfadeAmount)
        {
            imgIsFading = false;
        }
    }

    public void ShowPlayed()
    {
        Renderer lndRenderer = BlockTransform.GetComponent<Renderer>();
        lndRenderer.materials[cstMaterialChange].color = Color.blue;
    }

    public void ShowLocked(bool locked)
    {
        Renderer lndRenderer = BlockTransform.GetComponent<Renderer>();
        lndRenderer.materials[cstMaterialChange].color = (locked ? Color.red : Color.green);
    }

    public void HighlightAvailable()
    {
        Renderer lndRenderer = BlockTransform.GetComponent<Renderer>();
        lndRenderer.materials[cstMaterialChange].color = Color.yellow;
    }

    public void HighlightGuardianBlock()
    {
        Renderer lndRenderer = BlockTransform.GetComponent<Renderer>();
        lndRenderer.materials[cstMaterialChange].color = Color.magenta;
    }

    public void Unhighlight(Setup st)
    {
        Renderer lndRenderer = BlockTransform.GetComponent<Renderer>();

        // Every material slot is reset, so Block_OriginalColours needs an entry for each slot, in
        // the same order.
        for (int ii = 0; ii <= lndRenderer.materials.GetUpperBound(0); ii++)
        {
            lndRenderer.materials[ii].color = (Color)st.Block_OriginalColours[ii].itemColour;
        }
        Selected = false;
    }

    public void HighlightFlash(bool IsGuardianBlock)
    {
        Renderer lndRenderer = BlockTransform.GetComponent<Renderer>();
        // PingPong over 0.5 divided by 0.5 cycles 0 to 1 to 0 once per second. The guardian
        // version below, using 0.1, cycles every 0.2 s.
        float lerp = Mathf.PingPong(Time.time, 0.5f) / 0.5f;

        if (!IsGuardianBlock)
        {
            lndRenderer.materials[cstMaterialChange].color = Color.Lerp(Color.cyan, Color.red, lerp);
        }
        else
        {
            //need to go faster if we're on a guardian block
            lerp = Mathf.PingPong(Time.time, 0.1f) / 0.1f;

            if (Selected)
            {
                lndRenderer.materials[cstMaterialChange].color = Color.Lerp(Color.magenta, Color.red, lerp);
            }
            else
            {
                lndRenderer.materials[cstMaterialChange].color = Color.Lerp(Color.blue, Color.green, lerp);
            }
        }
    }
}
