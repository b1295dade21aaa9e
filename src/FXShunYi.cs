/*
 * Destroys its object one second of scaled time after it starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FXShunYi : MonoBehaviour
{
    IEnumerator Start()
    {
        yield return new WaitForSeconds(1);
        Destroy(gameObject);
    }
}
