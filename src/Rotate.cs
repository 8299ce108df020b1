/*
 * Spins the transform around its z axis at speed degrees per second.
 */
using UnityEngine;

public class Rotate : MonoBehaviour
{
    public float speed = 1;
    void Update()
    {
        transform.Rotate(Vector3.forward * speed * Time.deltaTime);
    }
}
