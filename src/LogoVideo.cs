/*
 * Carries no behaviour: both Unity hooks, Start and Update, have empty bodies.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;
public class LogoVideo : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {
        
    }
}
