/*
 * Clickable prop that plays an optional sound, asks the sound manager to change the music and
 * tints the assigned UI panel with a color picked from the inspector list.
 */
using System.Collections.Generic;
using Classes;
using DG.Tweening;
using Managers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Props
{
    public class Phone : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private AudioClip clip;
        [SerializeField] private Image panel;

        [SerializeField] private List<Color> colors;
        private Animator _animator;
        void Start()
        {
            _animator = GetComponent<Animator>();
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (clip != null)
            {
                SoundManager.Instance.PlayClip(clip);
            }
            
            // The music changes on every click, even when no clip is assigned.
            SoundManager.Instance.ChangeMusic();
            panel.color = colors.PickRandom();
        }
    }
}
