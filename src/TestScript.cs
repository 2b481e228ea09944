/*
 * Declares an empty component with no fields or behaviour.
 */
using DG.Tweening;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;


public class TestScript : MonoBehaviour
{

}
