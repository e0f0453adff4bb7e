/*
 * Wraps one server reply. The text is decrypted, parsed as JSON with LitJson, and split into a
 * success flag, a numeric type with message, and a data payload. A "now" field also updates the
 * clock offset in DatabaseManager. A second constructor builds a response locally from given
 * values, with an empty raw string.
 */
using UnityEngine;
using System;
using System.Collections;

public class ResponseType
{
	/// <summary>
	/// Codes read from responseType.type, grouped by hundreds. 998 is also set by the client itself
	/// when a reply cannot be parsed.
	/// </summary>
	public enum ErrorType
	{
		memberIDfailed			= 100,
        differentLoginHash		= 101,
        loginAgain				= 102,
        memberIsPvPing			= 103,
		versionError			= 104,
		sessionFail				= 105,
        
        checkDataFailed			= 200,
        houseIsDamaged			= 201,

        startPvPfailed			= 300,
        endPvPfailed			= 301,
        alreadyRevenged			= 302,
        opponentIsOnline		= 303,
        opponentIsPvPing        = 304,
        opponentIsProtected     = 305,
        opponentIsBlessed       = 306,

        exchangeCodeInvalid     = 402,
        exchangeCodeUsed        = 403,
        exchangeCodeOverUsed    = 404,

        leGameRepeatedOrder     = 501,
        leGameItemNotFound      = 502,
        leGameMemberIDnotFound  = 503,
        leGameFBShareInfoFail   = 600,
        notHocMember            = 800,
        hocAssistedRanOut       = 801,
        hocNoDino               = 802,
        notInHoc                = 803,
        hocSoulLvMax            = 804,
        systemError				= 998,
        timeout					= 999,
        maintenance             = 1000,
	}

	public ResponseType(DatabaseManager dbm, string jsonStr)
	{
		// raw keeps the decrypted, trimmed text, not the text as received.
		jsonStr = DBCommandBase.decrypt(jsonStr.Trim(), false);
		this.raw = jsonStr;
		LitJson.JsonData res;
		try {
			res = LitJson.JsonMapper.ToObject(jsonStr);
		} catch (LitJson.JsonException) {
			this.isSuccess = false;
			this.type = 998;
			this.message = dbm.localeString("connection", "systemError");
			this.data = null;
			return;
		}
        
		// A missing isSuccess field counts as failure.
		this.isSuccess = LitJson.JsonToValue.Bool(res, "isSuccess", false);
		if (((IDictionary)res).Contains("now")) {
			long now = LitJson.JsonToValue.Long(res, "now", -1);
			// With now = 5000 and a local epoch time of 4000 ms, timeDiff becomes 1000, so the
			// server is treated as 1000 ms ahead.
			DatabaseManager.timeDiff = now - (long)(DateTime.UtcNow - DatabaseManager.Jan1st1970).TotalMilliseconds;
		}
        
		// Without responseType, type stays 0 and message stays null, the auto-property defaults.
		if (((IDictionary)res).Contains("responseType")) {
			this.type = LitJson.JsonToValue.Int(res["responseType"], "type", -1);
			this.message = LitJson.JsonToValue.String(res["responseType"], "message", string.Empty);
		}

		// data is null when the reply has no data field, so callers that index it must check for
		// null first.
		this.data = ((IDictionary)res).Contains("data") ? res["data"] : null;
	}
    
    public ResponseType(bool isSuccess, int type, string message, LitJson.JsonData data)
    {
        this.raw = string.Empty;
        this.isSuccess = isSuccess;
        this.type = type;
        this.message = message;
        this.data = data;
    }

    public string raw { get; private set; }
	public bool isSuccess { get; private set; }
	public int type { get; private set; }
    public string message { get; private set; }
	public LitJson.JsonData data { get; private set; }
}
