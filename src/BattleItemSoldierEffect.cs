/*
 * Keeps an ability effect beside a soldier. layerSet picks an offset from the soldier type and
 * moves the effect into the SoldierGlowEffectLayer. Each gameplay frame re-applies that offset to
 * the soldier's "Soldier" child, and destroys the effect once that child is gone.
 */
using UnityEngine;

public class BattleItemSoldierEffect : AbilityEffectController
{
    Transform flowTarget;
    Vector2 offset;


    public void removeBattleItemSoldierEffect(GameObject go = null)
    {
        
        Destroy(gameObject);

    }

    protected override void layerSet()
    {
        if (attackTarget == null) return;
        flowTarget = attackTarget.Find("Soldier");
        Soldier s = attackTarget.GetComponent<Soldier>();
        // Warriors shift half a unit left, other types stay centred, and every type sits 0.33 up.
        if (s.soldierTypeID == enumTarget.Warrior) { 
            offset = new Vector2(-0.5f, 0.33f);
        }
        else
        {
            offset = new Vector2(0, 0.33f);
        }



        transform.position = new Vector3(flowTarget.position.x + offset.x, flowTarget.position.y + offset.y, GameObject.Find("SoldierGlowEffectLayer").transform.position.z);


        transform.parent =GameObject.Find("SoldierGlowEffectLayer").transform;


    }

    public override void onGamePlayUpDate(int frame)
    {
        base.onGamePlayUpDate(frame);

        if (flowTarget == null)
        {
            Destroy(gameObject);
            return;
        }



        transform.position = new Vector3(flowTarget.position.x + offset.x, flowTarget.position.y + offset.y, transform.position.z);

    }

}
