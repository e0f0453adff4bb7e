/*
 * The watchtower dialog, which holds one ExploreDisplay per discovery entry. initialize makes sure
 * there is a discovery entry for every display and binds the cancel and back buttons to
 * houseDialogs states. open can trigger one member-data refresh, then show pushes the observe flag
 * to every display and refreshes it. exploreBtnPressed records which display started exploring.
 * instantiateExploreDino runs each display's dino coroutine one after another.
 */
using System.Collections;
using UnityEngine;

public class WatchtowerDialog : UIDialog
{
    DatabaseManager dbManager;
    ZooManager zooManager;
    HouseDialogs houseDialogs;

    public ExploreDisplay[] exploreDisplays;
    public ExploreDisplay curExploreDisplay = null;

    bool isObserve = false;

    public int dinoLevel { get; private set; }

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        zooManager = GameObject.Find("Managers").GetComponent<ZooManager>();
        houseDialogs = transform.parent.GetComponent<HouseDialogs>();

        // Force set Discovery list length to exploreDisplays
        if (exploreDisplays.Length > dbManager.tribeInfo.discovery.Count)
        {
            Debug.LogError("Warning dbManger.tribeInfo.discovery length is wrong:" + dbManager.tribeInfo.discovery.Count);

            for (int i = dbManager.tribeInfo.discovery.Count; i < exploreDisplays.Length; i++)
            {
                dbManager.tribeInfo.discovery.Add(new Discovery(i + 1, 1, 0));
            }
        }

        for (int i = 0; i < exploreDisplays.Length; i++)
        {
            exploreDisplays[i].initialize(this, dbManager.tribeInfo.discovery[i], zooManager);
        }

        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "watchTower", "title"));

        //Init btns
        UIEventListener eventListener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += houseDialogs.exit.turnOn;
        eventListener.OnPressEndDelegateList += houseDialogs.exit.turnOn;

        eventListener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        eventListener.OnTapDelegateList += houseDialogs.back.turnOn;
        eventListener.OnPressEndDelegateList += houseDialogs.back.turnOn;

        hide();
    }

    public void open(bool animated, bool isObserve = false)
    {
        this.isObserve = isObserve;
        bool forceUpdateMember = false;

        // The tutorial flag is set only once, after the tutorial is finished. The unlock flag is
        // consumed here. Either one causes a single updateMemberData before show.
        if (!dbManager.watchtowerTutorialShow && dbManager.missionCenter.isTutorialFinished())
        {
            dbManager.watchtowerTutorialShow = true;
            forceUpdateMember = true;
        }

        if (dbManager.exploreUnlockZone)
        {
            dbManager.exploreUnlockZone = false;
            forceUpdateMember = true;
        }

        if (forceUpdateMember)
        {
            dbManager.updateMemberData();
        }

        show();

        if (animated)
        {
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
        }
    }

    public void updateInfo()
    {
        foreach (ExploreDisplay exploreDisplay in exploreDisplays)
        {
            // Each display receives the observe flag from the last open before it refreshes.
            exploreDisplay.isObserved = isObserve;
            exploreDisplay.updateInfo();
        }
    }

    public void close()
    {
        hide();
    }

    public override void show()
    {
        updateInfo();
        base.show();
    }

    public IEnumerator exploreBtnPressed(ExploreDisplay curExploreDisplay)
    {
        // HouseDialogs reads curExploreDisplay when handling startExplore, so it is set before the
        // state is turned on.
        this.curExploreDisplay = curExploreDisplay;
        houseDialogs.startExplore.turnOn();
        yield return null;
    }

    public IEnumerator instantiateExploreDino()
    {
        foreach (ExploreDisplay display in exploreDisplays)
        {
            // Yielding on each started coroutine makes each display finish its dino before the
            // next one begins.
            yield return StartCoroutine(display.instantiateDino());
        }
    }

    public void setTargetDino(int dinoLevel)
    {
        this.dinoLevel = dinoLevel;
    }
}
