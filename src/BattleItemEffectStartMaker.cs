/*
 * Plays an item activation: makeEvent spawns a glow and an effect at this object, hands the effect
 * the hit target, and parents both here, while the test flag runs it once from the inspector.
 */
using UnityEngine;

public class BattleItemEffectStartMaker : MonoBehaviour {


    public Transform battleItemEffect;
    public Transform clickGlow;
    public Sprite itemButtonIcon;
    public Transform hitTarget = null;

    public bool test;
    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (test) {
            makeEvent();
            test = false;
        }
	}

    public void setIcon(Sprite icon) {
        itemButtonIcon = icon;
    }


    public void makeEvent(){
        // The glow is offset by -0.03 on z, separating its depth from the effect spawned at the
        // same point.
        Transform glow = Instantiate(clickGlow, transform.position +new Vector3(0,0,-0.03f), Quaternion.identity) as Transform;
        Transform effect = Instantiate(battleItemEffect, transform.position, Quaternion.identity) as Transform;

        effect.GetComponent<BattleItemCreatEffect>().setHitTarget(hitTarget);

        glow.parent = transform;
        effect.parent = transform;
    }




}
