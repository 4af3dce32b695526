/*
 * Finds the scene's UI root in Awake and caches its named child canvases in static fields, so
 * other scripts can reach them once Awake has run.
 */
using UnityEngine;

public class UIManager : MonoBehaviour
{  
    private Transform UI;
    public static GameObject SwordCanvas, ChargeBarCanvas, HealthBarCanvas, InstructionCanvas, KeyCanvas;
    
    void Awake()
    {
        UI = GameObject.Find("UI").transform;
        SwordCanvas = UI.Find("Sword Canvas").gameObject;
        ChargeBarCanvas = UI.Find("Charge Bar Canvas").gameObject;
        HealthBarCanvas = UI.Find("Health Bar Canvas").gameObject;
        InstructionCanvas = UI.Find("Instruction Canvas").gameObject;
        KeyCanvas = UI.Find("Key Canvas").gameObject;
    }

}
