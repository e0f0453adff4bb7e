/*
 * Runs in-game chat over IRC as three tabs: the current general channel, the player's country
 * channel and the guild channel. Each tab has a ChatLog at index 0, 1 or 2 and its own
 * notification trigger. initialize must run before connect or Update, because the logs, the
 * channel names and the login name all come from the DatabaseManager it stores. Update polls the
 * client every frame, counts down the reconnect timer and posts buffered user counts. Incoming
 * text is decoded by ChatTemplate.unwarp and filtered before it is logged; outgoing text is packed
 * by ChatTemplate.warp.
 */
using UnityEngine;
using System;
using yIRC;


public class ChatRoom : MonoBehaviour, IrcClient.IListConsumer<ChannelInfo> {
	public ChatRoom() {
	}


	// 連線資訊
	////////////////////////////////
	public string server {
		get;
		set;
	}

	public int port {
		get;
		set;
	}


	/// <summary>
	/// Fallback channel names. guildChannelName is compared against defaultGuild to decide whether
	/// the guild channel is joined, sent to or left at all.
	/// </summary>
	const string defaultCountry = "#unknownCountry";
	const string defaultGuild = "#unknownGuild";


	/// <summary>
	/// Gives "Unknown" without a database or with a negative id, otherwise "Dino" plus the id (id
	/// 42 gives "Dino42"). connect passes it as nick, user name and real name.
	/// </summary>
	private string username {
		get {
			if (dbManager == null || dbManager.id < 0) {
				return "Unknown";
			}

			return "Dino" + dbManager.id.ToString();
		}
	}

	/// <summary>
	/// Only country values 1, 2 and 3 get their own channel; any other value shares defaultCountry,
	/// which connect still joins.
	/// </summary>
	public string countryChannelName {
		get {
			if (dbManager==null) {
				return defaultCountry;
			}


			switch ( dbManager.userInfo.country ) {
			case 1:
				return "#fireTooth";
			case 2:
				return "#thornTail";
			case 3:
				return "#windTalon";
			default:
				return defaultCountry;
			}

		}
	}

	/// <summary>
	/// A guild with a non-negative id maps to "#" plus its initials, so initials "ABC" give "#ABC".
	/// </summary>
	public string guildChannelName {
		get {
			if (dbManager==null) {
				return defaultGuild;
			}
			if (dbManager.guildSummary==null) {
				return defaultGuild;
			}
			if (dbManager.guildSummary.id<0) {
				return defaultGuild;
			}

			return "#"+dbManager.guildSummary.initials;
		}
	}

	public bool isConnected {
		get {
			return (irc!=null && irc.IsConnected);
		}
	}



	public string lastMessage {
		get;
		private set;
	}


	private DatabaseManager dbManager;

	public bool silent;


	public bool hideJoinLeaveMessage ;
	public bool hideNewDinoMessage ;
	public bool hideHocEnhanceMessage ;


	public string currentChannel;
	private IrcClient irc;
	/// <summary>
	/// connect sets this to checkConnectionPeriod on every call, so Update calls connect(false)
	/// every 180 seconds. That call returns early while the link is up, which makes it a periodic
	/// check. resetTimer can shorten the wait.
	/// </summary>
	private float connectionTimer = -1;
	// 檢查空檔的時候連線 , -1 表示已經連線成功或是 手動斷線 不該有空檔


	public ChatLog[] chatLog = new ChatLog[3];
	/// <summary>
	/// Fires for a message on any tab; the three triggers below fire only for their own tab.
	/// </summary>
	public CoroutineUtility.Trigger newMessageArrived = new CoroutineUtility.Trigger() ;

	public CoroutineUtility.Trigger generalMessageNotification = new CoroutineUtility.Trigger() ;
	public CoroutineUtility.Trigger countryMessageNotification = new CoroutineUtility.Trigger() ;
	public CoroutineUtility.Trigger guildMessageNotification = new CoroutineUtility.Trigger() ;


