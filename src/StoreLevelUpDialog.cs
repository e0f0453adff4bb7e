/*
 * Yes/no prompt that the caller fills with texts and then watches through result. result is -1
 * while open, 1 after yes and 0 after no, and either button hides the prompt.
 */
using UnityEngine;

public class StoreLevelUpDialog : UIDialog
{
	public int result = -1;
	
	private TextMeshEx label;
	
	private UIButton yesBtn;
    private UIButton noBtn;

	public override void initialize ()
	{
		label = transform.Find("Label").GetComponent<TextMeshEx>();
		yesBtn = transform.Find("YesButton").GetComponent<UIButton>();
		yesBtn.GetComponent<UIEventListener>().OnTapDelegateList += yes;
		yesBtn.GetComponent<UIEventListener>().OnPressEndDelegateList += yes;
		
		noBtn = transform.Find("NoButton").GetComponent<UIButton>();
		noBtn.GetComponent<UIEventListener>().OnTapDelegateList += no;
		noBtn.GetComponent<UIEventListener>().OnPressEndDelegateList += no;
		hide();
	}
	
	/// <summary>
	/// While visible it is moved every frame to the main camera's position, one unit further along
	/// z, so it follows camera movement.
	/// </summary>
	void Update()
	{
		if (!this.isHiding())
			trackCamera();
	}

	private void trackCamera()
	{
		Vector3 depth = Camera.main.transform.position;
		depth.z ++;
		
		transform.position = depth; 
		
	}
	
	public void show(string text, string yesBtnText, string noBtnText)
	{
		trackCamera();
		
		label.setText(text);
		yesBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText( yesBtnText );
		noBtn.transform.Find("Label").GetComponent<TextMeshEx>().setText( noBtnText );
		
		result = -1;
		
		this.show();
	}
	public override void show ()
	{
		// The label's renderer is switched on and off together with the dialog in show and hide.
		label.renderer.enabled = true;
		base.show ();
	}

	public override void hide ()
	{
		label.renderer.enabled = false;
		base.hide ();
	}

	public void yes(GameObject go)
	{
		result = 1;
		hide();
	}
	
	public void no(GameObject go)
	{
		result = 0;
		hide();
	}
}
