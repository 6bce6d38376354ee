/*
 * Fades an object's materials in from transparent, restoring each material's RGB from colours that
 * Setup records for rocks, trees or robots, picked by the object's name. Start zeros the alpha,
 * and each Update raises a counter by 1, so full opacity takes about 255 frames.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Fade : MonoBehaviour
{
    private float duration = 3f;
    private Color colorStart;
    private Color colorEnd;
    private float currentAlpha;
    private Renderer rend;

    private void Start()
    {
        rend = transform.GetComponent<Renderer>();

        foreach (Material mat in rend.materials)
        {
            mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, 0f);
        }
    }

    private void Update()
    {
        if (currentAlpha > 255f) { return; }

        //for fading in, use >=
        if (rend.materials[0].color.a >= 1.0f) { return; }

        Setup st = FindObjectOfType<Setup>();
        List<ItemColour> origCols = new List<ItemColour>();

        // These checks run in order and a later match replaces an earlier one, so a name
        // containing both ROCK and TREE uses the tree colours.
        if (transform.name.ToUpper().Contains("ROCK"))
        {
            origCols = st.Rock_OriginalColours;
        }
        if (transform.name.ToUpper().Contains("TREE"))
        {
            origCols = st.Tree_OriginalColours;
        }
        if (transform.name.ToUpper().Contains("ROBOT"))
        {
            origCols = st.Robot_OriginalColours;
        }

        // The colours are matched to materials by slot index.
        int ii = 0;
        foreach (Material mat in rend.materials)
        {
            Color original = (Color)origCols[ii].itemColour;
            mat.color = new Color(original.r, original.g, original.b, currentAlpha / 255f);
            ii++;
        }

        // The fade is counted in frames, not time. At 255 the alpha reaches 1, and the check above
        // stops further updates.
        currentAlpha += 1.0f;
    }
}
