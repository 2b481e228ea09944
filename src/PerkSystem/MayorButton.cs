/*
 * Runs the on-screen button that buys the active mayor perk. A mouse press calls TryClick, which
 * asks MayorPerkManager to charge the current cost and run the perk, then picks an animation based
 * on whether another press is still affordable. Each money change moves the animator between its
 * pressed and start states, so the button's look follows affordability. Game over hides the
 * object. Start also shifts the button sideways to suit the screen's aspect ratio.
 */
using CardSystem;
using Interfaces;
using UI.UIPanels;
using UnityEngine;

namespace PerkSystem
{
    public class MayorButton : MonoBehaviour, IPointerStringInfo, IMoneyChangedEvent, IGameOverEvent
    {
        private Animator _animator;
        private const float RatioPos16By9 = -1.28f;
        private const float RatioPos16By10 = -1.13f;
        private const float RatioPos4By3 = -0.95f;
        [SerializeField] private AudioClip clip;

        private void Awake()
        {
            _animator = GetComponent<Animator>();
        }

        void Start()
        {
            // Aspect bands: below 1.4 (4:3 is about 1.33) uses -0.95, below 1.7 (16:10 is 1.6)
            // uses -1.13, and anything wider, such as 16:9 at about 1.78, uses -1.28. Only local x
            // changes.
            float aspect = Camera.main.aspect;
            float x;

            if (aspect < 1.4f)
            {
                x = RatioPos4By3;
            }
            else if (aspect < 1.7f)
            {
                x = RatioPos16By10;
            }
            else
            {
                x = RatioPos16By9;
            }

            var localPos = transform.localPosition;
            transform.localPosition = new Vector3(x, localPos.y, localPos.z);

            Managers.RunManager.Instance.AddGameOverListener(this);
            Managers.ResourceManager.Instance.AddMoneyChangedListener(this);

            // Calling this once after registering sets the right animation before the first money
            // change arrives.
            OnMoneyChanged();
        }

        private void OnMouseDown()
        {
            TryClick();
        }

        public void TryClick()
        {
            // The order of the checks matters. MayorButton() spends money and runs the perk, so
            // with the short-circuit it is reached only while the hand is active.
            if (!HandManager.Instance.Active || !MayorPerkManager.Instance.MayorButton()) return;
            HandManager.Instance.ActiveStateForceOver();
            Managers.SoundManager.Instance.PlayClip(clip);
            // This check runs after the spend, so PressLoop plays only if the new balance still
            // covers the next cost.
            _animator.Play(Managers.ResourceManager.Instance.HaveMoney(MayorPerkManager.Instance.GetCost())
                ? "MayorButton-PressLoop"
                : "MayorButton-Press");
        }

        public bool StringInfoDisplayable()
        {
            return true;
        }

        public (string, string)[] PointerInfo()
        {
            var cost = MayorPerkManager.Instance.GetCost();
            var perkInfo = MayorPerkManager.Instance.ActivePerk.Info;
            // Returns a single pair. For example, a cost of 4 makes the second string the title
            // followed by " #Money4".
            return new[] { (perkInfo.text.ToString(), perkInfo.title + " #Money" + cost) };
        }


        public void OnMoneyChanged()
        {
            if (Managers.ResourceManager.Instance.HaveMoney(MayorPerkManager.Instance.GetCost()))
            {
                if (_animator.GetCurrentAnimatorStateInfo(0).IsName("MayorButton-Press"))
                    _animator.Play("MayorButton-Start");
                return;
            }

            _animator.Play("MayorButton-Press");
        }

        public void OnGameOver()
        {
            gameObject.SetActive(false);
        }
    }
}
