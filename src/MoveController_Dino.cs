/*
 * Moves a body horizontally by the x distance its feet travelled since the last step, instead of
 * by a fixed speed. lastPosL and lastPosR hold the feet x positions after each move. Zero in both
 * marks them as unset; moveStop and shockMoveBack set that state.
 */
using UnityEngine;

public class MoveController_Dino :  MonoBehaviour , IMoveController
{
    public Vector3 moveTargetPostion;

    public Transform leftFeet;
    public Transform rightFeet;

    private float lastPosL = 0;
    private float lastPosR = 0.0f;

    private float moveSpeed = 1;

    void Start()
    {
        lastPosL = leftFeet.position.x;
        lastPosR = rightFeet.position.x;
    }

    void Update()
    {
    }

    public void move()
    {
    }
    public void moveStop()
    {
       lastPosL = 0.0f;
       lastPosR = 0.0f;
    }

    public void moveToPostion(Vector3 targetPosition)
    {
        if (moveSpeed <= 0) return;

        // After a reset the feet are re-read, so the next step yields diff 0, and the body then
        // moves only if the target lies to its left, where it snaps to the target x.
        if (lastPosL == 0 && lastPosR == 0)
        {
            lastPosL = leftFeet.position.x;
            lastPosR = rightFeet.position.x;
        }

        Vector3 pre = this.transform.position;
        moveTargetPostion = targetPosition;

        float diff = 0;

        // If the left foot went from 2.00 to 1.95, diff is -0.05, and unless target.x - x is below
        // -0.05, x grows by 0.05; otherwise the right foot's change is used.
        if (leftFeet.position.x - lastPosL < 0)
        {
            diff = leftFeet.position.x - lastPosL;
        }
        else
        {
            diff = rightFeet.position.x - lastPosR;
        }

        if (moveTargetPostion.x - this.transform.position.x <
            (diff))
        {
            pre = this.transform.position;
            pre.x = moveTargetPostion.x;
            this.transform.position = pre;

            lastPosL = leftFeet.position.x;
            lastPosR = rightFeet.position.x;

        }
        else
        {
            pre = this.transform.position - Vector3.right * diff;
            this.transform.position = pre;
            lastPosL = leftFeet.position.x;
            lastPosR = rightFeet.position.x;
        }
    }



    public void shockMoveBack(Vector3 targetPosition)
    {
        Vector3 pre = this.transform.position;
        moveTargetPostion = targetPosition;
        pre = this.transform.position + targetPosition.x * Vector3.left;
        this.transform.position = pre;

        this.lastPosL = 0;
        this.lastPosR = 0;
    }

    public void setMoveSpeedPercentage(float speed)
    {
        moveSpeed = speed;
    }

    public void setMoveSpeed(float speed)
    {
    }
}
