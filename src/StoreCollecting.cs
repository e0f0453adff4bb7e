using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using LitJson;

/// <summary>
/// A object want to cache.
/// </summary>
[System.Serializable]
public class StoreEventDynamicInfoObejct {
    /// <summary>
    /// key
    /// </summary>
    public int id;
    /// <summary>
    /// the amount the event is holdding, NOT the event's requirment amount
    /// </summary>
    public int amount;
    /// <summary>
    /// personal finished count
    /// </summary>
    public int personalFinishCount;
    /// <summary>
    /// server finished count
    /// </summary>
    public int serverFinishCount;
    /// <summary>
    /// Event's active/deactive time.
    /// </summary>
    public long activeTime; // In milliseconds
    /// <summary>
    /// LitJson needs a parameterless constructor to build this when reading cached data.
    /// </summary>
    public StoreEventDynamicInfoObejct() { } // Do not delete, for C# LitJson

    public StoreEventDynamicInfoObejct(int id, int amount, int personalFinishCount, int serverFinishCount, long activeTime) {
        this.init(id, amount, personalFinishCount, serverFinishCount, activeTime);
    }

    public StoreEventDynamicInfoObejct(JsonData json) {
        // The server key is "depositId", not "id"; every missing field becomes -1.
        this.init(JsonToValue.Int(json, "depositId", -1), JsonToValue.Int(json, "amount", -1), JsonToValue.Int(json, "personalFinishCount", -1),
            JsonToValue.Int(json, "serverFinishCount", -1), JsonToValue.Long(json, "activeTime", -1L));
    }

    private void init(int id, int amount, int personalFinishCount, int serverFinishCount, long activeTime) {
        this.id = id;
        this.amount = amount;
        this.personalFinishCount = personalFinishCount;
        this.serverFinishCount = serverFinishCount;
        this.activeTime = activeTime;
    }
}

/// <summary>
/// storeEvent's static infomation
/// </summary>
[System.Serializable]
public class StoreEventStaticInfoObject {
    /// <summary>
    /// id
    /// </summary>
    public int id;
    /// <summary>
    /// item group's id
    /// </summary>
    public int groupId;
    /// <summary>
    /// event's sort
    /// </summary>
    public int sort;
    /// <summary>
    /// event's icon to show in event board
    /// </summary>
    public int iconId;
    /// <summary>
    /// event's true id: Normal / Luck/ Event
    /// </summary>
    public string itemId;
    /// <summary>
    /// is recommand one
    /// </summary>
    public bool recommand;
    /// <summary>
    /// start time
    /// </summary>
    public long startTime; // In milliseconds
    /// <summary>
    /// end time
    /// </summary>
    public long endTime; // In milliseconds
    /// <summary>
    /// holdding time
    /// </summary>
    public long holdingTime;
    /// <summary>
    /// lv limit
    /// </summary>
    public int requiredLevel;
    /// <summary>
    /// limit of each player's buying times
    /// </summary>
    public int personalFinishLimit;
    /// <summary>
    /// limit of all server's players' buying times of this event
    /// </summary>
    public int serverFinishLimit;
    /// <summary>
    /// event's type: consume/ pay/ promotion
    /// </summary>
    public int type;
    /// <summary>
    /// the require amount to finish the event
    /// </summary>
    public int[] condictions;
    /// <summary>
    /// gifts acquired after finishing the event
    /// </summary>
    public ItemInfoObject[][] gifts;
    /// <summary>
    /// event's title
    /// </summary>
    public string title;
    /// <summary>
    /// event's subtitle
    /// </summary>
    public string subtitle;
    /// <summary>
    /// event's content
    /// </summary>
    public string desc;
    /// <summary>
    /// event's banner's picture url to load
    /// </summary>
    public string imgURL;
    /// <summary>
    /// getBannerOver is set only after a successful download; getBannering marks that some caller
    /// has already started one.
    /// </summary>
    private bool getBannerOver = false;
    private bool getBannering = false;
    /// <summary>
    /// One sprite per event object, shared by every caller of fetchBannerImageToSprite once loaded.
    /// </summary>
    private Sprite bannerShowOut;

