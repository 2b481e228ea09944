/*
 * On PS4 or PS5, replaces this object's Image sprite with the assigned PlayStation icon. If no
 * icon is assigned, the sprite is left unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.UIParticles
{
    public class UIGamepadButton : MonoBehaviour
    {
        [SerializeField] private Sprite _playstationIcon;

        void Start()
        {
            if (_playstationIcon != null)
                if (Application.platform is RuntimePlatform.PS4 or RuntimePlatform.PS5)
                    GetComponent<Image>().sprite = _playstationIcon;
        }
    }
}
