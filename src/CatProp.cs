/*
 * On start, activates the assigned cat object with a one-in-two chance.
 */
using UnityEngine;
using Managers;
using GridSystem;
using System;
using UnityEngine.SceneManagement;
using DG.Tweening;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

public class CatProp : MonoBehaviour
{
    float randomNumber;
    [SerializeField] GameObject cat;
    void Start()
    {
        // The integer overload gives 0 to 99, so values 0-49 pass.
        randomNumber = UnityEngine.Random.Range(0, 100);

        if(randomNumber < 50f)
        {
            cat.SetActive(true);
        }
    }
    
    
    
}