    /// <summary>
    /// The other fields keep C# defaults here, so condictions and gifts stay null and the copy
    /// constructor cannot take such an object.
    /// </summary>
    public StoreEventStaticInfoObject() { this.recommand = false; }

    public StoreEventStaticInfoObject(int id, int groupId, int sort, int iconId, string itemId, bool recommand, long startTime, long endTime,
        long holdingTime, int requiredLevel, int personalFinishLimit, int serverFinishLimit, int type, int[] condictions,
        ItemInfoObject[][] gifts, string title, string subtitle, string desc, string imgURL) {
        this.init(id, groupId, sort, iconId, itemId, recommand, startTime, endTime, holdingTime,
            requiredLevel, personalFinishLimit, serverFinishLimit, type, condictions, gifts, title, subtitle, desc, imgURL);
    }

    public StoreEventStaticInfoObject(JsonData json) {
        ItemInfoObject[][] giftsList;
        // Without "giftsList", gifts becomes one empty tier instead of null, so gifts[0] can still
        // be read.
        if (((IDictionary)json).Contains("giftsList")) {
            giftsList = new ItemInfoObject[json["giftsList"].Count][];
            for (int itemOuter = 0; itemOuter < json["giftsList"].Count; itemOuter++) {
                giftsList[itemOuter] = new ItemInfoObject[json["giftsList"][itemOuter].Count];
                for (int itemInner = 0; itemInner < json["giftsList"][itemOuter].Count; itemInner++) {
                    // Each gift is read from "type" and "amount", with 1f as the third argument
                    // for every entry.
                    giftsList[itemOuter][itemInner] = new ItemInfoObject(JsonToValue.Int(json["giftsList"][itemOuter][itemInner], "type", -1),
                        JsonToValue.Int(json["giftsList"][itemOuter][itemInner], "amount", -1), 1f);
                }
            }
        } else {
            giftsList = new ItemInfoObject[1][];
            giftsList[0] = new ItemInfoObject[0];
        }
        // The banner address is read from "url" into imgURL. A missing "condictions" stays null.
        this.init(JsonToValue.Int(json, "id", -1), JsonToValue.Int(json, "groupId", -1), JsonToValue.Int(json, "sort", -1), JsonToValue.Int(json, "iconId", -1), 
            JsonToValue.String(json, "itemId", string.Empty), JsonToValue.Bool(json, "recommand", false), JsonToValue.Long(json, "startTime", -1L), JsonToValue.Long(json, "endTime", -1L), 
            JsonToValue.Long(json, "holdingTime", -1L), JsonToValue.Int(json, "requiredLevel", -1), JsonToValue.Int(json, "personalFinishLimit", -1), 
            JsonToValue.Int(json, "serverFinishLimit", -1), JsonToValue.Int(json, "type", -1), JsonToValue.IntArray(json, "condictions", null), giftsList, 
            JsonToValue.String(json, "title", string.Empty), JsonToValue.String(json, "subtitle", string.Empty), JsonToValue.String(json, "desc", string.Empty), JsonToValue.String(json, "url", string.Empty));
    }

