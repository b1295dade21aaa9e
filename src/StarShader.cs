/*
 * Writes intensity into the Image's material every frame, so changes to the field show up in the
 * shader.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class StarShader : MonoBehaviour
{
    public float intensity;
    public List<Texture> _LightTex;

    void Update()
    {
        Refresh();
    }

    void Refresh()
    {

        GetComponent<Image>().material.SetFloat("intensity", intensity);

    }

    

}
