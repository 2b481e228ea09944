/*
 * Plays the ending picked by the run's active end-game set: its clip, then a wait of its duration,
 * then the panel opens with its art, title and text. Open is a coroutine and must be started with
 * StartCoroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Managers;
using ScriptableObjects;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIPanels {
    public class EndGameScreenPanel : UIPanel {
        [SerializeField]
        private List<EndScreenText> ends;
        [SerializeField]
        private Image image;
        [SerializeField]
        private TMP_Text header;
        [SerializeField]
        private TMP_Text desc;

        public override void OnOpen() {
        }

        public override void OnClose() { }

        public IEnumerator Open() {
            // First throws if no ending matches the active set.
            EndScreenText end = ends.First(e => e.set == RunManager.Instance.activeEndGameSet);
            SoundManager.Instance.PlaySpecifiedClip(end.clip);
            yield return new WaitForSeconds(end.duration);
            UIManager.Instance.OpenPanel(this);

            image.sprite = end.art;
            header.text = end.title.ToString();
            desc.text = end.text.ToString();
        }
    }
}
