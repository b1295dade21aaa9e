/*
 * Gives one parameterless method per slot for setting the material's _LightTex to one of the first
 * four list entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Texture_Event_Frame : MonoBehaviour
{
    public List<Texture> _LightTex;
    public void SetOneTexture()
    {
        // Each setter needs the list to hold at least that many entries; otherwise the index
        // throws.
        GetComponent<Image>().material.SetTexture("_LightTex", _LightTex[0]);
    }
    public void SetTwoTexture()
    {
        GetComponent<Image>().material.SetTexture("_LightTex", _LightTex[1]);
    }
    public void SetThreeTexture()
    {
        GetComponent<Image>().material.SetTexture("_LightTex", _LightTex[2]);
    }
    public void SetFourTexture()
    {
        GetComponent<Image>().material.SetTexture("_LightTex", _LightTex[3]);
    }
}
