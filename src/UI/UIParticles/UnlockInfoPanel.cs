/*
 * The base class for unlock cards. On Start it gives the card a small random tilt, then grows it
 * from zero with an elastic ease while punching its rotation. Subclasses fill in the content
 * through Set.
 */
using Classes;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace UI.UIParticles
{
    public abstract class UnlockInfoPanel : MonoBehaviour
    {
        [SerializeField]
        protected TMP_Text header;
        public abstract void Set(MetaUnlock unlock);


        void Start()
        {
            // The integer overload excludes its maximum, so the tilt is a whole number of degrees
            // from -4 to 3.
            var z = Random.Range(-4, 4);
            transform.rotation = Quaternion.Euler(0, 0, z);
            var rotation = Random.Range(-45f, 45f);
            transform.localScale = Vector3.zero;
            transform.DOScale(1, 1f).SetEase(Ease.OutElastic);
            // The punch swings up to 45 degrees either way and settles back to the tilt set above
            // over 0.75 s.
            transform.DOPunchRotation(new Vector3(0, 0, rotation), .75f).SetEase(Ease.OutElastic);
        }
    }
}
