/*
 * Shows a paged list of dinosaur book entries with a collected counter. initialize wires cancel
 * and back to MenuDialogs' triggers and the page arrows to currentPage steps, and each show or
 * page change reruns updateInfo. updateInfo counts the true entries in dinoBookList against the
 * number of dino settings and refreshes the scroll adder and page label. It also hides whichever
 * arrow sits at the end of the page range. Choosing an entry stores its ID in targetID and turns
 * on MenuDialogs' dinoInfo trigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class DinoBookListDialog : UIDialog
{
    DatabaseManager dbManager;
    TribalManager tribalManager;

    MenuDialogs menuDialogs;

    public TextMeshEx collectedLabel;

    public DinoBookListScrollAdder dinoBookListScrollAdder;

    public UIButton prvPageBtn;
    public TextMeshEx pageLabel;
    public UIButton nxtPageBtn;

    public int targetID;
    public int currentPage;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        menuDialogs = transform.parent.GetComponent<MenuDialogs>();

        dinoBookListScrollAdder.initializingAdder(this);

        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "mainMenu", "dinoBookList"));

        UIEventListener l_listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        l_listener.OnTapDelegateList += menuDialogs.exit.turnOn;
        l_listener.OnPressEndDelegateList += menuDialogs.exit.turnOn;

        l_listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        l_listener.OnTapDelegateList += menuDialogs.back.turnOn;
        l_listener.OnPressEndDelegateList += menuDialogs.back.turnOn;

        l_listener = prvPageBtn.GetComponent<UIEventListener>();
        l_listener.OnTapDelegateList += prvBtnPressed;
        l_listener.OnPressEndDelegateList += prvBtnPressed;

        l_listener = nxtPageBtn.GetComponent<UIEventListener>();
        l_listener.OnTapDelegateList += nxtBtnPressed;
        l_listener.OnPressEndDelegateList += nxtBtnPressed;

        hide();
    }

    public void updateInfo()
    {
        int size = dbManager.dinoSettings.Count;
        int total = 0;

        // Only entries marked true count as collected, and the total is shown against the size of
        // dinoSettings, not of dinoBookList.
        foreach (KeyValuePair<int, bool> kvp in dbManager.dinoBookList)
            if (kvp.Value)
                total++;

        collectedLabel.setText(dbManager.localeString("dialogs", "dinoBook", "collected") + " " + total.ToString() + "/" + size.ToString());
        dinoBookListScrollAdder.updateInfo();

        // Page count is size / elementPerPage + 1, e.g. 25 dinos at 10 per page gives 3 pages.
        int pages = (size / dinoBookListScrollAdder.elementPerPage) + 1;
        pageLabel.setText(string.Format(dbManager.localeString("dialogs", "dinoBook", "pages"), (currentPage + 1).ToString() + "/" + pages.ToString()));

        // Each arrow hides at its end of the range: page 0 hides previous, and the last page (page
        // 2 of 3) hides next.
        if (currentPage <= 0)
            prvPageBtn.hide();
        else
            prvPageBtn.show();

        if(currentPage >= pages - 1)
            nxtPageBtn.hide();
        else
            nxtPageBtn.show();
    }

    public void open(bool animated)
    {
        show();
        if (animated)
        {
            // Bounce and sound play only on an animated open; a plain open just shows the
            // refreshed dialog.
            gameObject.AddComponent<BouncyEffect>().begin(0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
            SFXspeaker.play(gameObject, "SE_Fuse", 0.5f);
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

    public override void hide()
    {
        prvPageBtn.hide();
        nxtPageBtn.hide();
        base.hide();
    }

    public void nxtBtnPressed(GameObject go)
    {
        // updateInfo is rerun so the list, page label and arrows match the new page.
        currentPage++;
        updateInfo();
    }

    public void prvBtnPressed(GameObject go)
    {
        currentPage--;
        updateInfo();
    }

    public void showDinoInfo(int staticID)
    {
        // The ID is stored before the trigger is turned on, so it is already in place when the
        // trigger is handled.
        targetID = staticID;
        menuDialogs.dinoInfo.turnOn();
    }
}
