/*
 * Validates and sanitises player text and makes and checks serial numbers. The censored-word
 * pattern is read from a Resources text asset on first use and matched case-insensitively. Serial
 * numbers are 15 random characters followed by a check letter from checkDigit, which isValidForSN
 * recomputes.
 */
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

public class WordFilter{
	private static Regex _regex = null;
	private static Regex emoji = new Regex(@"\p{Cs}");
	private static Regex validSN = new Regex("^[A-Za-z0-9]+$");

	private static Regex regex{
		get{
			if(_regex == null){ initialize(); }
			return _regex;
		}
	}

	public static void initialize(){
		//the default culture system may not work with Regex.IsMatch, used IgnoreCase Option instead.
		_regex = new Regex(Resources.Load<TextAsset>("Locale/CensoredWords").text, RegexOptions.IgnoreCase);
	}


	public static bool isValid(string raw){
		return !regex.Match(raw).Success;
	}

	/// <summary>
	/// Accepts only non-empty ASCII alphanumerics, compared in upper case, so lowercase serials
	/// from createSerialNumbers still pass.
	/// </summary>
	public static bool isValidForSN(string rawDigit){
		if (WordFilter.validSN.Match(rawDigit).Success) {
			rawDigit = rawDigit.ToUpper ();
			string raw = rawDigit.Substring (0, rawDigit.Length - 1);
			char cd = rawDigit [rawDigit.Length - 1];
			return cd == checkDigit(raw);
		}
		return false;
	}

	public static string apply(string raw){
		raw = raw.Replace ("<", "＜");
		raw = raw.Replace (">", "＞");
		// \p{Cs} matches single UTF-16 surrogate units, so each half of an emoji's pair gets its
		// own marker.
		raw = WordFilter.emoji.Replace (raw, "＜emoji＞");
		raw = regex.Replace(raw, "***");
		return raw;
	}

	public static char checkDigit(string rawDigit){
		rawDigit = rawDigit.Trim ().ToUpper ();
		int sum = 0 ;
		int d = 10;
		int zero = (int)('0');
		// Walks from the rightmost character, weighting even positions from the right differently
		// from odd ones.
		for (int i = 0; i < rawDigit.Length; i++) {
			char c = rawDigit[rawDigit.Length - 1 - i];
			int value = c - zero;
			int tmp;
			if(i%2 ==0){
				tmp = 2*value*(value/5)*9;
			}
			else
				tmp = value;
			sum += tmp;
		}
		sum = Mathf.Abs(sum) + d;
		// Sum is positive here, so the result is 'A' to 'J'; e.g. sum 23 becomes 33, (10 - 3) % 10
		// = 7, giving 'H'.
		char code = (char)((d - sum % d) % d + (int)('A'));
		return code;
	}

	public static string createSerialNumbers(){
		string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
		int snLength = 16;
		var res = new System.Text.StringBuilder();
		using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider()) {
			byte[] buf = new byte[1];
			// With 62 characters the limit is 248; rejecting bytes 248 to 255 makes every
			// character equally likely.
			int limit = 256 - 256 % chars.Length;
			for (int i = 0; i < snLength - 1; i++) {
				do {
					rng.GetBytes(buf);
				} while (buf[0] >= limit);
				int index = buf[0] % chars.Length;
				char c = chars[index];
				res.Append(c);
			}
		}
		return res.ToString() + checkDigit(res.ToString()).ToString();
	}
}
