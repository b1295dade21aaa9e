/*
 * Carries no behaviour: both Unity hooks, Start and Update, have empty bodies.
 */
using UnityEngine;

public class Kill : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
