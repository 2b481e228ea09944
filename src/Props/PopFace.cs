/*
 * Short-lived floating sprite. At start it picks a rising speed and a random horizontal offset.
 * Each frame it turns its sprite toward the main camera and rises, and it destroys itself once its
 * age passes lifetime.
 */
using System;
using Classes;
using UnityEngine;
using UnityEngine.Serialization;

namespace Props
{
    public class PopFace : MonoBehaviour
    {
        [SerializeField] private float minSpeed;
        [SerializeField] private float maxSpeed;
        [SerializeField] private float lifetime;
        private float _counter;
        private float _speed;
        [SerializeField] private GameObject sprite;

        void Start()
        {
            _speed = UnityEngine.Random.Range(minSpeed, maxSpeed);
            Vector2 currentPosRange = new Vector2(-4.0f, 4.0f);
            _counter = 0f;
            // The x and z offsets are each drawn from -4 to 4 and added to the spawn position.
            gameObject.transform.localPosition +=
                new Vector3(UnityEngine.Random.Range(currentPosRange.x, currentPosRange.y), UnityEngine.Random.Range(0,1),
                    UnityEngine.Random.Range(currentPosRange.x, currentPosRange.y));
        }

        void Update()
        {
            _counter += Time.deltaTime;
            if (_counter > lifetime)
            {
                Destroy(gameObject);
            }
            sprite.transform.LookAt(Camera.main.transform);
            // Rises speed units per second. For example, speed 2 with lifetime 3 climbs about 6
            // units before removal.
            gameObject.transform.localPosition += _speed * Time.deltaTime * Vector3.up;
        }
    }
}
