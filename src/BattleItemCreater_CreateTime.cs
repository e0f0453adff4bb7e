/*
 * Creator that adds its whole count to the game play time in one call. When an effect prefab is
 * set, it spawns that effect aimed at the game manager's dino, then zeroes the count.
 */
using UnityEngine;

public class BattleItemCreater_CreateTime : BattleItemCreater
{
    public Transform abilityTransform;

    /// <summary>
    /// There is no isCreateItemOver check here, so a zero count adds zero time but still spawns the
    /// effect.
    /// </summary>
    public override void createItem()
    {
        PVPGameManager pvpGameManager = PVPGameManager.getRuntime();

        pvpGameManager.addGamePlayTime(createItemCount);

        if (abilityTransform != null)
        {
            Transform newEffect = (Instantiate(abilityTransform, new Vector3(), Quaternion.identity)) as Transform;
            AbilityEffectController effectController = newEffect.GetComponent<AbilityEffectController>();

            if (effectController != null)
            {
                effectController.setHitTarget(pvpGameManager.dino.transform);
            }
        }

        createItemCount = 0;
    }
}
