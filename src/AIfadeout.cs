/*
 * Fades a villager out over 0.3 seconds once begin locks dragging, then removes it from the tribe
 * list and destroys it.
 */
using UnityEngine;

public class AIfadeout : AIbase
{
    /// <summary>
    /// Seconds for alpha to fall from 1 to 0.
    /// </summary>
    private const float rate = 0.3f;
    private Villager villager;
    private float alpha;

    public override void begin(float duration, params object[] param)
    {
        base.begin(duration, param);

        villager = slgPeople.villager;
        slgPeople.slgDrager.dragLock = true;
        alpha = 1;
    }
    
    private void Update()
    {
        if (aiCtrl == null) return;
        // At 60 fps each frame subtracts about 0.056, so the fade takes about 18 frames.
        alpha -= Time.deltaTime / rate;
        villager.setAlpha(alpha);
        if (alpha <= 0)
        {
            if (slgPeopleManager != null)
            {
                slgPeopleManager.peopleInTribe.Remove(villager);
            }
            Destroy(villager.gameObject);
        }
    }
}