    /// <summary>
    /// Deep copy: the condictions array and each gift are newly built, so editing the copy leaves
    /// other unchanged. Strings are shared, which is harmless because they are immutable. The
    /// cached banner sprite and load flags are not copied, so the copy downloads its own.
    /// </summary>
    public StoreEventStaticInfoObject(StoreEventStaticInfoObject other) {
        int[] tempConditions = new int[other.condictions.Length];
        for (int i = 0; i < tempConditions.Length; i++) {
            tempConditions[i] = other.condictions[i];
        }
        ItemInfoObject[][] tempGifts = new ItemInfoObject[other.gifts.Length][];
        for (int i = 0; i < other.gifts.Length; i++) {
            tempGifts[i] = new ItemInfoObject[other.gifts[i].Length];
            for (int j = 0; j < other.gifts[i].Length; j++) {
                tempGifts[i][j] = new ItemInfoObject(other.gifts[i][j]);
            }
        }
        this.init(other.id, other.groupId, other.sort, other.iconId, other.itemId, other.recommand, other.startTime, other.endTime,
                other.holdingTime, other.requiredLevel, other.personalFinishLimit, other.serverFinishLimit, other.type, tempConditions,
                tempGifts, other.title, other.subtitle, other.desc, other.imgURL);
    }

    private void init(int id, int groupId, int sort, int iconId, string itemId, bool recommand, long startTime, long endTime,
        long holdingTime, int requiredLevel, int personalFinishLimit, int serverFinishLimit, int type, int[] condictions,
        ItemInfoObject[][] gifts, string title, string subtitle, string desc, string imgURL) {
        this.id = id;
        this.groupId = groupId;
        this.sort = sort;
        this.iconId = iconId;
        this.itemId = itemId;
        this.recommand = recommand;
        this.startTime = startTime;
        this.endTime = endTime;
        this.holdingTime = holdingTime;
        this.requiredLevel = requiredLevel;
        this.personalFinishLimit = personalFinishLimit;
        this.serverFinishLimit = serverFinishLimit;
        this.type = type;
        this.condictions = condictions;
        this.gifts = gifts;
        this.title = title;
        this.subtitle = subtitle;
        this.desc = desc;
        this.imgURL = imgURL;
    }

    /// <summary>
    /// fetch Picture at giving url.
    /// </summary>
    /// <returns>The banner image.</returns>
    /// <param name="sprite">show the image with giving sprite</param>
    public IEnumerator fetchBannerImageToSprite(System.Action<Sprite> sprite) {
        // The caller gets the built-in placeholder banner right away, then the downloaded one if
        // it arrives.
        if (bannerShowOut == null) {
            if (sprite != null) {
                sprite(Resources.Load<Sprite>("UI/StoreDialog/Textures/StoreBanner"));
            }
            // A second caller waits for the first download instead of starting another. If that
            // download fails, getBannerOver never turns true and this loop keeps waiting.
            if (getBannering) {
                while (!getBannerOver) {
                    yield return null;
                }
                // This check guards against a null sprite reaching the callback.
                if (sprite != null && bannerShowOut != null) {
                    sprite(bannerShowOut);
                }
                yield break;
            }
        } else {
            if (sprite != null) {
                sprite(bannerShowOut);
            }
            yield break;
        }

        // This runs only for the first caller, when nothing is cached and no download is running.
        WWW www = new WWW(imgURL);
        while (!www.isDone) {
            // The flag is set inside the loop, so a download that finishes before the first check
            // never sets it.
            getBannering = true;
            yield return null;
        }
        if (www.error == null && www.texture != null) {
            // The pixels are copied into a new RGB24 texture without mipmaps, so any alpha is
            // dropped.
            Texture2D tt = new Texture2D(www.texture.width, www.texture.height, TextureFormat.RGB24, false);
            tt.SetPixels(www.texture.GetPixels());
            tt.Apply();
            // Pivot at the centre, 100 pixels per unit; the rect covers the whole image.
            bannerShowOut = Sprite.Create(tt, new Rect(0, 0, tt.width, tt.height), new Vector2(0.5f, 0.5f), 100f);
            bannerShowOut.texture.filterMode = FilterMode.Point;
            if (sprite != null) {
                sprite(bannerShowOut);
            }
            getBannerOver = true;
            tt = null;
            // Frees assets nothing references anymore, such as leftovers from the download.
            Resources.UnloadUnusedAssets();
        }
    }
}
