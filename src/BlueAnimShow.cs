/*
 * Copies the SpriteRenderer's current sprite into the UI Image every frame, so animation played on
 * the renderer also shows in the UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlueAnimShow : MonoBehaviour
{

    public SpriteRenderer sr;
    public Image image;

    void Start()
    {
        sr = GetComponent<SpriteRenderer>();
        image = GetComponent<Image>();
    }

    // Update is called once per frame
    void Update()
    {
        // Retries the lookup each frame until a SpriteRenderer is present.
        if(sr == null)
        {
            sr = GetComponent<SpriteRenderer>();
        }
        else
        {
            image.sprite = sr.sprite;
        }
    }
}
