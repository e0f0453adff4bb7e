/*
 * Locks dragging, walks the villager to the mailbox and, once the walker reports the target
 * reached, faces forward, reports on duty and destroys the villager.
 */
using UnityEngine;

public class AIjohnOnDuty : AIbase
{
	PostOffice office;
	
	public AIjohnOnDuty() {}
	
	public override void begin(float duration, params object[] param)
	{
		base.begin(duration, param);
		
		office = param[0] as PostOffice;
		
		slgPeople.slgDrager.dragLock = true;
		slgPeople.slgWalker.setTarget(office.mailboxPoint.position.x, 2);
	}
	
	public override string getGossipGroupName()
	{
		// Each level keeps or flips its sign with equal chance.
		aiCtrl.disgustLevel *= Random.Range(0, 2) < 1 ? 1 : -1;
		aiCtrl.tensionLevel *= Random.Range(0, 2) < 1 ? 1 : -1;
		return "AIhint(MailboxDialog)";
	}
	
	private void Update()
	{
		if (aiCtrl == null) {
			return;
		} else if (slgPeople.slgWalker.isReachTarget) {
			faceToTarget(Vector3.zero);
			office.reportOnDuty();
			Destroy(slgPeople.villager.gameObject);
		}
	}
}
