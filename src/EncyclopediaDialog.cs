/*
 * Modal dialog showing a dino's localized name and description in a scroll area. open sets result
 * to -1, fills and shows the dialog, then yields every frame until confirmBtnPressed sets result
 * to 1 and hides it. initialize must run first.
 */
using UnityEngine;
using System.Collections;

public class EncyclopediaDialog : UIDialog
{
    DatabaseManager dbManager;

    TextMeshEx title;
    UIContent content;
    TextMeshEx desc;

    int result;
    int dinoStaticID;

    public override void initialize()
    {
        dbManager = DatabaseManager.getRuntime();

        title = transform.Find("Title").GetComponent<TextMeshEx>();
        content = transform.Find("ScrollField/Content").GetComponent<UIContent>();
        desc = transform.Find("ScrollField/Content/Text").GetComponent<TextMeshEx>();

        UIEventListener e = transform.Find("Confirm").GetComponent<UIEventListener>();
        e.OnTapDelegateList += confirmBtnPressed;
        // Tap and press end both confirm; a second call only sets result again and hides again.
        e.OnPressEndDelegateList += confirmBtnPressed;

        hide();
    }

    public IEnumerator open(int dinoStaticID)
    {
        this.dinoStaticID = dinoStaticID;

        result = -1;
        updateInfo();
        show();
        while (result == -1)
        {
            yield return null;
        }
    }

    public void updateInfo()
    {
        title.setText(dbManager.localeString("dinos", dinoStaticID, "name"));
        desc.setText(dbManager.localeString("dinos", dinoStaticID, "desc"));

        // Content height follows the rendered text plus a 0.2 margin, with 2.36 as the minimum.
        // Example: text 1.5 high gives 2.36; text 3.0 high gives 3.2.
        float height = desc.renderer.bounds.size.y;
        if (height < 2.36f)
        {
            content.height = 2.36f;
        }
        else
        {
            content.height = height + 0.2f;
        }
    }

    public void confirmBtnPressed(GameObject go)
    {
        result = 1;
        hide();
    }
}
