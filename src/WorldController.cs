using UnityEngine;

public class WorldController : MonoBehaviour
{
    private float _fadeAmount = 1f;

    public void StartFade(float fadeAmount)
    {
        _fadeAmount = fadeAmount;
    }

    void Update()
    {
        // Bring the alpha of each material towards the fade amount
        foreach (Material mat in GetComponent<Renderer>().materials)
        {
            mat.color = new Color(mat.color.r, mat.color.g, mat.color.b, Mathf.Lerp(mat.color.a, _fadeAmount, Time.deltaTime * 4f));
        }
    }
}
