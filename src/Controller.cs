/*
 * Adds a GhostTrail component to Target at start and hands it the AllParts transforms. On each
 * press of an on-screen "Generate" button, it copies the inspector settings into a BscFrameData
 * and sends that object to the component as an OnEventGhostEffect message.
 */
using UnityEngine;
using System.Collections.Generic;

public class Controller : MonoBehaviour
{
    public GameObject Target;

    public List<Transform> AllParts = new List<Transform>();
    public string Parts;

    /// <summary>
    /// Holds three numbers separated by semicolons and is passed on unchanged in SP2.
    /// </summary>
    public string GhostColor = "256;256;256";
    public float  Frequency = 0.1f;
    public float StartFadeOutTime = 0.3f;
    public float FadeOutTime = 0.2f;
    public float StopTime = 3 ;
    public float GhostScale = 1;                   //层体大小变化
    public int IsGenerate = 1;
    public int MaxGhostNum = 10;     

    private GhostTrail _pGhostTrail;

    void Start()
    {
        // Without a Target no GhostTrail is created, so _pGhostTrail stays null and the button
        // handler below returns before sending anything.
        if (!Target)
        {
            return;
        }

        _pGhostTrail = (GhostTrail)Target.AddComponent<GhostTrail>();

        _pGhostTrail.GhostParts = AllParts;

        _pGhostTrail.Init();
        return;
    }

    void Update()
    {
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(0,0, 100,50), "Generate"))
        {


            if (!_pGhostTrail)
            {
                return;
            }

            BscFrameData pEffectProperty = new BscFrameData();

            pEffectProperty.SP1 = Parts;
            pEffectProperty.SP2 = GhostColor;
            pEffectProperty.FP1 = Frequency;
            pEffectProperty.FP2 = StartFadeOutTime;
            pEffectProperty.FP3 = FadeOutTime;
            pEffectProperty.FP4 = StopTime;
            pEffectProperty.FP5 = GhostScale;
            pEffectProperty.IP1 = IsGenerate;
            pEffectProperty.IP2 = MaxGhostNum;

            // DontRequireReceiver keeps SendMessage from logging an error when no script on the
            // GhostTrail's GameObject has an OnEventGhostEffect method.
            _pGhostTrail.SendMessage("OnEventGhostEffect", pEffectProperty, SendMessageOptions.DontRequireReceiver);
        }
    }
}
