/*
 * On start, removes up to three random non-road buildings and plays a trash animation for each.
 * Every turn while active, it spends Electricity and Safety and notifies. A trashcan object is
 * shown and scaled in if any building exists. Each chosen building jumps up and shrinks. When it
 * has shrunk, it is destroyed through DestroyMapState and a trash copy flies on curves into the
 * trashcan. When the trash has shrunk, the trashcan scales out and is hidden. All visuals and four
 * sound clips come from the map manager.
 */
using System;
using System.Linq;
using Interfaces;
using Classes;
using DG.Tweening;
using GridSystem.GridStates;
using Managers;
using ScriptableObjects.CityEvents;
using UnityEngine;

namespace CityEventSystem.BadConditions.Disasters
{
	public class Earthquake : Disaster
	{
		public Earthquake(DisasterInfo disasterInfo) : base(disasterInfo)
		{
		}

		public override void OnStart()
		{
			AudioClip[] sounds = GridSystem.MapManager.Instance.quake;
			// Roads are left out, so only non-road structures can be picked.
			System.Collections.Generic.List<GridSystem.Structures.Structure> buildings =  GridSystem.MapManager.Instance.PlacedBuildings.Where(b => !(b is GridSystem.Structures.Road)).ToList();
			GameObject trashPrefab = GridSystem.MapManager.Instance.Trash;
			GameObject trashcan = GridSystem.MapManager.Instance.TrashCan;
			AnimationCurve curvex = GridSystem.MapManager.Instance.Trashcurvex;
			AnimationCurve curvey = GridSystem.MapManager.Instance.Trashcurvey;
			AnimationCurve curvez = GridSystem.MapManager.Instance.Trashcurvez;
			AnimationCurve scale = GridSystem.MapManager.Instance.TrashScale;

			if (buildings.Count > 0)
			{
				trashcan.SetActive(true);
				Managers.SoundManager.Instance.PlayClip(sounds[1], 1f);
				trashcan.transform.position = new Vector3(80, 20, 80);
				trashcan.transform.localScale = Vector3.zero;
				trashcan.transform.DOScale(new Vector3(1f, 1f, 1f), 0.5f).SetEase(Ease.OutBounce);
				
			}
			
			for (int i = 0; i < 3; i++)
			{
				
				
				if (buildings.Count < 1)
					break;
				// The picked building is removed from the list right away, so the three picks are
				// all different; the loop stops early if fewer buildings exist.
				GridSystem.Structures.Structure b = buildings.PickRandom();
				buildings.Remove(b);
				// Trash is spawned at the building's position before it moves, so the flight
				// starts from where the building stood.
				GameObject trash = UnityEngine.Object.Instantiate(trashPrefab, b.transform.position, Quaternion.identity);
				b.transform.DOMove(new Vector3(b.transform.position.x, b.transform.position.y + 3, b.transform.position.z), 0.15f).SetEase(Ease.OutBack);
				Managers.SoundManager.Instance.PlayClip(sounds[0], 1f);
				b.transform.DOScale(Vector3.zero, 0.25f).SetEase(Ease.InSine).OnComplete(() => {
					float timeX = UnityEngine.Random.Range(0.7f, 0.9f);
					float timeY = UnityEngine.Random.Range(0.9f, 1.1f);
					int spin = UnityEngine.Random.Range(720, 1440);
					Vector3 trashcanPos = trashcan.transform.position;
					// The building is destroyed only after its shrink tween ends, and the
					// trashcan's position is read at that moment as the flight target.
					DestroyMapState.DestroyBuilding(b.BaseTile, false);
					// X and Z share one duration while Y uses its own, and the separate curves
					// shape the arc, e.g. 0.8 s across and 1.0 s down.
					trash.transform.DOMoveX(trashcanPos.x, timeX).SetEase(curvex);
					trash.transform.DOMoveZ(trashcanPos.z, timeX).SetEase(curvez);
					trash.transform.DOMoveY(trashcanPos.y - 0.1f, timeY).SetEase(curvey).OnComplete(() => {
						trashcan.transform.DOPunchPosition(new Vector3(0,-0.6f,0),0.1f);
					});
					trash.transform.DORotate(new Vector3(spin, spin, spin), timeY, RotateMode.Fast).SetEase(Ease.Linear);
					trash.transform.DOScale(Vector3.zero, 1.25f).SetEase(scale).OnComplete(() =>{
						Managers.SoundManager.Instance.PlayClip(sounds[2], 1f);
						trashcan.transform.DOScale(Vector3.zero, 0.5f).SetEase(Ease.InBack).OnComplete(() => {Managers.SoundManager.Instance.PlayClip(sounds[3], 1f); trashcan.SetActive(false);});
						// The trash object is destroyed one second after its shrink finishes.
						GameObject.Destroy(trash, 1f);
					});
				});
			}
		}

		public override void OnEveryTurn()
		{
			ResourceManager.Instance.SpendResource(CityResources.Electricity + CityResources.Safety);
			Notify();
		}
	}
}
