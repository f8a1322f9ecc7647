/*
 * Write-only property that sets _Color on this renderer's material.
 */
using UnityEngine;

public class MainMenuBackground : MonoBehaviour
{
    public Color Color
    {
        set
        {
            GetComponent<Renderer>().material.SetColor("_Color", value);
        }
    }
}
