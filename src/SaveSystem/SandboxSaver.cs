/*
 * In game mode 11, saves the run's data through GameManager about every 60 seconds of scaled game
 * time. In any other mode the object destroys itself at start.
 */
using System;
using Managers;
using UnityEngine;

namespace SaveSystem
{
    public class SandboxSaver : MonoBehaviour
    {
        private float _timer = 0;
        
        void Start()
        {
            if(RunManager.gameMode.id != 11)
                Destroy(gameObject);
        }

        void Update()
        {
            _timer += Time.deltaTime;
            if (_timer < 60f) return;
            
            GameManager.Instance.Save(RunManager.Instance.GetData());
            // Resetting to zero drops any time past 60, so the interval is never shorter than 60
            // seconds.
            _timer = 0;
        }
    }
}
