/*
 * Serializable pairing of one ability effect transform with a list of attack patterns.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class EffectMakeInfo {
	public Transform abilityEffect;
	public List<AttackPattern> attackPatternList = new List<AttackPattern>();
}
