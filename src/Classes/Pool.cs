/*
 * Reuses instances of components cloned from one or more prefabs. Each constructor sets the
 * prefabs, a batch size and a parent, then creates a first batch of inactive instances. When no
 * parent is passed, a new GameObject named after T holds them. Get takes the oldest queued
 * instance and creates another batch when the queue is empty, while Set deactivates an instance
 * and queues it again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Classes
{
	public class Pool<T> where T : Component
	{
		private readonly List<T> _prefabs;
		private readonly Queue<T> _objects = new Queue<T>();
		/// <summary>
		/// Used both as the initial count and as the number added each time the pool runs out.
		/// </summary>
		private readonly int _limit;

		private readonly Transform _objectsParent;

		public Pool(IEnumerable<T> prefabs, int limit = 5)
		{
			_prefabs = new List<T>(prefabs);
			_limit = limit;
			_objectsParent = new GameObject(typeof(T).ToString()).transform;
			GrowPool();
		}

		public Pool(T prefab, int limit = 5)
		{
			_prefabs = new List<T>{prefab};
			_limit = limit;
			_objectsParent = new GameObject(typeof(T).ToString()).transform;
			GrowPool();
		}

		public Pool(IEnumerable<T> prefabs,Transform parent, int limit = 5)
		{
			_prefabs = new List<T>(prefabs);
			_limit = limit;
			_objectsParent = parent;
			GrowPool();
		}

		public Pool(T prefab,Transform parent, int limit = 5)
		{
			_prefabs = new List<T>{prefab};
			_limit = limit;
			_objectsParent = parent;
			GrowPool();
		}
	
		private void GrowPool()
		{
			for (var i = 0; i < _limit; i++)
			{
				// Each instance gets its own random prefab, so a pool of several prefabs holds a
				// mix of them. Passing true keeps the instance's world position when it is
				// parented.
				var instance = Object.Instantiate(_prefabs.PickRandom(), _objectsParent,true);
				instance.gameObject.SetActive(false);
				_objects.Enqueue(instance);
			}
		}

		public T Get()
		{
			// With a limit of 0 or less no instances are created, and Dequeue throws
			// InvalidOperationException.
			if (_objects.Count < 1)
				GrowPool();
			// The returned object is still inactive; the caller has to activate it.
			return _objects.Dequeue();
		}

		/// <summary>
		/// Deactivates the object and puts it back at the end of the queue; the caller should stop
		/// using it after this.
		/// </summary>
		public void Set(T obj)
		{
			obj.gameObject.SetActive(false);
			_objects.Enqueue(obj);
		}
	}
}
