/*
 * Loads the advertisement list and its pictures. On success execute clears
 * dbm.advertisementDataList, adds one AdvertisementInfoObject per entry of activitys, and
 * downloads each picture before moving on, so the command completes only after every download has
 * finished. An entry whose download fails is taken out of the list again.
 */
using UnityEngine;
using LitJson;
using System.Collections;

[APItype.RequestingData]
public static class DBCreadAdvertisementExt
{
	public static System.Collections.IEnumerator readAdvertisement(this DatabaseManager dbm)
	{
		DBCreadAdvertisement readAnnouncement = new DBCreadAdvertisement( dbm );
		dbm.commandQueue.push( readAnnouncement );
		while( readAnnouncement.executing != DBCommandBase.Status.completed ) {
			yield return null;
		}
	}
};

public class DBCreadAdvertisement : DBCommandBase
{
	public DBCreadAdvertisement( DatabaseManager dbm ) : base( dbm )
	{
		priority = 100;
		targetAPI = "MessageAction/readActivity";
		apiDebugCode = "RDAT";
	}

	public override System.Collections.IEnumerator execute()
	{
		executing = Status.executing;
		yield return dbm.StartCoroutine( this.send() );
		if (this.result.isSuccess) {
			dbm.advertisementDataList.Clear();
			// The loop indexes the JSON array, not the list, so removals by getAnnouncementPic do
			// not shift it.
			for( int i=0;i<this.result.data["activitys"].Count; i++) {
				AdvertisementInfoObject aio = new AdvertisementInfoObject(this.result.data["activitys"][i]);
				dbm.advertisementDataList.Add(aio);
				yield return dbm.StartCoroutine(getAnnouncementPic(aio));
			}
		}

		executing = Status.completed;
	}

	IEnumerator getAnnouncementPic( AdvertisementInfoObject target ) {
		if( target.advertisementPicture != null )
			yield break;
		WWW www = new WWW(target.advertisementURL);
		yield return www;
		if (www.error == null && www.texture != null) 
		{
			Texture2D texture = www.texture;
			// The copy is RGB24, which has no alpha channel, so any transparency in the download
			// is dropped.
			Texture2D rgbTex = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, false);
			rgbTex.SetPixels(texture.GetPixels());
			rgbTex.Apply();
			// The sprite covers the full texture with a centre pivot and 100 pixels per unit.
			target.advertisementPicture = Sprite.Create(rgbTex, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100);
			target.advertisementPicture.texture.filterMode = FilterMode.Point;
		}
		else
		{ 
			dbm.advertisementDataList.Remove(target);
		}
	}
};
