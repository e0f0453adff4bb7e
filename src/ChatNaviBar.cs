/*
 * Shows a chat button plus a small preview bubble for the latest chat message, which fades out
 * after a while. initialize caches the window manager and chat room, binds the button to chat on
 * this object, and starts with the bubble hidden. show and hide set isShowing, which gates all
 * work in Update. While showing, a new non-silent message refills the bubble through resetMsgbox,
 * which restarts the 2.5-second hold before the fade. chat opens the chat dialogs and, when a
 * guild scene manager exists, first starts a guild status refresh.
 */
using UnityEngine;


public class ChatNaviBar : MonoBehaviour
{
	const float msgDisplayTime = 2.5f;

	WindowManager windowManager;

    ChatRoom chatRoom;

    public UIScreenButton chatBtn;
    public SpriteRenderer msgbox;
    public TextMeshEx message;

    bool isShowing;
    float msgboxTimer;

    /// <summary>
    /// Matches opening and closing color tags such as "&lt;color=#ff0000&gt;" and "&lt;/color&gt;",
    /// so the preview shows plain text.
    /// </summary>
    System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("</*color[=#0-9a-fA-F]*>");

    public void initialize()
    {
        windowManager = WindowManager.getRuntime();

        chatRoom = DatabaseManager.getRuntime().chatRoom;

        // chat button set
        chatBtn.target = transform;
        // The button is given this object and the method name as a string, so renaming chat means
        // updating this string too.
        chatBtn.methodName = "chat";

        // Resetting with an empty string sizes the bubble for empty text before it is hidden until
        // a message arrives.
        resetMsgbox();
        msgbox.enabled = false;
        message.renderer.enabled = false;
    }

	void Update()
	{
		if (!isShowing)
		{
			return;
		}

        if (chatRoom.newMessageArrived.isOn() && !chatRoom.silent)
        {
            resetMsgbox(chatRoom.lastMessage);
            msgbox.enabled = true;
            message.renderer.enabled = true;
        }

        // Worked timeline after a reset: the timer holds for 2.5 s, then the box alpha drops from
        // 0.5 at 0.5 per second and the text alpha from 1 at 1 per second, so both reach zero
        // about one second later and the fade branch stops.
        if (msgboxTimer > 0.0f)
        {
            msgboxTimer -= Time.deltaTime;
        }
        else if (msgbox.color.a > 0.0f)
        {
            Color tmp = msgbox.color;
            tmp.a = Mathf.Clamp01(tmp.a - Time.deltaTime * 0.5f);
            msgbox.color = tmp;
            tmp = message.color;
            tmp.a = Mathf.Clamp01(tmp.a - Time.deltaTime);
            message.color = tmp;
        }
	}

    public void show()
    {
        isShowing = true;
        chatBtn.show();
    }

    public void hide()
    {
        isShowing = false;
        chatBtn.hide();
        // Resetting here clears the old text and timer, so a stale message can't reappear on the
        // next show.
        resetMsgbox();
        msgbox.enabled = false;
        message.renderer.enabled = false;
    }

    public void chat()
    {
        if (GuildSceneManager.getRuntime() != null)
        {
            StartCoroutine(GuildSceneManager.getRuntime().fetchGuildStatus(false));
        }
        windowManager.open("chatDialogs", new object[1]{ ChatDialogs.ChatDialogEntry.chat });
    }

    void resetMsgbox(string str = "")
    {
        if (!string.IsNullOrEmpty(str))
        {
            str = regex.Replace(str, string.Empty);

            // Drops everything up to the first ']' plus one more character, e.g. "[Ann] hi"
            // becomes "hi"; a ']' at index 0 is ignored, and Mathf.Min keeps Substring in range,
            // e.g. "[ab]" gives min(5,4)=4 and an empty string.
            int bracketIndex = str.IndexOf(']');

            if (bracketIndex > 0)
            {
                str = str.Substring(Mathf.Min(bracketIndex + 2, str.Length));
            }

            int tmpLimit = 32;

            // Text longer than 32 units by UIInputBox.getByteLength is cut to 30 and suffixed with
            // " ...".
            if (UIInputBox.getByteLength(str) > tmpLimit)
            {
                str = UIInputBox.trimToByte(str, tmpLimit - 2) + " ...";
            }
        }

        message.setText(str);
        Color tmpColor = message.color;
        tmpColor.a = 1.0f;
        message.color = tmpColor;

        // The bubble width follows the rendered text width plus 0.3, and centring it at half that
        // width makes it grow to the right as the text gets longer.
        float w = message.GetComponent<Renderer>().bounds.size.x + 0.3f;

        msgbox.transform.localScale = new Vector3(w / 3.84f, 0.9f, 1);
        msgbox.transform.localPosition = new Vector3(w / 2 - 0.04f, 0, 0);
        msgbox.color = new Color(0, 0, 0, 0.5f);

        msgboxTimer = msgDisplayTime;
    }
}
