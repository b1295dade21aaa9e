/*
 * Moves the first child to a given position as a click effect, then destroys the whole object 0.05
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Cursor_Click : MonoBehaviour
{
    private float effectTime = 0.05f;
    public void ShowEffect(Vector3 pos)
    {
        transform.GetChild(0).transform.position = pos;
        StartCoroutine(destroy());
    }

    private IEnumerator destroy()
    {
        // Waits in real time, so the effect still clears when timeScale is zero.
        yield return new WaitForSecondsRealtime(effectTime);
        if (this.gameObject != null)
        {
            Destroy(this.gameObject);
        }
    }

    

   
    
}
