/*
 * Declares an empty behaviour whose Start and Update do nothing.
 */
using UnityEngine;

public class CameraBlocker : MonoBehaviour
{
    void Start()
    {
    }

    void Update()
    {
    }
}
