/*
 * Removes its own game object whenever endStepEnd is called.
 */
using UnityEngine;

public class BattleItemClickGlow : MonoBehaviour {
  public void endStepEnd() {
    Destroy( gameObject );
  }
}
