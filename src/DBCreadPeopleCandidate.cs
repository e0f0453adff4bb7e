/*
 * Fetches a candidate person of the given profession. execute builds a People from the reply at
 * full stamina and level 1, and fills output with it plus the avatar id and keepingsCount. The
 * extension hands output to the callback first and only then, on failure, runs the error dialog
 * and DatabaseManager.softRestart.
 */
using UnityEngine;
using LitJson;

[APItype.RequestingData]
public static class DBCreadPeopleCandidateExt {
	public static System.Collections.IEnumerator readPeopleCandidate ( this DatabaseManager dbm , People.Profession profession,System.Action<DBCreadPeopleCandidate.Result> getPeopleDelegate) {
		DBCreadPeopleCandidate readPeopleCandidate = new DBCreadPeopleCandidate( dbm , profession);
		dbm.commandQueue.push( readPeopleCandidate );
		
		while( readPeopleCandidate.executing != DBCommandBase.Status.completed ) {
			yield return null;
		}

		// On failure the callback still runs, receiving a Result whose people is null and whose
		// ints are 0, because execute fills output only on success.
		getPeopleDelegate( readPeopleCandidate.output );
		if (!readPeopleCandidate.result.isSuccess) {
			yield return dbm.StartCoroutine (SystemDialog.confirmDialog( readPeopleCandidate.getErrorMessage (), string.Empty));
			DatabaseManager.softRestart();
		}
	}
};

public class DBCreadPeopleCandidate : DBCommandBase {
	public DBCreadPeopleCandidate.Result output = new DBCreadPeopleCandidate.Result();

	public DBCreadPeopleCandidate( DatabaseManager dbm, People.Profession profession) : base( dbm ) {
		priority = 100;
		targetAPI = "PeopleAction/readPeopleCandidate";
		apiDebugCode = "RDPC";
		
		data["profession"] = (int)profession;
	}
	
	public override System.Collections.IEnumerator execute()
	{
		executing = Status.executing;	
		yield return dbm.StartCoroutine( send() );
		if (this.result.isSuccess)
		{
			People.Data people = new People.Data( this.result.data["people"]);
			people.stamina = people.maxStamina;
			people.iLv = 1;// Lv1 and no dino
			output.people =  new People(people,dbm.tribeInfo,null,dbm.guildSummary);
			// Missing avatarId or keepingsCount fields give -1.
			output.avatarID = JsonToValue.Int(this.result.data["people"], "avatarId", -1);
			output.vipSequenceSize = JsonToValue.Int(this.result.data,"keepingsCount", -1);
		}
		executing = Status.completed;	
	}

	public class Result{
		public People people;
		public int avatarID;
		public int vipSequenceSize;
	}
}
