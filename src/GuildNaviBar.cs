/*
 * Attaches the Guild scene's four navigation bars to the four screen corners of the WindowManager,
 * each slightly in front at z -0.1, and initializes them. show() and hide() switch all four
 * together. If no "Managers" object is found, a null GuildSceneManager is passed to the event and
 * menu bars.
 */
using UnityEngine;

public class GuildNaviBar : MonoBehaviour {
    private GuildSceneManager guildSceneManager;

    public CombatNaviBar combatNaviBar;
    public ChatNaviBar chatNaviBar;
    public GuildEventNaviBar eventNaviBar;
    public GuildMenuNaviBar guildMenuNaviBar;

    public void initialize(WindowManager windowManager) {
        var managers = GameObject.Find("Managers");
        if(managers != null){
            guildSceneManager = managers.GetComponent<GuildSceneManager>();
        }
        
        combatNaviBar.transform.parent = windowManager.topLeft;
        combatNaviBar.transform.localPosition = Vector3.back * 0.1f;
        combatNaviBar.initialize("Guild");

        chatNaviBar.transform.parent = windowManager.bottomLeft;
        chatNaviBar.transform.localPosition = Vector3.back * 0.1f;
        chatNaviBar.initialize();
        
        eventNaviBar.transform.parent = windowManager.bottomRight;
        eventNaviBar.transform.localPosition = Vector3.back * 0.1f;
        eventNaviBar.initialize(guildSceneManager);

        guildMenuNaviBar.transform.parent = windowManager.topRight;
        guildMenuNaviBar.transform.localPosition = Vector3.back * 0.1f;
        guildMenuNaviBar.initialize(guildSceneManager);
        
    }

    public void show() {
        eventNaviBar.show();
        chatNaviBar.show();
        combatNaviBar.show();
        guildMenuNaviBar.show();
    }

    public void hide() {
        eventNaviBar.hide();
        chatNaviBar.hide();
        combatNaviBar.hide();
        guildMenuNaviBar.hide();
    }
}
