/*
 * Column of store navigation icons (newbie missions, first buy, a recommended event and a level
 * event) that is rebuilt each frame from database state. initialize binds each button to a method
 * on this object by name, caches the labels and hides every icon. Update does nothing until
 * dbManager is set or while hide is in effect. Layout runs top-down from the newbie icon:
 * originPos walks down the column, and isIconChange carries a show or hide to the icons below, so
 * they are placed again and gaps close.
 */
using UnityEngine;

public class StoreNaviBar : MonoBehaviour {

	public UIScreenButton newbieMissionBtn;

	public UIScreenButton firstBuyBtn;
	public UIScreenButton recommandEventBtn;
	public UIScreenButton levelEventBtn;
	private UILabel newbieTitle;
	private SpriteRenderer newbieNotification;

	private UILabel firstBuyTitle;
	private UILabel recommandTitle;
	private UILabel recommandDay;
	private UILabel recommandTime;
	private UILabel levelTitle;
	private UILabel levelDay;
	private UILabel levelTime;

	private WindowManager windowManager;
	private DatabaseManager dbManager;
	private Vector3 originPos;
	private bool isIconChange;

	private Vector3 iconGap = new Vector3(0, -0.04f, 0);
	private int recommandEventId;
	private int levelEventId;
	private bool isHiding;

