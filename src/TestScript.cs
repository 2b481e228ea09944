using DG.Tweening;
using Unity.VisualScripting;
using UnityEngine;
using UnityEngine.UI;
using BaseDefinition;
using static Firstpass_Enum;
using UnityEngine.Playables;


/// <summary>
/// This class has no members, so attaching it adds no behavior.
/// </summary>
public class TestScript : MonoBehaviour
{

}
