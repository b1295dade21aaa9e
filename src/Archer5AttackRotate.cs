/*
 * Spins the object about its z axis at Angle degrees per second, keeping its own running angle
 * rather than reading the current one back.
 */
using UnityEngine;

public class Archer5AttackRotate : MonoBehaviour
{
    public float Angle = -720;

    float _angle = 0;
    // Update is called once per frame
    void Update()
    {
        _angle += Angle * Time.deltaTime;
        var euler = transform.eulerAngles;
        euler.z = _angle;
        transform.eulerAngles = euler;
    }
}