	public void initialize() {
		windowManager = WindowManager.getRuntime();
		dbManager = DatabaseManager.getRuntime();
		// Buttons call the named method on this transform, so these strings must match the public
		// methods below.
		newbieMissionBtn.target = transform;
		newbieMissionBtn.methodName = "openNewbieMission";
		firstBuyBtn.target = transform;
		firstBuyBtn.methodName = "openStoreDialogForCashToSoulgem";
		recommandEventBtn.target = transform;
		recommandEventBtn.methodName = "openStoreDialogForRecommand";
		levelEventBtn.target = transform;
		levelEventBtn.methodName = "openStoreDialogForLevelEvent";

		newbieTitle = newbieMissionBtn.transform.Find("title").GetComponent<UILabel>();
		newbieTitle.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "storeNavi", "newbie"));
		newbieNotification = newbieMissionBtn.transform.Find("Notification").GetComponent<SpriteRenderer>();

		firstBuyTitle = firstBuyBtn.transform.Find("title").GetComponent<UILabel>();
		firstBuyTitle.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "storeNavi", "firstbuy"));
		recommandTitle = recommandEventBtn.transform.Find("title").GetComponent<UILabel>();
		recommandTitle.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "storeNavi", "recommand"));
		recommandDay = recommandEventBtn.transform.Find("day").GetComponent<UILabel>();
		recommandTime = recommandEventBtn.transform.Find("time").GetComponent<UILabel>();
		levelTitle = levelEventBtn.transform.Find("title").GetComponent<UILabel>();
		levelTitle.GetComponent<TextMeshEx>().setText(dbManager.localeString("dialogs", "storeNavi", "levelup"));
		levelDay = levelEventBtn.transform.Find("day").GetComponent<UILabel>();
		levelTime = levelEventBtn.transform.Find("time").GetComponent<UILabel>();

		hideNewbieBtn();
		hideFirstBuyBtn();
		hideRecommandEventBtn();
		hideLevelEventBtn();
	}

	void Update() {
		if (dbManager == null || isHiding)
			return;

		originPos = newbieMissionBtn.transform.localPosition;
		// isIconChange is reset each frame and set when an icon appears or disappears, so icons
		// further down get repositioned.
		isIconChange = false;

		// newbieMission icons
		if (dbManager.missionCenter.hasNewbieMission()) {
			// isIconChange is always false at this point, so the icon is shown only when it is
			// currently hidden. It stays at its own position as the column's anchor.
			if (!newbieMissionBtn.renderer.enabled || isIconChange) {
				showNewbieMissionBtn();
				newbieMissionBtn.transform.localPosition = originPos;
				isIconChange = true;
			}
			// Moves originPos down by half the newbie collider's height. This advance happens
			// every frame the icon is present, even when nothing changed.
			originPos += newbieMissionBtn.GetComponent<BoxCollider2D>().bounds.size.y * 0.5f * Vector3.down;
			newbieNotification.enabled = dbManager.missionCenter.isAnyNewbieFinished();
		} else {
			// Because isIconChange is false here, the icon is hidden only when it was visible, and
			// that flags the icons below to move up.
			if (newbieMissionBtn.renderer.enabled || isIconChange) {
				hideNewbieBtn();
				isIconChange = true;
			}
		}

		// firstbuy icons
		if (dbManager.shop.checkHasAnyFirstBuy()) {
			// Repositions whenever something above changed, so the column closes gaps. Showing or
			// hiding it sets isIconChange, so icons below follow.
			if (!firstBuyBtn.renderer.enabled || isIconChange) {
				showFirstBuyBtn();
				// Placement steps down half this icon's height plus iconGap, sets its center, then
				// steps another half height. For example, starting at originPos -0.5 with height
				// 1, the center lands at -1.04 and originPos ends at -1.54.
				originPos += firstBuyBtn.GetComponent<BoxCollider2D>().bounds.size.y * 0.5f * Vector3.down + iconGap;
				firstBuyBtn.transform.localPosition = originPos;
				originPos += firstBuyBtn.GetComponent<BoxCollider2D>().bounds.size.y * 0.5f * Vector3.down;
				isIconChange = true;
			} else {
				// If nothing changed, the walk continues from where the icon already sits.
				originPos = firstBuyBtn.transform.localPosition + firstBuyBtn.GetComponent<BoxCollider2D>().bounds.size.y * 0.5f * Vector3.down;
			}
		} else {
			if (firstBuyBtn.renderer.enabled) {
				hideFirstBuyBtn();
				isIconChange = true;
			}
		}

		// recommand event icons
		Pair<int, long> recommandEnd = dbManager.shop.getRecommandEndTime();
		// first is the event id opened on tap. second is the end time in milliseconds, compared
		// against DatabaseManager.now; 0 means no running event.
		recommandEventId = recommandEnd.first;
		long recommandTime = recommandEnd.second;
		if (recommandTime == 0) {
			if (recommandEventBtn.renderer.enabled) {
				hideRecommandEventBtn();
				isIconChange = true;
			}
		} else {
			// Re-placed when it first appears or when an icon above it changed.
			if (!recommandEventBtn.renderer.enabled || isIconChange) {
				// The button and its three labels are shown one by one, since this icon has no
				// show helper.
				recommandEventBtn.show();
				recommandTitle.show();
				recommandDay.show();
				this.recommandTime.show();
				originPos += recommandEventBtn.GetComponent<BoxCollider2D>().bounds.size.y * 0.5f * Vector3.down + iconGap;
				recommandEventBtn.transform.localPosition = originPos;
				originPos += recommandEventBtn.GetComponent<BoxCollider2D>().bounds.size.y * 0.5f * Vector3.down;
				isIconChange = true;
			} else {
				originPos = recommandEventBtn.transform.localPosition + recommandEventBtn.GetComponent<BoxCollider2D>().bounds.size.y * 0.5f * Vector3.down;
			}

			// The countdown labels are rewritten every frame while the event runs.
			string[] countdown = getCountdownString(recommandTime);
			recommandDay.transform.GetComponent<TextMeshEx>().setText(countdown[0]);
			this.recommandTime.transform.GetComponent<TextMeshEx>().setText(countdown[1]);
		}

		// level event icons
		Pair<int, long> levelEventEnd = dbManager.shop.getLevelEventEndTime();
		levelEventId = levelEventEnd.first;
		long levelEventTime = levelEventEnd.second;
		if (levelEventTime == 0) {
			// As the last icon it never sets isIconChange. When an icon above changed, it is
			// hidden again even if it was already hidden.
			if (levelEventBtn.renderer.enabled || isIconChange) {
				hideLevelEventBtn();
			}
		} else {
			// Placed half a height plus the gap below originPos; originPos is not advanced because
			// nothing follows.
			if (!levelEventBtn.renderer.enabled || isIconChange) {
				levelEventBtn.show();
				levelTitle.show();
				levelDay.show();
				levelTime.show();
				originPos += levelEventBtn.GetComponent<BoxCollider2D>().bounds.size.y * 0.5f * Vector3.down + iconGap;
				levelEventBtn.transform.localPosition = originPos;
			}

			string[] levelCountdown = getCountdownString(levelEventTime);
			levelDay.transform.GetComponent<TextMeshEx>().setText(levelCountdown[0]);
			levelTime.transform.GetComponent<TextMeshEx>().setText(levelCountdown[1]);
		}
	}

	/// <summary>
	/// Only lifts the block; Update shows icons again on its next pass, because they are all
	/// hidden.
	/// </summary>
	public void show() {
		isHiding = false;
	}
	/// <summary>
	/// isHiding is set first, so Update stops and cannot show the icons again.
	/// </summary>
	public void hide() {
		isHiding = true;
		hideNewbieBtn();
		hideFirstBuyBtn();
		hideRecommandEventBtn();
		hideLevelEventBtn();
	}

	private void showNewbieMissionBtn() {
		newbieMissionBtn.show();
		newbieTitle.show();
	}
	private void hideNewbieBtn() {
		newbieMissionBtn.hide();
		newbieTitle.hide();
		newbieNotification.enabled = false;
	}
	private void showFirstBuyBtn() {
		firstBuyBtn.show();
		firstBuyTitle.show();
	}
	private void hideFirstBuyBtn() {
		firstBuyBtn.hide();
		firstBuyTitle.hide();
	}
	private void hideRecommandEventBtn() {
		recommandEventBtn.hide();
		recommandTitle.hide();
		recommandDay.hide();
		this.recommandTime.hide();
	}
	private void hideLevelEventBtn() {
		this.levelEventBtn.hide();
		this.levelTitle.hide();
		this.levelDay.hide();
		this.levelTime.hide();
	}

	public void openStoreDialogForRecommand() {
		AnalyticsManager.depositEvent("RecommandIcon");
		// open store page for special event
		windowManager.open("storeDialogs", recommandEventId);
	}

	public void openStoreDialogForLevelEvent() {
		AnalyticsManager.depositEvent("LevelUpIcon");
		// open store page for special event
		windowManager.open("storeDialogs", levelEventId);
	}

	public void openStoreDialogForCashToSoulgem() {
		// Opens storeDialogs with a fixed 1, whereas the event icons pass their current event id.
		windowManager.open("storeDialogs", 1);
	}

	public void openNewbieMission() {
		windowManager.open("menuDialogs", MenuDialogs.MenuDialogEntry.newbieMission);
	}

	private string[] getCountdownString(long time) {
		string[] text = new string[2];
		// Remaining time is the end time minus now, in milliseconds, converted to ticks. For
		// example, 90061000 ms left gives "1" days and "1:01:01".
		System.TimeSpan timeSpan = new System.TimeSpan((time - DatabaseManager.now) * System.TimeSpan.TicksPerMillisecond);
		text[0] = string.Format(timeSpan.Days + "<size=40>D</size>");
		text[1] = string.Format("{0}:{1:00}:{2:00}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
		return text;
	}
}
