/// <summary>
/// Maps the current time, DatabaseManager.now, onto four altar phases. Before startTime is
/// Upcoming. From startTime up to endTime is Processing. From endTime up to endTime + accountTime
/// is Accounting. After endTime + accountTime is Finished. Every predicate and left-time getter
/// first re-reads the three times from the guild altar info, so a changed schedule takes effect on
/// the next check. init picks the starting phase. Each check...Transition method switches only to
/// the phases it tests, and this includes moving back if the schedule shifts.
/// </summary>
public class AltarFSMSystem : FSMSystem
{
	/// <summary>
	/// 資料庫管理
	/// </summary>
	private DatabaseManager dbManager;
	/// <summary>
	/// These values are compared with DatabaseManager.now and subtracted from it, so they share its
	/// unit. The dialog converts the left times as milliseconds.
	/// </summary>
	private long startTime;
	private long endTime;
	/// <summary>
	/// This is the length of the accounting phase after endTime, so accounting ends at endTime +
	/// accountTime.
	/// </summary>
	private long accountTime;

	public AltarFSMSystem()
	{
		dbManager = DatabaseManager.getRuntime();
	}

	/// <summary>
	/// 取得祭壇時間
	/// </summary>
	public void getAltarTime()
	{
		startTime = dbManager.guildStaticAltarDevoteInfo.startTime;
		endTime = dbManager.guildStaticAltarDevoteInfo.endTime;
		accountTime = dbManager.guildStaticAltarDevoteInfo.accountTime;
	}

	/// <summary>
	/// 初始化狀態
	/// </summary>
	public void init()
	{
		// The dialog's show() calls this so the machine starts in the phase matching the current
		// time.
		if (isUpcomingHour()) {
			switchState(FSMStateID.Upcoming);
		} else if (isProcessingHour()) {
			switchState(FSMStateID.Processing);
		} else if (isAccountingHour()) {
			switchState(FSMStateID.OnAccounting);
		} else if (isFinishedHour()) {
			switchState(FSMStateID.OnFinished);
		}
	}

	/// <summary>
	/// 預定狀態轉換條件
	/// </summary>
	public void checkUpcomingTransition()
	{
		// From Upcoming the machine can jump straight to Finished. This skips Processing and
		// Accounting when both windows have already passed between checks.
		if (isProcessingHour()) {
			switchState(FSMStateID.Processing);
		} else if (isFinishedHour()) {
			switchState(FSMStateID.OnFinished);
		}
	}

	/// <summary>
	/// 處理狀態轉換條件
	/// </summary>
	public void checkProcessingTransition()
	{
		if (isAccountingHour()) {
			switchState(FSMStateID.OnAccounting);
		} else if (isUpcomingHour()) {
			switchState(FSMStateID.Upcoming);
		}
	}

	/// <summary>
	/// 盤查狀態轉換條件
	/// </summary>
	public void checkAccountingTransition()
	{
		if (isFinishedHour()) {
			switchState(FSMStateID.OnFinished);
		} else if (isProcessingHour()) {
			switchState(FSMStateID.Processing);
		}
	}

	/// <summary>
	/// 結束狀態轉換條件
	/// </summary>
	public void checkFinishedTransition()
	{
		if (isUpcomingHour()) {
			switchState(FSMStateID.Upcoming);
		} else if (isAccountingHour()) {
			switchState(FSMStateID.OnAccounting);
		}
	}

	/// <summary>
	/// 檢查是否為預定狀態時段
	/// </summary>
	/// <returns></returns>
	public bool isUpcomingHour()
	{
		getAltarTime();
		return DatabaseManager.now < startTime;
	}

	/// <summary>
	/// 檢查是否為處理狀態時段
	/// </summary>
	/// <returns></returns>
	public bool isProcessingHour()
	{
		getAltarTime();
		return (startTime <= DatabaseManager.now && DatabaseManager.now < endTime);
	}

	/// <summary>
	/// 檢查是否為結果狀態時段
	/// </summary>
	/// <returns></returns>
	public bool isFinishedHour()
	{
		getAltarTime();
		return DatabaseManager.now > (endTime + accountTime);
	}

	/// <summary>
	/// 檢查是否為盤查狀態時段
	/// </summary>
	/// <returns></returns>
	public bool isAccountingHour()
	{
		getAltarTime();
		// Example with startTime 1000, endTime 5000 and accountTime 600: now 5300 is Accounting
		// and 5700 is Finished.
		return endTime <= DatabaseManager.now && DatabaseManager.now < (endTime + accountTime);
	}

	/// <summary>
	///  取得到預定狀態的剩餘時間
	/// </summary>
	/// <returns></returns>
	public long getUpcomingLeftTime()
	{
		getAltarTime();
		return startTime - DatabaseManager.now;
	}

	/// <summary>
	///  取得到處理狀態的剩餘時間
	/// </summary>
	/// <returns></returns>
	public long getProcessingLeftTime()
	{
		getAltarTime();
		return endTime - DatabaseManager.now;
	}

	/// <summary>
	///  取得到盤查狀態的剩餘時間
	/// </summary>
	/// <returns></returns>
	public long getAccountingLeftTime()
	{
		getAltarTime();
		// This counts down to the end of accounting at endTime + accountTime, not to endTime.
		return endTime + accountTime - DatabaseManager.now;
	}

	/// <summary>
	///  檢查是否為處理狀態時段
	/// </summary>
	/// <returns></returns>
	public static bool checkProcessingHour()
	{
		// This static form reads the times directly, so it needs no instance and leaves the cached
		// fields untouched. It applies the same range test as isProcessingHour.
		long start = DatabaseManager.getRuntime().guildStaticAltarDevoteInfo.startTime;
		long end = DatabaseManager.getRuntime().guildStaticAltarDevoteInfo.endTime;
		return (start <= DatabaseManager.now && DatabaseManager.now < end);
	}
}
