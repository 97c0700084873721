/*
 * Turns the object every frame by speed, in degrees per second.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour
{
    public Vector3 speed = new Vector3(0, 40, 0);

    void Update()
    {
        transform.Rotate(speed * Time.deltaTime);
    }
}
