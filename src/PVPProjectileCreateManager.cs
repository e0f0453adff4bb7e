/*
 * Queues projectile launch requests and spawns them on the next gameplay frame tick, then drives
 * every live projectile from that same tick. setProjectileInfo stores a request, copying its order
 * and buff lists and recording the attacker's element at that moment. onGamePlayUpDate then
 * instantiates the queued requests in order, clears the queue, and passes the frame number to each
 * tracked projectile. Spawned projectiles remove themselves from tracking through their destroy
 * delegate. Flight-time jitter and aiming-spot choice both read randomList by the running
 * projectile counter, so setRandomList must supply a non-empty list before the first spawn.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ProjectileCreateInfo
{
    public Transform projectile;
    public Transform distTransform;
    public Vector3 startPosition;
    public AttackerMark pvpActor;
    /// <summary>
    /// These lists start empty and are filled by copying in setProjectileInfo, so later changes to
    /// the caller's lists do not reach the queued request.
    /// </summary>
    public List<BuffStaticInfoObject.Order> passOrderList = new List<BuffStaticInfoObject.Order>();
    public List<BtBuff> passBuffList = new List<BtBuff>();
    public float dps;
    public AttackController_Launcher launcherMaster;
    public Element originElement;
}

public class PVPProjectileCreateManager : MonoBehaviour
{
    #region member

    const float force = 80; //物理參數

    const float variance = 5; //模擬物理參數(離散值)
    public Material elementMaterial_None;
    public Material elementMaterial_Fire;
    public Material elementMaterial_Water;
    public Material elementMaterial_Wood;

    public Transform trail_Fire;
    public Transform trail_Water;
    public Transform trail_Wood;

    private int framNumber;
    /// <summary>
    /// Counts spawned projectiles; it names each instance and picks the randomList entry used for
    /// its timing and aim.
    /// </summary>
    private int projectID;
    private Transform projectileLayer;

    /// <summary>
    /// Requests wait here until the next onGamePlayUpDate, so a spawn always happens on a frame
    /// tick, not at request time.
    /// </summary>
    private List<ProjectileCreateInfo> createProjectileList = new List<ProjectileCreateInfo>();
    private List<Projectile> projectiles = new List<Projectile>();
    private List<int> randomList = new List<int>();

    private String creatProjectileFrame = "Creat Projectile :";
    private String projectileHitFrame = "Hit Target :";

    #endregion

    // Use this for initialization
    void Start()
    {
        projectileLayer = GameObject.Find("ProjectileLayer").transform;
        this.elementMaterial_None = Resources.Load("Projectile/ElementMaterial_None") as Material;
        this.elementMaterial_Fire = Resources.Load("Projectile/ElementMaterial_Fire") as Material;
        this.elementMaterial_Water = Resources.Load("Projectile/ElementMaterial_Water") as Material;
        this.elementMaterial_Wood = Resources.Load("Projectile/ElementMaterial_Wood") as Material;
        this.trail_Fire = Resources.Load<Transform>("Projectile/Trail_Fire");
        this.trail_Water =  Resources.Load<Transform>("Projectile/Trail_Water");
        this.trail_Wood =  Resources.Load<Transform>("Projectile/Trail_Wood");

    }
	
    // Update is called once per frame
    void Update()
    {
        
    }

    public void setRandomList(List<int> list)
    {
        // Appends rather than replaces, so a second call lengthens the list and changes which
        // entry each projectID maps to.
        randomList.AddRange(list);
    }

    public void onGamePlayUpDate(int frame)
    {
        this.framNumber = frame;
        for (int i = 0; i < createProjectileList.Count; i++)
        {
            ProjectileCreateInfo info = createProjectileList[i];
            this.creatProjectile(info.projectile, info.distTransform, info.startPosition, pvpActor: info.pvpActor,
                passOrderList: info.passOrderList, passBuffList: info.passBuffList, dps: info.dps, launcherMaster: info.launcherMaster, startElement: info.originElement);
        }
        // Cleared only after the loop; creatProjectile never queues, so nothing added during the
        // loop is lost.
        createProjectileList.Clear();
        for (int i=0;i<projectiles.Count;i++)
        {
            projectiles[i].onGamePlayUpDate(frame);
        }

    }

    public void setProjectileInfo(Transform projectile, Transform distTransform, Vector3 startPosition, AttackerMark pvpActor, List<BuffStaticInfoObject.Order> passOrderList , List<BtBuff> passBuffList, float dps, AttackController_Launcher launcherMaster)
    {
        ProjectileCreateInfo info = new ProjectileCreateInfo();
        info.projectile = projectile;
        info.distTransform = distTransform;
        info.startPosition = startPosition;
        info.pvpActor = pvpActor;
        info.passOrderList.AddRange(passOrderList);
        info.passBuffList.AddRange(passBuffList);
        info.dps = dps;
        info.launcherMaster = launcherMaster;
        // The element is read when the request is made, so a later element change on the attacker
        // does not affect this projectile.
        var element = PVPActor.swithEnumElementAndBuffCountElement(pvpActor.attackerActor.buffKeeper.getElement());
        info.originElement = element;
        createProjectileList.Add(info);
    }

    void creatProjectile(Transform projectile, Transform distTransform, Vector3 startPosition, AttackerMark pvpActor, List<BuffStaticInfoObject.Order> passOrderList, List<BtBuff> passBuffList, float dps, AttackController_Launcher launcherMaster, Element startElement)
    {
        Transform thisTransform = null;
        Projectile prjctl = null;
        // With a null prefab the request is dropped, and projectID does not advance.
        if (projectile != null)
        {
            thisTransform = Instantiate(projectile, startPosition, Quaternion.identity) as Transform;
            thisTransform.name = "Projectile" + projectID;
            thisTransform.parent = projectileLayer;
            // Flattens z to 0 in the layer's local space so all projectiles share one depth.
            thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, thisTransform.localPosition.y, 0);

            //設定發射物
            prjctl = thisTransform.GetComponent<Projectile>();
            prjctl.setAttackTarget(distTransform);
            prjctl.projectileDestroyDelegate += this.projectileDestroy;
            prjctl.init(ActorType.Projectile);
            projectiles.Add(prjctl);


            //設定投射物落點
            Vector2 iVel = getAimingSpot(distTransform).position - startPosition;
            decimal t;
            // With no eta the flight time is about one second: entry 20 gives t = 1 + 20/200 =
            // 1.1.
            if (prjctl.eta <= 0)
            {
                t = 1.0m + randomList[projectID % randomList.Count] / 200.0m;
            }
            else
            {
                // With an eta the jitter is five times smaller: eta 0.8 and entry 20 give t = 0.8
                // + 0.02 = 0.82.
                t = (decimal)prjctl.eta + randomList[projectID % randomList.Count] / 1000.0m;
            }
            decimal vX;
            // A zero velocity_x means horizontal speed is derived so the x distance is covered in
            // exactly t.
            vX = prjctl.velocity_x == 0 ? (decimal) iVel.x / t : (decimal) prjctl.velocity_x;
            decimal vY;
            // A negative velocity_y means the launch speed is solved from y = vY·t + g·t²/2; for
            // dy = 0, g = -9.81 and t = 1, vY = 4.905, so the arc lands level after one second.
            if (prjctl.velocity_y < 0)
            {
                vY = (decimal) iVel.y /t - (decimal) Physics2D.gravity.y * t / 2;
            }
            else
            {
                vY = (decimal) prjctl.velocity_y;
            }

            prjctl.setVelocity(new Vector3((float) vX, (float) vY));
            // Appends to the spawn log that showProjectileString prints.
            creatProjectileFrame += " Fram : " + framNumber + " ID : " + projectID + " Dist : " + distTransform.name+ "||";
            projectID++;
            prjctl.pvpProjectileCreateManager = this;
            prjctl.setPVPActor(pvpActor);
            prjctl.passOrderList = new List<BuffStaticInfoObject.Order>(passOrderList);
            prjctl.passBuffList = new List<BtBuff>(passBuffList);
            // The damage value is taken from the attacker actor.
            prjctl.dps = pvpActor.attackerActor.dps;
            prjctl.setStartElement(startElement);
            // Unity's Object-to-bool conversion is false for a null or destroyed launcher, so the
            // callback is then skipped.
            if (launcherMaster)
            {
                launcherMaster.projectileCreate(prjctl);
            }
        }
    }

    public void projectileDestroy(GameObject p)
    {
        // Unsubscribing first means a projectile that is destroyed again does not call back into
        // the manager.
        p.GetComponent<Projectile>().projectileDestroyDelegate -= this.projectileDestroy;
        projectiles.Remove(p.GetComponent<Projectile>());
    }

    // target接收的位置
    Transform getAimingSpot(Transform pTransform)
    {
        // Searches only direct children for an AimingSpotCount container; if several match, the
        // last one wins. It then collects that container's direct AimingSpot children.
        List<Transform> aimingSpotList = new List<Transform>();
        Transform temp = null;
        foreach (Transform childtrans in pTransform)
        {
            if(  childtrans.tag == "AimingSpotCount")
            {
                temp = childtrans;
            }
        }
        if (temp != null)
        {
            foreach (Transform childtrans in temp)
            {
                if (childtrans.tag == "AimingSpot")
                {
                    aimingSpotList.Add(childtrans);
                }
            }
        }
        // A target without aiming spots is aimed at directly.
        if (aimingSpotList.Count == 0)
        {
            return pTransform;
        }

        // With entry 7 and three spots, 7 % 3 picks the second spot.
        int pos = randomList[projectID%randomList.Count] % aimingSpotList.Count;
        return aimingSpotList[pos];
    }

    public void showProjectileString(){
        Debug.Log(creatProjectileFrame);
    }

    public void showhitProjectileString(){
        Debug.Log(projectileHitFrame);
    }

    public void hitProjectileString(String hitTarget)
    {
        projectileHitFrame += hitTarget;
    }

    public void destroyAllProjectiles()
    {
        // Copies the list first; this method does not remove anything from projectiles, because
        // removal depends on each projectile's destroy delegate.
        List < Projectile > destroyProjectiles = new List<Projectile>();
        for ( int i = 0 ; i < projectiles.Count ; ++i )
        {
            destroyProjectiles.Add( projectiles[ i ] );
        }
        for ( int i = 0 ; i < projectiles.Count ; ++i )
        {
            Destroy( destroyProjectiles[ i ].gameObject );
        }
    }
}
