/*
 * Raises onClick when this object's collider is clicked, only after SetReady's one-second delay
 * and while UIManager reports no active UI; each click clears _ready.
 */
using System.Collections;
using Managers;
using UnityEngine;
using UnityEngine.Events;

namespace UI
{
    public class FlipCoinButtonHandler : MonoBehaviour
    {
        private bool _ready;

        public readonly UnityEvent onClick = new UnityEvent();
        
        private void OnMouseDown()
        {
            if (!_ready || UIManager.Instance.isActive)
                return;

            _ready = false;
            onClick.Invoke();
        }

        public void SetReady()
        {
            StartCoroutine(ReadyDelay());
        }

        IEnumerator ReadyDelay()
        {
            yield return new WaitForSeconds(1f);
            _ready = true;
        }
    }
}
