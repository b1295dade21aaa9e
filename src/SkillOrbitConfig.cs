/*
 * Carries no behaviour: both Unity hooks, Start and Update, have empty bodies.
 */
using UnityEngine;
using PelneVik;

public class SkillOrbitConfig : MonoBehaviour
{
    void Start()
    {
        
    }

    void Update()
    {

    }
}