	// user list(NAMES)
	private float[] nameCmdTimer = new float[] {-1,-1,-1};
	/// <summary>
	/// Per-tab user totals. They are summed over several NAMES replies and posted by Update once
	/// that tab's nameCmdTimer runs out, then zeroed only by joinChannel.
	/// </summary>
	private int[] nameCnt = new int[3] ;
	private const float checkConnectionPeriod = 3*60 ; // 三分鐘確定一次連線狀態
	/// <summary>
	/// Seconds of quiet after the last NAMES reply before the total is posted.
	/// </summary>
	private const float nameCmdTimeout = 3 ;



	/// <summary>
	/// Sets state only and opens no connection. A stored channel is kept only if it starts with
	/// "#CH" and has six characters: "#CH012" stays, while "#CH12" or "#lobby" becomes "#CH000".
	/// </summary>
	public void initialize(DatabaseManager dbManager)
	{
		this.dbManager = dbManager;

		currentChannel = dbManager.preferredChannelName;
		if (currentChannel.StartsWith("#CH")==false || currentChannel.Length!=6)
		{
			currentChannel = "#CH000";
		}


		silent = dbManager.silentChat;

		hideJoinLeaveMessage = dbManager.hideJoinLeaveMessage;
		hideNewDinoMessage = dbManager.hideNewDinoMessage;
		hideHocEnhanceMessage = dbManager.hideHocEnhanceMessage;



		chatLog[0] = new ChatLog(50,"<p>");
		chatLog[1] = new ChatLog(50,"<p>");
		chatLog[2] = new ChatLog(50,"<p>");

		lastMessage = string.Empty ;
		newMessageArrived.reset();

		generalMessageNotification.reset();
		countryMessageNotification.reset();
		guildMessageNotification.reset();

	}



	void Update()
	{
		// A timer at -1 or 0 is idle. Only a positive value counts down, so connect(false) fires
		// once, when it crosses zero.
		if (connectionTimer>0)
		{
			connectionTimer -= Time.deltaTime;
			if (connectionTimer<=0) //auto reconnect
			{
				connect(false);
			}
		}

		if (isConnected)
		{
			irc.ListenOnce(false);
		}


		// The three blocks differ only by tab index. A timer that ends at or below zero stays
		// there, so each burst of NAMES replies posts one line.
		if (nameCmdTimer[0]>0)
		{
			nameCmdTimer[0] -= Time.deltaTime;

			if (nameCmdTimer[0]<=0)
			{
				// The count is packed and unpacked locally with encrypt false. warp gives
				// "raw:template:[4,<own name>,<count>]", and unwarp strips "raw:" and formats the
				// count from param[1].
				string str = ChatTemplate.unwarp(ChatTemplate.warp(ChatTemplate.Type.channelNames,false,new string[] {nameCnt[0].ToString()})).message;
				chatLog[0].add(str);

				generalMessageNotification.turnOn();
			}
		}
		if (nameCmdTimer[1]>0)
		{
			nameCmdTimer[1] -= Time.deltaTime;

			if (nameCmdTimer[1]<=0)
			{
				string str = ChatTemplate.unwarp(ChatTemplate.warp(ChatTemplate.Type.channelNames,false,new string[] {nameCnt[1].ToString()})).message;
				chatLog[1].add(str);

				countryMessageNotification.turnOn();
			}
		}
		if (nameCmdTimer[2]>0)
		{
			nameCmdTimer[2] -= Time.deltaTime;

			if (nameCmdTimer[2]<=0)
			{
				string str = ChatTemplate.unwarp(ChatTemplate.warp(ChatTemplate.Type.channelNames,false,new string[] {nameCnt[2].ToString()})).message;
				chatLog[2].add(str);

				guildMessageNotification.turnOn();

			}
		}


	}

	/// <summary>
	/// Schedules the next connect(false) t seconds from now; the default is 17.
	/// </summary>
	public void resetTimer( float t = 17 )
	{
		connectionTimer = t;
	}




	/// <summary>
	/// The channel-list consumer callbacks are empty, so any channel list the client delivers after
	/// registration is discarded.
	/// </summary>
	public void Add(ChannelInfo entry)
	{
	}


	public void Clear()
	{
	}


	public void Finished()
	{
	}



