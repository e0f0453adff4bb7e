/*
 * Dialog that lists a dino's evolution steps in a scroll field with a page hint bar. initialize
 * finds its children, hands itself to the scroll adder and wires cancel and back to the parent
 * DinoDialogs' exit and back actions. open stores the dino before show, because show rebuilds the
 * scroll from it. The adder calls back into showHintComponent and setHintComponent to keep the
 * hint bar in step with the current page.
 */
using UnityEngine;

public class DinoEvoluteDialog : UIDialog
{


    private DatabaseManager dbManager;
    private DinoDialogs dinoDialogs;

    DinoEvoluteScrollAdder dinoEvoluteScrollAdder;
    PageHintBarController pageHintBarController;

    Dino dino;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();
        dinoDialogs = transform.parent.GetComponent<DinoDialogs>();

        dinoEvoluteScrollAdder = transform.Find("ScrollField").GetComponent<DinoEvoluteScrollAdder>();
        dinoEvoluteScrollAdder.initializingAdder(dinoDialogs, this);

        pageHintBarController = transform.Find("PageHintBarController").GetComponent<PageHintBarController>();

        transform.Find("Title").GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "evolute", "title"));


        UIEventListener listener = transform.Find("ButtonCancel").GetComponent<UIEventListener>();
        listener.OnTapDelegateList += dinoDialogs.exit.turnOn;
        listener.OnPressEndDelegateList += dinoDialogs.exit.turnOn;


        listener = transform.Find("ButtonBack").GetComponent<UIEventListener>();
        listener.OnTapDelegateList += dinoDialogs.back.turnOn;
        listener.OnPressEndDelegateList += dinoDialogs.back.turnOn;

        hide();
    }

    // show and hide,  turn on and turn off 
    public void updateInfo()
    {
        // With no dino set there is nothing to list, so the scroll keeps whatever it last showed.
        if (dino == null)
        {
            return;
        }
        dinoEvoluteScrollAdder.resetScroll(dino);
    }

    public void open(bool animated, Dino targetDino)
    {
        dino = targetDino;
        show();
        if (animated)
        {
            this.gameObject.AddComponent<BouncyEffect>().begin();
        }
    }

    public void close()
    {
        hide();
    }

    /// <summary>
    /// Refreshes the scroll before base.show, so the dialog appears with the current evolution
    /// list.
    /// </summary>
    public override void show()
    {
        updateInfo();
        base.show();
    }

    public override void hide()
    {
        // The hint bar is hidden explicitly along with the dialog.
        pageHintBarController.hide();
        base.hide();
    }


    public void showHintComponent(int Count)
    {
        pageHintBarController.updateInfo(Count);
    }

    public void setHintComponent(int page)
    {
        pageHintBarController.changePage(page);
    }
}
