using UnityEngine;
using LitJson;



/// <summary>
/// Advertisement info object.
/// </summary>
[System.Serializable]
public class AdvertisementInfoObject
{
	public int id;
	public int advertisementPortal;
	public string advertisementURL;
	public Sprite advertisementPicture;
	public long advertisementStartTime;
	public long advertisementEndTime;

	/// <summary>
	/// Initializes a new instance of the <see cref="AdvertisementInfoObject"/> class.
	/// </summary>
	public AdvertisementInfoObject()
	{

	}//constructor

	/// <summary>
	/// Initializes a new instance of the <see cref="AdvertisementInfoObject"/> class.
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="advertisementPoral">Portal.</param>
	/// <param name="advertisementURL">URL.</param>
	/// <param name="advertisementStartTime">Start time.</param>
	/// <param name="advertisementEndTime">End time.</param>
	public AdvertisementInfoObject( int id, int advertisementPoral, string advertisementURL, long advertisementStartTime, long advertisementEndTime )
	{
		init( id, advertisementPoral, advertisementURL, advertisementStartTime, advertisementEndTime );
	}//method

	/// <summary>
	/// Initializes a new instance of the <see cref="AdvertisementInfoObject"/> class.
	/// </summary>
	public AdvertisementInfoObject( JsonData json )
	{
		// The JSON keys differ from the field names: "action" fills advertisementPortal and "url"
		// fills advertisementURL.
		init(
			json.Int( "id", -1 ),
			json.Int( "action", -1 ),
			json.String( "url", string.Empty ),
			json.Long( "startTime", -1 ),
			json.Long( "endTime", -1 )
			);
	}//constructor

	/// <summary>
	/// advertisementPicture is never set here and stays null until something else assigns it.
	/// </summary>
	private void init( int id, int advertisementPortal, string advertisementURL, long advertisementStartTime, long advertisementEndTime )
	{
		this.id = id;
		this.advertisementPortal = advertisementPortal;
		this.advertisementURL = advertisementURL;
		this.advertisementStartTime = advertisementStartTime;
		this.advertisementEndTime = advertisementEndTime;
	}//method

}//class