	////////////////////////////////


	public void connect(bool forceReconnect)
	{
		// Set before anything can fail, so a failed attempt below is retried after
		// checkConnectionPeriod.
		connectionTimer = checkConnectionPeriod ;


		// Without forceReconnect a live connection is kept as it is. With it, the old client is
		// disconnected and then replaced.
		if (isConnected)
		{
			if (forceReconnect)
			{
				irc.Disconnect();
			}
			else
			{
				return;
			}
		}


		// A new client is built on each attempt, and the handlers are attached to that new
		// instance.
		irc = new IrcClient();
		irc.Encoding = System.Text.Encoding.UTF8;
		irc.SendDelay = 200 ;
		irc.ActiveChannelSyncing = true ;


		irc.OnError += new ErrorEventHandler(onError);
		irc.OnRawMessage += new IrcEventHandler(onRawMessage);
		irc.OnNames += new NamesEventHandler(onNames);




		irc.RegisterChannelListConsumer(this);


		// On either exception the method returns with no channels joined; the timer set above
		// schedules the retry.
		try {
			irc.Connect(server,port) ;

			irc.Login(username, username, 0, username);
		}
		catch(ConnectionException ex) {
			Debug.LogWarning(ex.Message) ;
			return ;
		}
		catch(Exception ex) {
			Debug.LogWarning(ex.Message) ;
			return ;
		}


		// 加入頻道
		////////////////////////////
		this.joinChannel( currentChannel );
		// The country channel is joined even under the fallback name, but the guild channel only
		// when the player has a guild.
		this.joinChannel( countryChannelName );
		if (guildChannelName!=defaultGuild)
		{
			this.joinChannel( guildChannelName );
		}

	}






	private void onError(object sender, ErrorEventArgs e)
	{
		Debug.LogWarning("ChatRoom: "+e.ErrorMessage);
	}

	/// <summary>
	/// Each reply adds UserList.Length-1 to the matching tab and restarts its three-second timer.
	/// Replies for any other channel are ignored.
	/// </summary>
	private void onNames(object sender, NamesEventArgs e)
	{
		if (e.Data.Channel==currentChannel)
		{
			nameCnt[0] += e.UserList.Length-1;
			nameCmdTimer[0] = nameCmdTimeout ; // 停三秒 (因為一次會收到好幾個 NAMES, 下面 buffer 住 )
		}
		else if (e.Data.Channel==countryChannelName)
		{
			nameCnt[1] += e.UserList.Length-1;
			nameCmdTimer[1] = nameCmdTimeout ;
		}
		else if (e.Data.Channel==guildChannelName)
		{
			nameCnt[2] += e.UserList.Length-1;
			nameCmdTimer[2] = nameCmdTimeout ;
		}
	}



	/// <summary>
	/// Messages without a channel, or not of type ChannelMessage, get the label "server". They pass
	/// the filter below only if some tab name equals "server"; the filter drops anything from a
	/// channel that is not one of the three tabs.
	/// </summary>
	private void onRawMessage(object sender, IrcEventArgs e)
	{


		string ch ;
		if ( String.IsNullOrEmpty( e.Data.Channel ) || e.Data.Type!=ReceiveType.ChannelMessage )
		{
			ch = "server";
		}
		else
		{
			ch = e.Data.Channel ;
		}



		if (ch!=currentChannel && ch!=countryChannelName && ch!=guildChannelName)
		{
			return ;
		}


		// Decoding happens before the hide checks because the message type is only known after
		// unwarp.
		ChatTemplate ct = ChatTemplate.unwarp(e.Data.Message);


		if (ct.type==ChatTemplate.Type.joinChannel ||
		    ct.type==ChatTemplate.Type.leaveChannel )
		{
			if (hideJoinLeaveMessage)
			{
				return ;
			}
		}
		if (ct.type==ChatTemplate.Type.IgotAdino)
		{
			if (hideNewDinoMessage)
			{
				return ;
			}
		}
		if (ct.type==ChatTemplate.Type.hocAssist || ct.type==ChatTemplate.Type.hocAssistLvUp )
		{
			if (hideHocEnhanceMessage)
			{
				return ;
			}
		}


		// An empty or null result is dropped. That covers a decrypt that yields nothing and a
		// template type that assmbleTemplate does not know, because it returns string.Empty.
		if (!String.IsNullOrEmpty(ct.message))
		{

			lastMessage = ct.message ;



			if (ch == currentChannel)
			{
				chatLog[0].add(lastMessage);
				generalMessageNotification.turnOn();
			}
			else if (ch == countryChannelName)
			{
				chatLog[1].add(lastMessage);
				countryMessageNotification.turnOn();
			}
			else if (ch == guildChannelName)
			{
				chatLog[2].add(lastMessage);
				guildMessageNotification.turnOn();
			}

			newMessageArrived.turnOn();
		}

	}






