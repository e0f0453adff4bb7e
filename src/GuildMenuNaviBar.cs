/*
 * Holds the guild scene's back button and its label: initialize points the button at the guild
 * scene manager's leave method by name and sets the localized back text, then show and hide toggle
 * both together.
 */
using UnityEngine;

public class GuildMenuNaviBar : MonoBehaviour
{
    DatabaseManager dbManager;

    public UIScreenButton returnBtn;
    public UILabel backTitle;

    public void initialize(GuildSceneManager guildSceneManager)
    {
        this.dbManager = DatabaseManager.getRuntime();

        this.returnBtn.target = guildSceneManager.transform;
        this.returnBtn.methodName = "leave";
        this.backTitle.GetComponent<TextMeshEx>().setText(this.dbManager.localeString("icons", "back"));
    }

    public void show()
    {
        this.returnBtn.show();
        this.backTitle.show();
    }

    public void hide()
    {
        this.returnBtn.hide();
        this.backTitle.hide();
    }
}
