/*
 * Dialog listing guild members ranked by altar devotion. initialize wires up the scroll list, the
 * localised title and description, and the close handlers, then starts hidden. Each show rebuilds
 * the list from the database before the dialog appears. open and close adjust the camera filter
 * around the dialog.
 */
using UnityEngine;

public class GuildAltarRankAction : UIDialog {
	private DatabaseManager dbManager;
	private CameraControl cameraCtrl;
	public UIButton btnExit;
	public TextMeshEx memberDescription;
	private GuildAltarRankScrollAdder altarRankScrollAdder;
		
	public override void initialize ()
	{
		dbManager = DatabaseManager.getRuntime();
		cameraCtrl = CameraControl.getRuntime();
		altarRankScrollAdder = transform.Find ("ScrollField").GetComponent<GuildAltarRankScrollAdder> ();
		altarRankScrollAdder.initializingAdder (this);
		
		transform.Find ("Title").GetComponent<TextMeshEx> ().setText (dbManager.localeString ("dialogs", "ranking", "title"));
		transform.Find ("memberDescription").GetComponent<TextMeshEx> ().setText (dbManager.localeString ("dialogs", "altarDevoteRankMember", "description"));
		// The root collider is stretched to full screen, and its listener below also closes the
		// dialog, on both tap and press end.
		UIEventListener.setToFullScreen (GetComponent<BoxCollider2D> ());
		
		UIEventListener listener = btnExit.GetComponent<UIEventListener> ();
		listener.OnTapDelegateList += close;
		listener.OnPressEndDelegateList += close;
		listener = GetComponent<UIEventListener> ();
		listener.OnTapDelegateList += close;
		listener.OnPressEndDelegateList += close;
		
		hide();
	}

	public void open(bool animated) {
		cameraCtrl.showFilter (-6.0f);
		show ();
		if (animated) {
			gameObject.AddComponent<BouncyEffect> ().begin (0.4f, 1.5f, 1.5f, 0.05f, -0.1f);
			SFXspeaker.play (gameObject, "SE_Fuse", 0.5f);
		}
	}
	
	public void updateInfo()
	{
		altarRankScrollAdder.updateInfo ();
	}

	public override void show ()
	{
		updateInfo ();
		base.show ();
	}
	
	public void close(GameObject go) {
		cameraCtrl.showFilter (-5.0f);
		hide ();
	}
}
