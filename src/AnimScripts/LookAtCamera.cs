/*
 * Turns this object every frame to face the main camera.
 */
using UnityEngine;

namespace AnimScripts
{
    public class LookAtCamera : MonoBehaviour
    {
        private void Update()
        {
            transform.LookAt(Camera.main.transform);
        }
    }
}
