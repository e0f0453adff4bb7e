/*
 * Keeps the player's friend lists and share info from server JSON, and supplies profile pictures
 * by URL. Pictures are cached as FBimage entries in two lists. One is filled ahead of time from
 * the friend list and the user's own photo; the other is filled by ad-hoc requests. Each new entry
 * also joins waiteToLoadImageList, which one coroutine downloads in order, one entry at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SocialHub : MonoBehaviour
{
	public List<FriendInfoObject> myFriendList = new List<FriendInfoObject>();

	public List<FriendInfoObject> recommendList = new List<FriendInfoObject>();

	public List<FriendInfoObject> searchResult = new List<FriendInfoObject>();

	public int gameFriendsUpperLimit = 50;

	/// <summary>
	/// Counts the myFriendList entries whose fbFriend flag is false; setMyFriendList rebuilds it.
	/// </summary>
	public int gameFriendsNum;

	public List<FBInfoObject> fbInvitedFriendList = new List<FBInfoObject>();

	private List<FBShareInfoObject> fbShareInfoList = new List<FBShareInfoObject>();

	private List<FBimage> fbImageCache = new List<FBimage>();

	private List<FBimage> myFriendFBImageCache = new List<FBimage>();

	/// <summary>
	/// The first entry in this list is the one loading now; a load is started only when an add
	/// makes the count 1.
	/// </summary>
	private List<FBimage> waiteToLoadImageList = new List<FBimage>();

	private const int cacheSize = 10;

	private Sprite fbImagePreset;

	/// <summary>
	/// Must be called before getFBimage, which hands out this preset picture until the real one
	/// arrives.
	/// </summary>
	public void initialize()
	{
		fbImagePreset = Resources.Load<Sprite>("UI/General/Textures/FBImagePreset");
	}

	public void setFriendListRecommendList(LitJson.JsonData data)
	{
		recommendList.Clear();
		addFriends(data, "friendList", recommendList);
	}

	public void setFriendListSearchResult(LitJson.JsonData data)
	{
		searchResult.Clear();
		searchResult.Add(new FriendInfoObject(data));
	}

	public void setMyFriendList(LitJson.JsonData data)
	{
		myFriendList.Clear();
		gameFriendsNum = 0;
		addFriends(data, "friendList", myFriendList);
		setFriendListFBImage();
	}

	private void addFriends(LitJson.JsonData data, string key, List<FriendInfoObject> target)
	{
		// A missing key adds nothing. Example: three entries with fbFriend true, false, false add
		// three friends and raise gameFriendsNum by 2, when the target is myFriendList.
		if (((IDictionary)data).Contains(key))
		{
			for (int i = 0; i < data[key].Count; i++)
			{
				target.Add(new FriendInfoObject(data[key][i]));
				if (target == myFriendList && !(bool)data[key][i]["fbFriend"])
				{
					gameFriendsNum++;
				}
			}
		}
	}

	public void cleanFBInfo()
	{
		fbInvitedFriendList.Clear();
	}

	public void setUserFBInfo(FBInfoObject info)
	{
		createFBImage(info.photoURL);
	}

	public void setFBFriend(List<FBInfoObject> fbList)
	{
		fbInvitedFriendList.Clear();
		fbInvitedFriendList.AddRange(fbList);
	}

	public void getFBimage(string fbImageURL, Action<Sprite> setSprite)
	{
		// The preset is shown at once, even when the URL is new or still loading.
		setSprite(fbImagePreset);
		if (haveFBImageInCache(fbImageURL))
		{
			// The friend-list cache is searched first. A finished entry hands over its sprite; a
			// failed load leaves the preset. An unfinished entry keeps the callback until
			// getSprite runs.
			FBimage fBimage = myFriendFBImageCache.Find((FBimage x) => x.fbImageURL == fbImageURL);
			if (fBimage != null)
			{
				if (fBimage.isGetImage)
				{
					if (fBimage.img != null)
					{
						setSprite(fBimage.img);
					}
				}
				else
				{
					fBimage.fbImageSpriteSetting += setSprite;
				}
				return;
			}
			fBimage = fbImageCache.Find((FBimage x) => x.fbImageURL == fbImageURL);
			if (fBimage != null)
			{
				if (fBimage.isGetImage)
				{
					if (fBimage.img != null)
					{
						setSprite(fBimage.img);
					}
				}
				else
				{
					fBimage.fbImageSpriteSetting += setSprite;
				}
				return;
			}
		}
		FBimage fBimage2 = new FBimage(fbImageURL);
		fBimage2.fbImageSpriteSetting += setSprite;
		fbImageCache.Add(fBimage2);
		waiteToLoadImageList.Add(fBimage2);
		// A count of 1 means no download is running, so one is started here; otherwise the running
		// coroutine reaches this entry later.
		if (waiteToLoadImageList.Count == 1)
		{
			StartCoroutine(fbImageObjectLoadingImage(fBimage2));
		}
	}

	private bool haveFBImageInCache(string fbImageURL)
	{
		return myFriendFBImageCache.Find((FBimage x) => x.fbImageURL == fbImageURL) != null || fbImageCache.Find((FBimage x) => x.fbImageURL == fbImageURL) != null;
	}

	private void setFriendListFBImage()
	{
		for (int i = 0; i < myFriendList.Count; i++)
		{
			FriendInfoObject friendInfoObject = myFriendList[i];
			// Only https URLs are loaded ahead of time, and createFBImage also skips repeats.
			if (friendInfoObject.fbImageURL.Contains("https://"))
			{
				createFBImage(friendInfoObject.fbImageURL);
			}
		}
	}

	private void createFBImage(string fbImageURL)
	{
		if (!fbImageURL.Contains("https://"))
		{
			return;
		}
		if (myFriendFBImageCache.Find((FBimage x) => x.fbImageURL == fbImageURL) == null)
		{
			FBimage fBimage = new FBimage(fbImageURL);
			myFriendFBImageCache.Add(fBimage);
			waiteToLoadImageList.Add(fBimage);
			if (waiteToLoadImageList.Count == 1)
			{
				StartCoroutine(fbImageObjectLoadingImage(fBimage));
			}
		}
	}

	private IEnumerator fbImageObjectLoadingImage(FBimage fbImg)
	{
		WWW www = new WWW(fbImg.fbImageURL);
		while (!www.isDone)
		{
			yield return null;
		}
		// The entry is marked done even on error, which leaves img null so later requests keep the
		// preset.
		fbImg.isGetImage = true;
		Texture2D texture = (www.error == null) ? www.texture : null;
		if (texture != null)
		{
			Texture2D texture2D = new Texture2D(texture.width, texture.height, TextureFormat.RGB24, false);
			texture2D.SetPixels(texture.GetPixels());
			texture2D.Apply();
			fbImg.img = Sprite.Create(texture, new Rect(0f, 0f, texture2D.width, texture2D.height), new Vector2(0.5f, 0.5f), 32f);
			fbImg.img.texture.filterMode = FilterMode.Point;
			fbImg.getSprite(fbImg.img);
			Destroy(texture2D);
			texture2D = null;
		}
		www = null;
		// The finished entry leaves the front of the queue, and the next front entry is loaded by
		// a nested coroutine, so downloads run one at a time in queue order.
		waiteToLoadImageList.Remove(fbImg);
		if (waiteToLoadImageList.Count != 0)
		{
			yield return StartCoroutine(fbImageObjectLoadingImage(waiteToLoadImageList[0]));
		}
	}

	public void setFBShareInfo(LitJson.JsonData data)
	{
		string key = "fBShareInfo";
		// Without the key, the earlier share info stays unchanged.
		if (((IDictionary)data).Contains(key))
		{
			fbShareInfoList.Clear();
			for (int i = 0; i < data[key].Count; i++)
			{
				fbShareInfoList.Add(new FBShareInfoObject(data[key][i]));
			}
		}
	}

	public bool checkLinkedFB()
	{
		// Expects a share entry of type 2. An amount above 0 means linked, and setLinkFB sets it
		// to 1.
		FBShareInfoObject fBShareInfoObject = fbShareInfoList.Find((FBShareInfoObject x) => x.type == 2);
		if (fBShareInfoObject.amount > 0)
		{
			return true;
		}
		return false;
	}

	public void setLinkFB()
	{
		FBShareInfoObject fBShareInfoObject = fbShareInfoList.Find((FBShareInfoObject x) => x.type == 2);
		fBShareInfoObject.amount = 1;
	}

	public int useMemberIdGetShowId(int id)
	{
		FriendInfoObject friendInfoObject = myFriendList.Find((FriendInfoObject x) => x.memberId == id);
		return friendInfoObject.showId;
	}

	public bool checkMemberIdIsFriend(int id)
	{
		FriendInfoObject friendInfoObject = myFriendList.Find((FriendInfoObject x) => x.memberId == id);
		return friendInfoObject != null;
	}

	public FriendInfoObject useShowIdGetFriend(int id)
	{
		FriendInfoObject result = myFriendList.Find((FriendInfoObject x) => x.showId == id);
		return result;
	}

	public string useShowIDGetFbImage(int id)
	{
		FriendInfoObject friendInfoObject = myFriendList.Find((FriendInfoObject x) => x.showId == id);
		return friendInfoObject.fbImageURL;
	}

	public void updateSendCloverTime(long[] friendIDs)
	{
		for (int i = 0; i < friendIDs.Length; i++)
		{
			// friendIDs hold showId values; each matching friend gets DatabaseManager.now as its
			// last send time.
			myFriendList.Find((FriendInfoObject x) => x.showId == friendIDs[i]).lastSendCloverTime = DatabaseManager.now;
		}
	}

	public void updateAskCloverTime(long[] friendIDs)
	{
		for (int i = 0; i < friendIDs.Length; i++)
		{
			myFriendList.Find((FriendInfoObject x) => x.showId == friendIDs[i]).lastAskCloverTime = DatabaseManager.now;
		}
	}

	/// <summary>
	/// A cache entry for one picture URL. img holds the loaded sprite, isGetImage marks the
	/// download finished, and the event gathers the callbacks waiting for it.
	/// </summary>
	private class FBimage
	{
		public string fbImageURL;

		public Sprite img;

		public bool isGetImage;

		public FBimage(string fbImageURL)
		{
			this.fbImageURL = fbImageURL;
		}

		public event Action<Sprite> fbImageSpriteSetting;

		public void getSprite(Sprite fbImage)
		{
			if (this.fbImageSpriteSetting == null || fbImage == null)
			{
				return;
			}
			// The list is copied so that handlers can be removed during the loop. Each handler is
			// called once with the sprite and then unsubscribed. A handler is skipped if its
			// target compares equal to null, as a destroyed Unity object does.
			List<Delegate> list = new List<Delegate>(this.fbImageSpriteSetting.GetInvocationList());
			for (int i = 0; i < list.Count; i++)
			{
				Action<Sprite> action = (Action<Sprite>)list[i];
				if (!list[i].Target.Equals(null))
				{
					action(fbImage);
				}
				this.fbImageSpriteSetting -= action;
			}
			list.Clear();
			list = null;
		}
	}
}
