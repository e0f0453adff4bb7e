/*
 * Shows a dialog-bubble icon above a speaker. speak replaces any current icon with a fresh
 * instance of the prefab named by the line, parented under the "Icon" child. An empty line hides
 * the bubble sprite; Awake does this so the bubble starts hidden.
 */
using UnityEngine;

public class CutsceneSpeechBubble : MonoBehaviour
{
    private SpriteRenderer quote;
    private Transform iconHolder;

	private Transform currentContext;

    private void Awake()
    {
        this.quote = this.GetComponent<SpriteRenderer>();
        this.iconHolder = this.transform.Find("Icon");
        this.speak(string.Empty);
    }

    public void speak(string line)
    {
		// The old icon is destroyed first in every case. When no prefab matches the line, no icon
		// remains and the quote renderer keeps its last state.
		if(this.currentContext != null)
		{
			Destroy(this.currentContext.gameObject);
			this.currentContext = null;
		}

        if (string.IsNullOrEmpty(line))
        {
            this.quote.enabled = false;
            return;
        }

        Transform context = Resources.Load<Transform>("UI/DialogBubbles/" + line);
        if (context != null)
        {
            this.quote.enabled = true;

            this.currentContext = Instantiate(context, this.iconHolder.position, Quaternion.identity) as Transform;
            this.currentContext.parent = this.iconHolder;
        }
    }
}
