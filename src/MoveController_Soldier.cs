/*
 * Steps an object's x toward moveTargetPostion using decimal arithmetic. Each step is moveSpeedMax
 * divided by PVPGameManager.gameFrame, scaled by moveSpeedPercentage. move only walks left and
 * snaps once x is less than one unscaled step past the target. moveToPostion walks either way and
 * snaps once within one unscaled step.
 */
using UnityEngine;

public class MoveController_Soldier :  MonoBehaviour , IMoveController
{

    public float moveSpeedMax;
    public Vector3 moveTargetPostion;

    private decimal moveSpeedPercentage = 1.0m;

    void Start()
    {
    }

    public void onGamePlayUpDate(int frame)
    {

    }

    public void  move()
    {
        Vector3 pre = this.transform.position;

        if (this.transform.position.x - moveTargetPostion.x <
            everyFramSpeed())
        {
            pre = this.transform.position;
            pre.x = moveTargetPostion.x;
            this.transform.position = pre;
        }
        else
        {
            pre = this.transform.position + new Vector3((float)((decimal)everyFramSpeed() * moveSpeedPercentage * -1), 0f);
            this.transform.position = pre;
        }
    }

    public void moveToPostion(Vector3 targetPosition)
    {
        Vector3 pre = this.transform.position;
        moveTargetPostion = targetPosition;
        float val = Mathf.Abs(moveTargetPostion.x - this.transform.position.x);
        // With moveSpeedMax 60 and gameFrame 30 the base step is 2; at percentage 0.5 the object
        // moves 1 per call and snaps once it is under 2 away.
        if (val < everyFramSpeed())
        {
            pre = this.transform.position;
            pre.x = moveTargetPostion.x;
            this.transform.position = pre;
        }
        else
        {
            if (moveTargetPostion.x > this.transform.position.x)
            {
                pre = this.transform.position + new Vector3((float)((decimal)everyFramSpeed() * moveSpeedPercentage * 1), 0f);
                this.transform.position = pre;
            }
            else
            {
                pre = this.transform.position - new Vector3((float)((decimal)everyFramSpeed() * moveSpeedPercentage * 1), 0f);
                this.transform.position = pre;
            }
        }
    }

    public void moveBackPostion(Vector3 targetPosition)
    {
        Vector3 pre = this.transform.position;
        moveTargetPostion = targetPosition;
        // Always shifts right by a fixed 0.08, whatever target is passed; the target is only
        // stored.
        pre = this.transform.position + new Vector3(0.08f,0f);
        this.transform.position = pre;
    }

    public void shockMoveBack(Vector3 targetPosition)
    {
        Vector3 pre = this.transform.position;
        moveTargetPostion = targetPosition;
        pre = this.transform.position + targetPosition.x * Vector3.left;
        this.transform.position = pre;
    }

    public void setMoveSpeed(float speed)
    {
        moveSpeedMax = speed;
    }

    public void setMoveSpeedPercentage(float speed)
    {
        moveSpeedPercentage = (decimal)speed;
    }

    /// <summary>
    /// The float-to-decimal casts throw OverflowException for NaN, infinity or very large values,
    /// and a gameFrame of 0 throws DivideByZeroException.
    /// </summary>
    private float everyFramSpeed()
    {
        return (float)((decimal)moveSpeedMax * (1.0m / (decimal)PVPGameManager.gameFrame));
    }
}
