/*
 * Water effect variant whose abilityEffectSet override is empty, so it does nothing there.
 */
using UnityEngine;

public class WaterEffectController_Spary : WaterEffectController
{

    public override void abilityEffectSet()
    {
       
    }
   
}
