/*
 * Moves a projectile frame by frame and reports a hit on its chosen target. A launcher calls init,
 * setPVPActor, setAttackTarget and setVelocity; then each onGamePlayUpDate adds gravity, moves by
 * decimal velocity and casts rays along the step to find distGameObject. On a hit it fires its
 * attack controller and hit effect with copies of the passed orders and buffs, is moved far away
 * and is destroyed a few frames later. Buff roles, attack and HP are taken from the launcher while
 * it exists, and from values cached when it is destroyed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Projectile : PVPActor
{

    /// <summary>
    /// Spacing between the parallel rays, and the shortest length any ray is cast.
    /// </summary>
    const float defaultSpace = 0.5f;
    public PVPProjectileCreateManager pvpProjectileCreateManager;
    public PVPActor projectileLauncher;
    public ActorType launcherActorType;
    public GameObject distGameObject;
    public Transform abilityHitEffect;
    public bool hitEffectSpinning;
    public float velocity_x;
    public float radius = 1;
    public bool spinning = true;
    public float eta = -1f;
    /// <summary>
    /// Position before this frame's move; the actual displacement from it gives the ray direction.
    /// </summary>
    Vector3 lastFramePostion;
    /// <summary>
    /// Lifetime in frames; the projectile is destroyed when it reaches 1000.
    /// </summary>
    int timer;
    Vector2 hitPoint;
    public float attackTime;
    public List<BuffStaticInfoObject.Order> passOrderList = new List<BuffStaticInfoObject.Order>();
    public List<BtBuff> passBuffList = new List<BtBuff>();
    public CreatHitFloatTextController.FloatTextType floatTextType;
    /// <summary>
    /// Launcher HP values cached by onProjectileLauncherDestroy so getHP and getMaxHP still answer
    /// after the launcher is gone.
    /// </summary>
    float finalHP;
    float finalMaxHP;
    AttackerMark launcherActor;
    public DelegateList<VoidDelegate> projectileDestroyDelegate = new DelegateList<VoidDelegate>();
    /// <summary>
    /// Frames spent hidden after a hit before the object is destroyed.
    /// </summary>
    int dingTimer = 0;

    /// <summary>
    /// The default -1 gives a gravity arc; any other value keeps y fixed, so the projectile flies
    /// level.
    /// </summary>
    public float velocity_y = -1f;
    public SpriteRenderer render;

    /// <summary>
    /// Cached by init; every move divides by gameFrame, so init must run first, because a decimal
    /// division by zero throws.
    /// </summary>
    decimal gameFrame = 0;
    decimal gravityY = 0;

    /// <summary>
    /// Units per second, divided by gameFrame for each frame's step; decimal keeps the per-frame
    /// arithmetic exact.
    /// </summary>
    decimal velocityX;
    decimal velocityY;

    public override void init(ActorType type)
    {
        base.init(type);
        gameFrame = (decimal)PVPGameManager.gameFrame;
        gravityY = (decimal)Physics2D.gravity.y;
    }

    void OnDestroy()
    {
        if (projectileDestroyDelegate.Count != 0)
        {
            for (int i = 0; i < projectileDestroyDelegate.Count; i++)
            {
                if (projectileDestroyDelegate[i] != null)
                {
                    // If a callback changes the list's length, the index steps back so the entry
                    // that moved into this slot is not skipped.
                    int count = projectileDestroyDelegate.Count;
                    projectileDestroyDelegate[i](this.gameObject);
                    if (count != projectileDestroyDelegate.Count)
                    {
                        i--;
                    }
                }
            }
        }
    }

    public override void onGamePlayUpDate(int frame)
    {
        // After a hit the object waits: dingTimer reaches 3 on the third frame, and only then is
        // it destroyed.
        if (isDying)
        {
            dingTimer += 1;
            if (dingTimer > 2)
            {
                Destroy(this.gameObject);
            }
            return;
        }

        // Gravity is added to the vertical velocity before the move: with gravity -9.81 and
        // gameFrame 30, each frame adds about -0.327.
        velocityY += gravityY / gameFrame;


        float moveX = transform.position.x + (float)(velocityX / gameFrame);
        float moveY = 0;
        if (velocity_y == -1)
        {
            moveY = transform.position.y + (float)(velocityY / gameFrame);
        }
        else
        {
            moveY = transform.position.y;
        }



        // Saved before the move so the displacement can be measured afterwards.
        lastFramePostion = transform.position;
        
        transform.localPosition = new Vector3(moveX, moveY , 0);
        updateRotation();

        Vector3 velocity = transform.position - lastFramePostion;
        //raycast side, determine if it hit something
        GameObject target = raycasTest(transform.position, new Vector2(velocity.x, velocity.y));
        if (target != null)
        {
            hit();
        }
        timer += 1;
        // Caps the flight at 1000 frames for projectiles that never hit anything.
        if (timer >= 1000)
        {
            Destroy(this.gameObject);
        }
    }

    public override string getCurrentElement()
    {
        return startElement;
    }

    public override BtEvent.ISender actorToSender()
    {
        // Buff sender and keeper roles go to the launching actor when it is known, so effects
        // count as the launcher's.
        if (launcherActor != null)
        {
            return launcherActor.attackerActor != null ? launcherActor.attackerActor : this;
        }
        else
        {
            return this;
        }
    }

    public override BtBuffKeeper actorToKeeper()
    {
        if (launcherActor != null)
        {
            return launcherActor.attackerActor != null ? launcherActor.attackerActor.buffKeeper : buffKeeper;
        }
        else
        {
            return buffKeeper;
        }
    }

    public override BtBuffKeeper.IActor senderToActor()
    {
        if (launcherActor != null)
        {
            return launcherActor.attackerActor != null ? launcherActor.attackerActor : this;
        }
        else
        {
            return this;
        }
    }

    public override BtBuffKeeper senderToKeeper()
    {
        if (launcherActor != null)
        {
            return launcherActor.attackerActor != null ? launcherActor.attackerActor.buffKeeper : buffKeeper;
        }
        else
        {
            return buffKeeper;
        }
    }

    public override PVPActor[] findSenderTargets(enumTarget target)
    {
        PVPActor[] pvpActorArray = new PVPActor[1];
        switch (target)
        {
            case enumTarget.Current:
                pvpActorArray[0] = attackTarget;
                return pvpActorArray;
            case enumTarget.Self:
                // Self is the launching actor; if the mark has no actor, that entry is null.
                pvpActorArray[0] = launcherActor != null ? launcherActor.attackerActor : this;
                return pvpActorArray;
            default:
                return base.findSenderTargets(target);
        }
    }

    void updateRotation()
    {
        if (spinning)
        {
            // Points the sprite along the velocity: a velocity of (1, 1) gives 45 degrees.
            transform.rotation = Quaternion.Euler(0, 0, (float)Math.Atan2((double)velocityY, (double)velocityX) * Mathf.Rad2Deg);
        }
    }

    public void setAttackTarget(Transform distTransform)
    {
        distGameObject = distTransform.gameObject;
        // The target may have no PVPActor component, in which case attackTarget becomes null but
        // the hit test still uses distGameObject.
        attackTarget = distTransform.GetComponent<PVPActor>();
    }

    public void setVelocity(Vector2 v)
    {
        // Turns the sprite at once, so the first frame is drawn already facing the launch
        // direction.
        velocityX = (decimal)v.x;
        velocityY = (decimal)v.y;
        updateRotation();
    }

    //raycast the direction, determin if it hit target
    GameObject raycasTest(Vector2 origin, Vector2 direction)
    {
        List<Vector2> points = new List<Vector2>();
        points.Add(origin);
        // Offsets of 0.5 go to both sides of the heading, for i from 1 to (int)(radius/0.5) - 1:
        // radius 1 gives three rays, and radius 0.5 or less gives only the centre ray.
        for (int i = 1; i < (int)(this.radius / defaultSpace); i++)
        {
            points.Add(getRaycastPositivePoint(origin, defaultSpace * i));
            points.Add(getRaycastNegativePoint(origin, defaultSpace * i));
   
        }
        // The centre ray is tested first, then the pairs from the inside outward, and the first
        // accepted hit wins.
        for (int i = 0; i < points.Count; i++)
        {
            GameObject target = raycasDistanceTest(points[i], direction);
            if (target != null)
            {

                return target;
            }
        }

        return null;
    }

    GameObject raycasDistanceTest(Vector2 origin, Vector2 direction)
    {

        GameObject target = null;
        // The ray is at least 0.5 long, or longer when next frame's step, which includes next
        // frame's gravity, is longer.
        float nextStepLength = new Vector2((float)(velocityX / gameFrame), (float)((velocityY + (gravityY / gameFrame)) / gameFrame)).magnitude;
        RaycastHit2D[] hits = Physics2D.RaycastAll(origin, direction, Mathf.Max(defaultSpace, nextStepLength));

        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider != null)
            {
                Vector2 nextFramePosition = new Vector2(transform.position.x + (float)(velocityX / gameFrame), transform.position.y + (float)((velocityY + (gravityY / gameFrame)) / gameFrame));

                Vector2 hitPointDistance = new Vector2(transform.position.x, transform.position.y) - hits[i].point;

                Vector2 nextFrameDistance = new Vector2(transform.position.x, transform.position.y) - nextFramePosition;
               
                // A hit counts only if it is no farther from the projectile's position than the
                // next frame's step, and it belongs to the target.
                if (hitPointDistance.magnitude <= nextFrameDistance.magnitude && hitTargetTest(hits[i].transform.gameObject))
                {
                    target = hits[i].collider.transform.gameObject;
                    hitPoint = hits[i].point;
                    break;
                }
                // Touching the Ground object within 0.1 destroys the projectile without a hit.
                if (hitPointDistance.magnitude <= 0.1f)
                {
                    if (hits[i].transform.gameObject.name == "Ground")
                    {
                        Destroy(this.gameObject);
                    }
                }
            }
        }
        return target;
    }

    Vector2 getRaycastPositivePoint(Vector2 _point, float _distance)
    {
        // Rotating (0, d) by the heading gives a point at right angles to the flight direction; at
        // heading 0 it is (0, d) above.
        float rotateZ = -transform.eulerAngles.z;
        float addY = _distance * Mathf.Cos(rotateZ * Mathf.Deg2Rad);
        float addX = _distance * Mathf.Sin(rotateZ * Mathf.Deg2Rad);
        _point = _point + new Vector2(addX, addY);
        return _point;
    }

    Vector2 getRaycastNegativePoint(Vector2 _point, float _distance)
    {
        // Adding 180 degrees mirrors the offset to the other side: at heading 0 it is (0, -d).
        float rotateZ = 180 - transform.eulerAngles.z;
        float addY = _distance * Mathf.Cos(rotateZ * Mathf.Deg2Rad);
        float addX = _distance * Mathf.Sin(rotateZ * Mathf.Deg2Rad);
        _point = _point + new Vector2(addX, addY);
        return _point;
    }

    bool hitTargetTest(GameObject go)
    {
        if (distGameObject == null)
        {
            return false;
        }
        // Accepts the target itself, or any child whose parent has the target's name; the parent
        // is compared by name only.
        if (go.name == distGameObject.name && go == distGameObject)
        {
            return true;
        }
        else
        {
            if (go.transform.parent == null) return false;
            if (go.transform.parent.name == distGameObject.name)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Ground contact through a trigger collider also ends the projectile without a hit.
        if (other.name == "Ground")
        {
            Destroy(this.gameObject);
        }
    }

    void hit()
    {
        if (attackController != null)
        {
            attackController.setPVPActor(attackerMark);
            // Copies are passed, so the controller does not share this projectile's lists.
            attackController.passOrderList = new List<BuffStaticInfoObject.Order>(passOrderList);
            attackController.buffList = new List<BtBuff>(passBuffList);
            attackController.onAttackerToAttack();
        }
        if (abilityHitEffect != null)
        {
            makeDamageHitEffect(distGameObject.transform, abilityHitEffect, hitPoint, new AttackerMark(projectileLauncher.actorType, projectileLauncher));
        }
        isDying = true;
        // Parks the object far from the play area for the frames before it is destroyed.
        transform.position = new Vector3(-500, 500, 500);
    }

    public virtual void setArrackDamageTime(float time)
    {
        attackTime = time;
    }

    public void setFloatTextType(CreatHitFloatTextController.FloatTextType type)
    {
        floatTextType = type;
    }

    public void setPVPActor(AttackerMark actor)
    {
        launcherActor = actor;
        attackerMark = new AttackerMark(ActorType.Projectile, this);
        projectileLauncher = actor.attackerActor;
        launcherActorType = actor.attackerActor.actorType;
        // Registers for the launcher's destruction so that its dps and HP are cached first.
        actor.attackerActor.onDestroyDelegateList += onProjectileLauncherDestroy;
    }

    public void onProjectileLauncherDestroy(GameObject obj)
    {
        // After the cache, base.getATK falls back to this copied dps.
        dps = obj.transform.GetComponent<PVPActor>().dps;
        finalHP = obj.transform.GetComponent<PVPActor>().hp;
        finalMaxHP = obj.transform.GetComponent<PVPActor>().maxHp;
    }

    public override float getATK()
    {
        float _atk = 0;
        // Equals(null) is also true for a destroyed Unity object, so a destroyed launcher switches
        // to the cached values; setPVPActor must have set the launcher first.
        if (!projectileLauncher.Equals(null))
        {
            _atk = projectileLauncher.getATK();
        }
        else
        {
            _atk = base.getATK();
        }
        return _atk;
    }

    public override float getHP()
    {
        float _hp = 0;
        if (!projectileLauncher.Equals(null))
        {
            _hp = projectileLauncher.hp;
        }
        else
        {
            // Uses the HP cached when the launcher was destroyed.
            _hp = finalHP;
        }
        return _hp;
    }

    public override float getMaxHP()
    {
        float _maxHp = 0;
        if (!projectileLauncher.Equals(null))
        {
            _maxHp = projectileLauncher.maxHp;
        }
        else
        {
            _maxHp = finalMaxHP;
        }
        return _maxHp;
    }

    void makeDamageHitEffect(Transform distObject, Transform effectDemo, Vector2 hitPoint, AttackerMark actor)
    {
        // The hit effect keeps the projectile's angle only when hitEffectSpinning is set.
        Quaternion hitEffectRotation = hitEffectSpinning ? transform.rotation : Quaternion.identity;
        Transform effectTrans = Instantiate(effectDemo, new Vector3(hitPoint.x, hitPoint.y), hitEffectRotation) as Transform;
        AttackController ac = effectTrans.gameObject.GetComponent<AttackController>();
        if (ac != null)
        {
            ac.setPVPActor(actor);
            ac.passOrderList = new List<BuffStaticInfoObject.Order>(passOrderList);
            ac.buffList = new List<BtBuff>(passBuffList);
        }

        AbilityEffectController abilityController = effectTrans.GetComponent<AbilityEffectController>();
        // The ability effect is aimed at the target only when the effect prefab has the controller
        // and the target still exists.
        if (abilityController != null && distObject != null)
        {
            abilityController.setHitTarget(distObject.transform);
            abilityController.setPVPActor(actor);
            abilityController.passOrderList = new List<BuffStaticInfoObject.Order>(passOrderList);
            abilityController.buffList = new List<BtBuff>(passBuffList);
            abilityController.abilityEffectSet();
        }
    }

    public override void setStartElement(Element element)
    {
        base.setStartElement(element);
        Transform ps = null;
        Material mt = null;
        // Only fire, water and wood have a material and trail; any other element keeps the current
        // look.
        switch (element)
        {
            case Element.fire:
                mt = pvpProjectileCreateManager.elementMaterial_Fire;
                ps = pvpProjectileCreateManager.trail_Fire;
                break;
            case Element.water:
                mt = pvpProjectileCreateManager.elementMaterial_Water;
                ps = pvpProjectileCreateManager.trail_Water;
                break;
            case Element.wood:
                mt = pvpProjectileCreateManager.elementMaterial_Wood;
                ps = pvpProjectileCreateManager.trail_Wood;
                break;
        }

        if (ps != null)
        {
            // The trail is parented to the projectile so it moves with it.
            Transform partical = Instantiate(ps, transform.position, transform.rotation) as Transform;
            partical.parent = this.transform;
        }

        if (mt != null)
        {
            if (render != null)
            {
                render.material = mt;
            }
        }
    }
}
