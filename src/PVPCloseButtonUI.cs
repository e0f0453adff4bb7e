/*
 * Confirmation panel for leaving PvP. init must be called because Start does nothing. It wires the
 * exit and no buttons to toggle the panel and the yes button to run
 * OnYesButtonPressEndDelegateList, hides the panel and sets its localized title. Each button is
 * subscribed to both press-end and tap events.
 */
using UnityEngine;

public class PVPCloseButtonUI : MonoBehaviour 
{
	
	public GameObject	closeUIPlane;
	public TextMeshEx	closeTittle;

	public UIButton	exitButton;
	public UIButton	yesButton;
	public UIButton	noButton;

	private bool	isCloseUIPlaneShow;

	public DelegateList<VoidDelegate> OnYesButtonPressEndDelegateList = new DelegateList<VoidDelegate>();

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void	init()
	{
		exitButton.GetComponent<UIEventListener>().OnPressEndDelegateList += exitButtonPress;
		exitButton.GetComponent<UIEventListener>().OnTapDelegateList += exitButtonPress;

		yesButton.GetComponent<UIEventListener>().OnPressEndDelegateList += yesButtonPress;
		yesButton.GetComponent<UIEventListener>().OnTapDelegateList += yesButtonPress;

		noButton.GetComponent<UIEventListener>().OnPressEndDelegateList += exitButtonPress;
		noButton.GetComponent<UIEventListener>().OnTapDelegateList += exitButtonPress;

		hideCloseUIPlane();

		DatabaseManager database = DatabaseManager.getRuntime();

		closeTittle.setText(database.localeString("dialogs", "pvp", "endPVPTittle"));
	}

	public void	exitButtonPress(GameObject go)
	{
		// Toggles the panel. The no button shares this handler, so pressing it while the panel
		// shows hides it.
		if (isCloseUIPlaneShow == true)
		{
			isCloseUIPlaneShow = false;
			
			closeUIPlane.SetActive(false);
		}
		else
		{
			isCloseUIPlaneShow = true;
			
			closeUIPlane.SetActive(true);
		}
	}

	public	void	hideCloseUIPlane()
	{
		isCloseUIPlaneShow = false;
		
		closeUIPlane.SetActive(false);
	}

	public void	yesButtonPress(GameObject go)
	{
		// Listeners receive this panel's object, not the pressed button.
		for (int i = 0; i < OnYesButtonPressEndDelegateList.Count; ++i)
		{
			OnYesButtonPressEndDelegateList[i](gameObject);
		}
	}
}
