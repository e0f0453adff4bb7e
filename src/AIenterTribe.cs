/*
 * Brings a new villager into the tribe. The villager hangs from the Maiasaura's mouth down to the
 * ground, slides to a stop, and waits with a status bubble until the player starts dragging it.
 * While it is dragged, the nearest free house of its living type glows. Releasing while such a
 * house exists assigns it through the database and walks the villager there, unless the release is
 * a fast down-right throw, which sends the villager past the tribe boundary; a VIP first needs a
 * confirming dialog. Any other release walks the villager back near the stop sign to wait again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AIenterTribe : AIbase
{
	private const float	throwThres = 0.15f;

	private DatabaseManager dbManager;
	private TribalManager tribalManager;
	private CameraControl	cameraControl;
	private	Villager		villager;
	private SLGdrager		slgDrager;
	private SLGtalker		slgTalker;
	private SLGwalker		slgWalker;
	private	SkeletonAnimation	sAnim;
	private	Maiasaura		maiasaura;
	private	Transform		hanger;
	private	StopSign		stopSign;
	private Vector2			headOffset	=	new Vector2(0.15f, -0.55f);
	private	bool			isVip;
	private int				vipSequenceSize;
	private	bool			tracking;
	private	House		targetHouse;

	public AIenterTribe() : base() {}

	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);

		dbManager = DatabaseManager.getRuntime();
		tribalManager = GameObject.Find("Managers").GetComponent<TribalManager>();
		slgPeopleManager = GameObject.Find("Managers").GetComponent(typeof(SLGpeopleManager)) as SLGpeopleManager;
		cameraControl = CameraControl.getRuntime();

		villager	=	slgPeople.villager;
		slgDrager	=	slgPeople.slgDrager;
		slgTalker	=	slgPeople.slgTalker;
		slgWalker	=	slgPeople.slgWalker;
		sAnim		=	villager.sAnim;

		// param[0] is required and holds the VIP sequence size; any positive value marks a VIP.
		vipSequenceSize	=	(int)param[0];
		isVip	=	vipSequenceSize > 0;

		// Without a Maiasaura clone in the scene, the AI ends immediately.
		var	maiaGo	=	GameObject.Find("Maiasaura(Clone)");
		if (maiaGo == null)
		{
			ending();

			return;
		}

		maiasaura	=	maiaGo.GetComponent<Maiasaura>();
		hanger		=	maiasaura.transform.Find("Mouth");

		stopSign	=	GameObject.Find("StopSign(Clone)").GetComponent<StopSign>();

		// Started by name so ending can stop it with StopCoroutine("update").
		StartCoroutine("update");
	}

	private IEnumerator	update()
	{
		// normalSelect returns 0-2 around the villager's neuroticism, giving hang animations 1-3;
		// for example, neuroticism 5 with no noise gives index 1, which plays hang_02.
		int	random = AIcontroller.normalSelect(slgPeople.aiCtrl.neuroticism, 1, new int[] {3, 7, 9}) + 1;

		sAnim.state.SetAnimation(0, "hang_0" + random, true);
		slgDrager.dragLock = true;
		slgWalker.walkLock = true;

		while (true)
		{
			Vector3	newPosition	=	villager.transform.position;
			newPosition.x	=	hanger.position.x + headOffset.x;
			newPosition.y	=	hanger.position.y + headOffset.y;

			villager.transform.position = newPosition;

			// Follows the mouth each frame at headOffset until the mouth brings the villager to
			// ground height or below, then snaps it onto the ground.
			if (villager.transform.position.y <= peopleManager.ground)
			{
				newPosition = villager.transform.position;
				newPosition.y = peopleManager.ground;
				villager.transform.position = newPosition;

				break;
			}

			yield return null;
		}


		sAnim.state.SetAnimation(0, "put_dino", false);
		yield return new WaitForSeconds(0.8f);
		stopSign.startPopup();


		float	speed = 1.0f;

		// Decelerates from 1.0 at 0.4 per second and stops below 0.2, which takes about 2 seconds
		// and covers roughly 1.2 units.
		const float	acceleration = -0.4f;
		while (speed > 0.2f)
		{
			villager.transform.position += Vector3.right * speed * Time.deltaTime;
			speed += acceleration * Time.deltaTime;

			yield return null;
		}

		slgWalker.stop();
		slgTalker.say("StatusBubble" + (isVip ? "Vip" : string.Empty), -1);

		UIEventListener	uie	=	GetComponent<UIEventListener>();
		// A drag start sets tracking through startTrackMouse; ending removes the handler again.
		uie.OnDragStartDelegateList += startTrackMouse;

		slgDrager.dragLock = false;
		slgWalker.walkLock = false;

		StartCoroutine(AIidle.idleAnim(slgPeople, new string[] {"action_scratch_ass", "action_hello", "action_hello", "action_hello"}, -1));

		// 행동을 개시한다.
		while (tracking == false)
		{
			// Re-shows the status bubble whenever neither gossip nor a dialog bubble is up.
			if (slgTalker.isGossiping() == false && slgTalker.currentDialogBubble == null)
				slgTalker.say("StatusBubble" + (isVip ? "Vip" : string.Empty), -1);

			yield return null;
		}

		maiasaura.startDrag.turnOn();
		slgTalker.say(string.Empty, -1);
		stopSign.startDropdown();

		var	originBoundary	=	cameraControl.mouseBoundary;
		bool	banish	=	false;
		bool	setIdle	=	false;
		while (true)
		{
			if (tracking)
			{
				stopSign.startDropdown();
				setIdle = false;

				// Narrows the camera's mouse boundary to a zero-height band along the original top
				// edge, reaching 2 units past the barrack; every exit path below restores it.
				cameraControl.mouseBoundary = Rect.MinMaxRect(originBoundary.xMin, originBoundary.yMax,
					houseManager.barrack.transform.position.x + 2, originBoundary.yMax);

				findTarget();

				if (Input.GetMouseButtonUp(0))
				{
					tracking = false;

					slgHouseManager.turnOffGlows();

					var	gesture	=	slgDrager.route.value();

					// Counts as a banishing throw only when the drag route points down and to the
					// right with a magnitude above throwThres.
					if (gesture.y < 0 && gesture.x > 0 && gesture.magnitude > throwThres)
					{
						int response = -1;

						if (isVip)
						{
							// A VIP banishment waits on a yes/no dialog filled with the villager's
							// name and vipSequenceSize - 1. Any answer other than YES falls
							// through to the walk back.
							yield return StartCoroutine(SystemDialog.yesNoDialog(
								string.Format(dbManager.localeString("dialogs", "villagerStatusBubble", "confirm"),
								slgPeople.villager.name, vipSequenceSize - 1),
								x => response = x, 
								dbManager.localeString("dialogs", "villagerStatusBubble", "yes"),
								dbManager.localeString("dialogs", "villagerStatusBubble", "no")));
						}

						if (!isVip || response == SystemDialog.SystemDialogButtonID.YES)
						{
							banish = true;
							SFXspeaker.play(gameObject, "villager_drag_failed");
							break;
						}
					}
					else if (targetHouse != null)
					{
						// Any other release while findTarget has a house accepts it; the success
						// sound plays only for a fast release.
						banish = false;
						if (gesture.magnitude > throwThres)
							SFXspeaker.play(gameObject, "villager_drag_success");

						break;
					}

					// Reached on a release that settles nothing: restores the boundary and walks
					// back to 0.76 units left of the stop sign, where the else branch re-enters
					// idling.
					cameraControl.mouseBoundary = originBoundary;
					slgWalker.setTarget(stopSign.transform.position.x - 0.76f, -1);

					SFXspeaker.play(gameObject, "villager_live_failed");
				}
			}
			else
			{
				// setIdle makes the idle setup run once per walk back, and a new drag resets it.
				if (slgWalker.isReachTarget && !setIdle)
				{
					StartCoroutine(AIidle.idleAnim(slgPeople, new string[] {"action_scratch_ass", "action_hello", "action_hello", "action_hello"}, -1));
					villager.transform.localScale = Vector3.one;
					slgTalker.head.transform.localScale = Vector3.one;
					slgTalker.clear();
					stopSign.startPopup();
					setIdle = true;
				}

				if (setIdle && slgTalker.isTalking() == false)
				{
					slgTalker.say("StatusBubble" + (isVip ? "Vip" : string.Empty), -1);
				}
			}

			yield return null;
		}

		cameraControl.mouseBoundary = originBoundary;

		// 빨간 밑밥을 종료.
		maiasaura.endDrag.turnOn();

		if (banish == false)
		{
			SystemDialog.showConnectingSplash();
			// Saves the house assignment through the database coroutine before the local managers
			// add the villager and move it in.
			yield return StartCoroutine(DBCpeopleSetHosueExt.peopleSetHouse(dbManager, villager.data, targetHouse.id));
			SystemDialog.hideConnectingSplash();

			slgPeopleManager.addPeople(villager.data);
			slgPeopleManager.peopleInTribe.Add(villager);
			slgHouseManager.movePeople(villager.data, targetHouse);
			slgHouseManager.updateHarvestUI();

			slgWalker.setTarget(targetHouse.getDoorPosition().x);
		}
		else
		{
			// Banished villagers walk to 6 units left of the tribe boundary, and a VIP's keeping
			// is also given up through the database.
			slgWalker.setTarget(tribalManager.tribalBoundary.xMin - 6);

			if (isVip)
				StartCoroutine(DBCgiveUpPeopleKeepingExt.giveUpPeopleKeeping(dbManager));
		}

		// Queues AIgoHome behind this AI and signals moveInPeopleDone before ending.
		aiCtrl.addAI("AIgoHome");
		slgPeopleManager.moveInPeopleDone.turnOn();

		ending();
	}

	private void	startTrackMouse(GameObject go, Vector2 delta)
	{
		tracking = true;
	}

	public override void ending()
	{
		StopCoroutine("update");

		UIEventListener	uie	=	GetComponent<UIEventListener>();
		uie.OnDragStartDelegateList -= startTrackMouse;


		base.ending();
	}

	private void findTarget()
	{
		slgHouseManager.turnOffGlows();

		House target = null;
		float	sqrD, dist = float.MaxValue;

		foreach (var i in houseManager.livingPlaces)
		{
			if (i.peopleInHouse.Count >= i.maxCapacity)
				continue;

			if (i.isInConstruction)
				continue;

			if ((int)villager.data.livesIn != i.type)
				continue;

			// Measures distance to a point 1.7 units left of each house. Full houses, houses under
			// construction and houses of another living type are skipped, and a later house
			// replaces the choice only when it is strictly closer.
			sqrD = Mathf.Abs(transform.position.x - i.transform.position.x + 1.7f);

			if (sqrD < dist)
			{
				target = i;
				dist = sqrD;
			}
		}

		targetHouse = target;

		if (targetHouse != null)
		{
			slgHouseManager.turnOnGlow(targetHouse.positionID);
			slgTalker.say("GoHomeBubble:" + targetHouse.positionID, targetHouse.positionID);
		}
		else
		{
			slgTalker.say("GoHomeBubble:X");
		}
	}
}