	/// <summary>
	/// Returns false if not connected or if Join throws. The length test runs first, so any
	/// six-character name, such as "#CH007", becomes currentChannel, resets the general count and
	/// logs there. Only other names are checked against the country and guild names. Unless silent,
	/// a joinChannel template announcing the player is sent to the channel.
	/// </summary>
	public bool joinChannel( string newChannelName )
	{
		if (isConnected==false)
		{
			return false;
		}

		try {
			irc.Join(newChannelName);
		}
		catch(ConnectionException ex) {
			Debug.LogWarning(ex.Message);
			return false ;
		}
		catch(Exception ex) {
			Debug.LogWarning(ex.Message);
			return false ;
		}


		if (newChannelName.Length==6) // 大頻道 #CHxxx
		{
			currentChannel = newChannelName;
			nameCnt[0]=0 ; // 對話欄名單清空
			chatLog[0].add(string.Format(dbManager.localeString("dialogs","chat","joinChannel"),newChannelName));
		}
		else if (newChannelName==countryChannelName)
		{
			nameCnt[1]=0 ;
			chatLog[1].add(string.Format(dbManager.localeString("dialogs","chat","joinChannel"),newChannelName));
		}
		else if (newChannelName==guildChannelName)
		{
			nameCnt[2]=0 ;
			chatLog[2].add(string.Format(dbManager.localeString("dialogs","chat","joinChannel"),newChannelName));
		}

		if (!silent)
		{
			irc.SendMessage(SendType.Message, newChannelName, ChatTemplate.warp(ChatTemplate.Type.joinChannel, true));
		}

		return true;
	}



	/// <summary>
	/// The leave announcement is sent before Part, while the client is still in the channel.
	/// </summary>
	public void leaveChannel( string oldChannelName )
	{
		if (isConnected==false)
		{
			return;
		}


		if (!silent)
		{
			irc.SendMessage(SendType.Message, oldChannelName, ChatTemplate.warp(ChatTemplate.Type.leaveChannel, true));
		}
		irc.Part(oldChannelName);
	}


	// user message
	public void sendMessage( int[] ch , string message )
	{
		// Each entry in ch must be 0, 1 or 2, because it indexes chatLog directly. The text is
		// echoed into each listed log before sending, so tab 2 gets the echo even when there is no
		// guild channel and nothing is sent.
		if (isConnected==false)
		{
			return;
		}


		// The filtered text is used both for the local echo and for the outgoing message.
		message = WordFilter.apply( message ) ;


		for (int i=0 ; i<ch.Length ; ++i)
		{
			chatLog[ch[i]].add("<color=#FFEBA6FF>> </color>"+message);



			if ( ch[i]==0 ) // 一般
			{
				irc.SendMessage( SendType.Message , currentChannel , ChatTemplate.warp(message,true) );
			}
			else if (ch[i]==1) // 本country
			{
				irc.SendMessage( SendType.Message , countryChannelName , ChatTemplate.warp(message,true) );
			}
			else if (ch[i]==2) // 公會
			{
				if (guildChannelName!=defaultGuild)
				{
					irc.SendMessage( SendType.Message , guildChannelName , ChatTemplate.warp(message,true) );
				}
			}
		}
	}

