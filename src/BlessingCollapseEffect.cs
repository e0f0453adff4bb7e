/*
 * Keeps the effect's height moving with a followed transform by the same amount that transform
 * moves, and sends End once after step 2 is set.
 */
using UnityEngine;

public class BlessingCollapseEffect : MonoBehaviour {

    private int effectStep;

    private Transform flowTarget;

    private float flowTargetStartY;
    private float flowTargetMoveY;
    private float statY;
    private bool startToEnd;

    /// <summary>
    /// Must be called before the first Update, because Update reads flowTarget every frame.
    /// </summary>
    public void setFlowTarget(Transform flowTarget)
    {
        this.flowTarget = flowTarget;
        flowTargetStartY = flowTarget.position.y;
        statY = transform.position.y;
    }

    public void flagCollapseEffectType(int type)
    {
        effectStep = type;
    }

	void Update () {
        // Example: if the target started at y 5 and is now at 3, the move is 2, so the effect sits
        // 2 below its starting height.
        flowTargetMoveY = flowTargetStartY - flowTarget.position.y;
        transform.position = new Vector3(transform.position.x, statY - flowTargetMoveY, transform.position.z);

        if (effectStep == 2 && !startToEnd)
        {
            SendMessage("End", SendMessageOptions.DontRequireReceiver);
            startToEnd = true;
        }


	}
}
