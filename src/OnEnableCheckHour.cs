/*
 * Asks EntreScene to recheck the time whenever this object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using zennerix;
#pragma warning disable 0168, 0219, 0414
    
     public class OnEnableCheckHour : MonoBehaviour
    {
        void OnEnable()
        {
            EntreScene.instance.ManualCheckTime();
        }
    }
