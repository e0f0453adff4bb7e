using UnityEngine;
using System;
using System.Text;

/// <summary>
/// A text on a TextMesh, with the game's time and layout helpers.
/// </summary>
public class UILabel : UIComponent {

	private TextMesh _textMesh;
	public TextMesh textMesh {
		get {
			if (_textMesh == null) {
				_textMesh = GetComponent<TextMesh>();
			}
			return _textMesh;
		}
	}

	public string text {
		get {
			return (textMesh != null) ? textMesh.text : string.Empty;
		}
		set {
			if (textMesh != null) {
				textMesh.text = value;
			}
		}
	}

	/// <summary>
	/// Sets the text through the TextMeshEx beside the TextMesh when there is one, so tags and
	/// wrapping are handled; otherwise the same as text.
	/// </summary>
	public string textEx {
		get {
			TextMeshEx ex = GetComponent<TextMeshEx>();
			return (ex != null) ? ex.text : text;
		}
		set {
			TextMeshEx ex = GetComponent<TextMeshEx>();
			if (ex != null) {
				ex.setText(value);
			} else {
				text = value;
			}
		}
	}

	public override Color color {
		get {
			return (textMesh != null) ? textMesh.color : Color.white;
		}
		set {
			if (textMesh != null) {
				textMesh.color = value;
			}
		}
	}

	#region Time strings
	/// <summary>
	/// Time left, in milliseconds, as "hh:mm:ss", with the days in front when there are any:
	/// 90061000 gives "1d 01:01:01". Negative times give "00:00:00".
	/// </summary>
	public static string getTimeLeftString(long milliseconds) {
		long seconds = Math.Max(0L, milliseconds / 1000L);
		long days = seconds / 86400L;
		long hours = (seconds / 3600L) % 24L;
		long minutes = (seconds / 60L) % 60L;
		long secs = seconds % 60L;

		string hms = hours.ToString("00") + ":" + minutes.ToString("00") + ":" + secs.ToString("00");
		return (days > 0) ? days + "d " + hms : hms;
	}

	/// <summary>
	/// Time gone by, in milliseconds, in its largest whole unit: "5m", "3h", "2d"; under a minute
	/// gives "1m".
	/// </summary>
	public static string getTimePastString(long milliseconds) {
		long minutes = Math.Max(0L, milliseconds / 60000L);
		if (minutes < 60L) {
			return Math.Max(1L, minutes) + "m";
		}
		long hours = minutes / 60L;
		if (hours < 24L) {
			return hours + "h";
		}
		return (hours / 24L) + "d";
	}

	/// <summary>
	/// A duration, in milliseconds, in the units named by format ("D", "H", "M", "S" in any
	/// mix); the largest unit named takes the larger ones, zero parts are left out. Example:
	/// 5400000 with "HM" gives "1h 30m", 90000000 with "HM" gives "25h".
	/// </summary>
	public static string getTimeCostString(long milliseconds, string format = "HMS") {
		string units = "DHMS";
		long[] sizes = { 86400L, 3600L, 60L, 1L };
		string[] names = { "d", "h", "m", "s" };
		string upper = format.ToUpper();

		long rest = Math.Max(0L, milliseconds / 1000L);
		StringBuilder result = new StringBuilder();
		string smallest = null;
		for (int i = 0; i < units.Length; ++i) {
			if (upper.IndexOf(units[i]) < 0) continue;

			smallest = names[i];
			long value = rest / sizes[i];
			rest -= value * sizes[i];
			if (value > 0) {
				if (result.Length > 0) result.Append(' ');
				result.Append(value).Append(names[i]);
			}
		}

		if (result.Length == 0) {
			return "0" + (smallest ?? "s");
		}
		return result.ToString();
	}

	/// <summary>
	/// A UTC time shown in the device's time zone with the zone's offset: "05/12 04:00 (UTC+8)"
	/// with the date, "04:00 (UTC+8)" without.
	/// </summary>
	public static string getLocalTimeZone(DateTime utcTime, bool withDate) {
		DateTime local = DateTime.SpecifyKind(utcTime, DateTimeKind.Utc).ToLocalTime();
		TimeSpan offset = TimeZoneInfo.Local.GetUtcOffset(local);

		string zone = "UTC" + (offset < TimeSpan.Zero ? "-" : "+") + Math.Abs(offset.Hours);
		if (offset.Minutes != 0) {
			zone += ":" + Math.Abs(offset.Minutes).ToString("00");
		}

		string time = local.ToString(withDate ? "MM/dd HH:mm" : "HH:mm");
		return time + " (" + zone + ")";
	}
	#endregion

	#region Number strings
	/// <summary>
	/// The unit letter for a number: "G" from a billion, "M" from a million, "K" from a thousand,
	/// else "1".
	/// </summary>
	public static string getMagnitudeOrder(long value) {
		long size = Math.Abs(value);
		if (size >= 1000000000L) return "G";
		if (size >= 1000000L) return "M";
		if (size >= 1000L) return "K";
		return "1";
	}

	/// <summary>
	/// The number in the unit order names, cut (not rounded) to one decimal, with the unit letter:
	/// 123456 in "K" gives "123.4K", 2000000 in "M" gives "2M". Order "1" gives the plain number.
	/// </summary>
	public static string getGMK1formatedNumber(long value, string order) {
		long unit;
		switch (order) {
		case "G": unit = 1000000000L; break;
		case "M": unit = 1000000L; break;
		case "K": unit = 1000L; break;
		default: return value.ToString();
		}

		long tenths = value * 10L / unit;
		string number = (tenths / 10L).ToString();
		if (tenths % 10L != 0) {
			number += "." + Math.Abs(tenths % 10L);
		}
		return number + order;
	}
	#endregion

	/// <summary>
	/// Lays the icon and the label side by side, gap apart (0.08 unless given), the pair centred on
	/// center in x and y; both take center's z.
	/// </summary>
	public static void centerWithIcon(UIIcon icon, UILabel label, Vector3 center, float gap = 0.08f) {
		Bounds iconBounds = icon.spriteRenderer != null ? icon.spriteRenderer.bounds : new Bounds(icon.transform.position, Vector3.zero);
		Bounds labelBounds = label.renderer != null ? label.renderer.bounds : new Bounds(label.transform.position, Vector3.zero);

		float iconWidth = iconBounds.size.x;
		float labelWidth = labelBounds.size.x;
		float left = center.x - (iconWidth + gap + labelWidth) / 2f;

		moveBoundsTo(icon.transform, iconBounds, new Vector3(left + iconWidth / 2f, center.y, center.z));
		moveBoundsTo(label.transform, labelBounds, new Vector3(left + iconWidth + gap + labelWidth / 2f, center.y, center.z));
	}

	/// <summary>
	/// Moves t so that the middle of its bounds lands on x and y; z is set directly.
	/// </summary>
	static void moveBoundsTo(Transform t, Bounds bounds, Vector3 target) {
		Vector3 position = t.position;
		position.x += target.x - bounds.center.x;
		position.y += target.y - bounds.center.y;
		position.z = target.z;
		t.position = position;
	}
}
