/*
 * Attaches no behaviour: its Start and Update are empty.
 */
using UnityEngine;

public class MRFair : MonoBehaviour
{
    void Start()
    {


    }
    void Update()
    {


    }
}
