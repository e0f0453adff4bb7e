/*
 * Sets both labels' alpha to alphaOverride every frame, and turns showDinoPromote calls into the
 * onShowDinoPromote UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class MarketItemGlow : MonoBehaviour
{
	public TextMesh label1;
	public TextMesh label2;
	public float alphaOverride;
    public UnityEvent onShowDinoPromote;

	private void Update()
	{
		// Color is a struct, so it is copied, edited and assigned back.
		Color c = label1.color;
		c.a = alphaOverride;
		label1.color = c;
		
		c = label2.color;
		c.a = alphaOverride;
		label2.color = c;
	}

    public void showDinoPromote()
    {
        onShowDinoPromote.Invoke();
    }
}