	public void sendMessage( int[] ch , ChatTemplate.Type cannedMessageType , params string[] param)
	{
		if (isConnected==false)
		{
			return;
		}


		// Packed and encrypted once, then the same string goes to every listed tab. Unlike the
		// plain-text overload, this one adds nothing to the local logs.
		string message = ChatTemplate.warp(cannedMessageType,true,param) ; // encrypt

		for (int i=0 ; i<ch.Length ; ++i)
		{
			if ( ch[i]==0 ) // 一般
			{
				irc.SendMessage( SendType.Message , currentChannel , message );
			}
			else if (ch[i]==1) // 本country
			{
				irc.SendMessage( SendType.Message , countryChannelName , message );
			}
			else if (ch[i]==2) // 公會
			{
				if (guildChannelName!=defaultGuild)
				{
					irc.SendMessage( SendType.Message , guildChannelName , message );
				}
			}
		}
	}


	////////////////////////////////


	private void OnApplicationQuit() {

		// Announces leaving and parts each channel before the connection is closed, so the leave
		// messages can still be sent.
		if (isConnected)
		{
			leaveChannel(currentChannel);
			leaveChannel(countryChannelName);
			if (guildChannelName!=defaultGuild)
			{
				leaveChannel(guildChannelName);
			}

			irc.Disconnect();
		}
	}




	/// <summary>
	/// Joins first, then posts a joinBand template with the player's name to the guild tab.
	/// </summary>
	public void joinGuild()
	{
		if (isConnected==false)
		{
			return;
		}


		if (guildChannelName==defaultGuild)
		{
			return;
		}

		joinChannel(guildChannelName);
		sendMessage(new int[] {2}, ChatTemplate.Type.joinBand, new string[]{dbManager.userInfo.name});
	}

	public void quitGuild()
	{
		if (isConnected==false)
		{
			return;
		}

		if (guildChannelName==defaultGuild)
		{
			return;
		}

		// Announces before leaving, which is the reverse of joinGuild, so the message goes out
		// while the client is still in the channel.
		sendMessage(new int[] {2}, ChatTemplate.Type.quitBand, new string[]{dbManager.userInfo.name});
		leaveChannel(guildChannelName);
	}







}


/// <summary>
/// The decoded form of a chat line: unwarp fills type and the display message, and the static warp
/// overloads build the strings sent on the wire.
/// </summary>
public class ChatTemplate{
	public Type type ;
	public string message ;

	/// <summary>
	/// Prefixes for the wire format. Encrypted strings carry no prefix, and unwarp decrypts
	/// anything that does not start with rawPrefix.
	/// </summary>
	const string templatePrefix = "template:" ;
	const string multiLangPrefix = "multi-lang:" ;
	const string rawPrefix = "raw:" ;


	private static DatabaseManager _dbm;
	/// <summary>
	/// Fetched lazily on first use and cached for all later calls.
	/// </summary>
	public static DatabaseManager dbm
	{
		get
		{
			if (_dbm == null)
			{
				_dbm = DatabaseManager.getRuntime();
			}
			return _dbm;
		}
	}


	/// <summary>
	/// Filters the text and prepends the sender name in colour. It then either encrypts the result
	/// or marks it with "raw:", which tells unwarp to skip decryption.
	/// </summary>
	public static string warp(string message , bool encrypt) { // rich text

		message = WordFilter.apply(message) ;

		message = "[<color=#2CD600FF>"+ dbm.userInfo.name +"</color>]: "+message;

		if (encrypt)
		{
			message = DBCommandBase.encrypt(message); // 用在防止 PaserDialog 把可能是指令的話 亂解析
		}
		else
		{
			message = rawPrefix + message ;
		}

		return message ;
	}


	/// <summary>
	/// Builds a JSON array of the numeric type, the sender's name and then the parameters. For
	/// example, joinBand with "Rex" sent by Rex gives "template:[5,\"Rex\",\"Rex\"]" before it is
	/// encrypted or prefixed.
	/// </summary>
	public static string warp(Type type, bool encrypt, params string[] param) {
		LitJson.JsonData json = new LitJson.JsonData();
		json.Add((int)type);
		json.Add(dbm.userInfo.name);
		foreach (string word in param)
			json.Add(word);
		string str = templatePrefix + json.ToJson();

		if (encrypt)
		{
			str = DBCommandBase.encrypt(str); // 用在防止 PaserDialog 把可能是指令的話 亂解析
		}
		else
		{
			str = rawPrefix + str ;
		}

		return str ;
	}

	/// <summary>
	/// Text with the "raw:" prefix is read as-is, and all other text is decrypted first. An empty
	/// result leaves type at its default and message null. Templates are formatted from their JSON,
	/// multi-lang text is read by dbm.locale, and any other text becomes a plain line with an HH:mm
	/// timestamp and type raw.
	/// </summary>
	public static ChatTemplate unwarp(string message) {
		// take incoming message and output into message to be shown on screen

		ChatTemplate ret = new ChatTemplate();

		if (message.StartsWith(rawPrefix))
		{ // server to client
			message = message.Substring(rawPrefix.Length);
		}
		else
		{ // player to player
			message = DBCommandBase.decrypt( message , true);
		}

		if (string.IsNullOrEmpty(message))
		{
			ret.message = null ;

		}
		else if (message.StartsWith(templatePrefix))
		{
			LitJson.JsonData json = LitJson.JsonMapper.ToObject(message.Substring(templatePrefix.Length));

			ret.message = assmbleTemplate(json);
			ret.type = (Type)((int)json[0]) ;

		}
		else if (message.StartsWith(multiLangPrefix))
		{
			LitJson.JsonData json = LitJson.JsonMapper.ToObject(message.Substring(multiLangPrefix.Length));
			ret.message = LitJson.JsonToValue.String(json,dbm.locale,string.Empty);
			ret.type = Type.multiLanguage;

		}
		else // 一般對話
		{
			ret.message = "[<color=#FFFFFF80>"+DateTime.Now.ToString("HH:mm")+"</color>] "+message ;
			ret.type = Type.raw ;
		}

		return ret ;
	}







	/// <summary>
	/// param holds the array elements after the type, so param[0] is always the sender.
	/// channelNames therefore reads its count from param[1]. IgotAdino and both hoc types localize
	/// a dino name from a parameter. Types without a case log a warning and return string.Empty.
	/// </summary>
	private static string assmbleTemplate(LitJson.JsonData json) {
		Type theType = (Type)((int)json[0]);

		string[] param = new string[json.Count - 1];
		for (int i = 1; i < json.Count; i++)
			param[i - 1] = json[i].ToString();

		string output = string.Empty;
		switch (theType)
		{
			case Type.IgotAdino:
				// Content: "player:{0}/got/dino:{1}", Parameter: 0: username, 1: dino name
				output = string.Format(dbm.localeString("chatTemplate", theType.ToString()), param[0], dbm.localeString("dinos", param[1], "name"));
				break;
			case Type.joinChannel:
			case Type.leaveChannel:
				// Parameter: 0: username
				output = string.Format(dbm.localeString("chatTemplate", theType.ToString()), param[0]);
				break;
			case Type.channelNames:
				output = string.Format(dbm.localeString("chatTemplate", theType.ToString()), param[1]);
				break;
			case Type.hocAssist:
			case Type.hocAssistLvUp:
				output = string.Format(dbm.localeString("chatTemplate", theType.ToString()), param[0], param[1], dbm.localeString("dinos", param[2], "name"));
				break;
			default:	// undefined type
				Debug.LogWarning("ChatTemplate: unknown template '" + theType.ToString() + "'");
				break;
		}
		return output;
	}


	/// <summary>
	/// The numeric values travel in the template JSON: IgotAdino is 1 through hocAssistLvUp at 8,
	/// with raw at 100 and multiLanguage at 101. Reordering members changes how templates already
	/// sent are decoded.
	/// </summary>
	public enum Type {
		IgotAdino=1,
		joinChannel, // eg. player join band
		leaveChannel, //eg. player left band
		channelNames,
		joinBand,
		quitBand,
		hocAssist,
		hocAssistLvUp,
		raw = 100,
		multiLanguage
	}
}
