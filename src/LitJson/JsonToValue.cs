using System;
using System.Collections;
using System.Collections.Generic;

namespace LitJson
{
	public static class JsonToValue
	{
		/// <summary>
		/// returns raw string from json object
		/// </summary>
		/// <returns>The raw.</returns>
		/// <param name="json">JSON.</param>
		/// <param name="key">Key.</param>
		public static JsonData Raw(this JsonData json, string key)
		{
			// Unlike the other readers this does not check IsObject first, so json must already be
			// an object; a missing key gives an empty JsonData, not null.
			if (((IDictionary)json).Contains(key))
			{
				return json[key];
			}
			else
			{
				return new JsonData();
			}
		}
		/// <summary>
		/// get boolean from key
		/// </summary>
		/// <returns><c>true</c>, if bool was gotten, <c>false</c> otherwise.</returns>
		/// <param name="json">JSON.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		public static bool Bool(this JsonData json, string key, bool defaultValue = false)
		{
			if (!json.IsObject)
				return defaultValue;
			
			bool result;

			if (((IDictionary)json).Contains(key))
			{
				try
				{
					// The value is converted through its text form, so a JSON string such as
					// "true" parses as well as a real boolean.
					result = Convert.ToBoolean(json[key].ToString());
				}
				catch (FormatException)
				{
					result = defaultValue;
				}
			}
			else
			{
				result = defaultValue;
			}

			return result;

		}

		/// <summary>
		/// get int by key
		/// </summary>
		/// <returns>The int.</returns>
		/// <param name="json">JSON.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		public static int Int(this JsonData json, string key, int defaultValue = -1)
		{
			if (!json.IsObject)
				return defaultValue;
			
			int result;

			if (((IDictionary)json).Contains(key))
			{
				try
				{
					// Text that parses but is out of Int32 range throws OverflowException, which
					// this catch does not handle.
					result = Convert.ToInt32(json[key].ToString());
				}
				catch (FormatException)
				{
					result = defaultValue;
				}
			}
			else
			{
				result = defaultValue;
			}

			return result;

		}

		/// <summary>
		/// gets long by key
		/// </summary>
		/// <returns>The long.</returns>
		/// <param name="json">JSON.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		public static long Long(this JsonData json, string key, long defaultValue = -1)
		{
			if (!json.IsObject)
				return defaultValue;
			
			long result;
			
			if (((IDictionary)json).Contains(key))
			{
				try
				{
					result = Convert.ToInt64(json[key].ToString());
				}
				catch (FormatException)
				{
					result = defaultValue;
				}
			}
			else
			{
				result = defaultValue;
			}
			
			return result;
			
		}



		/// <summary>
		/// gets float by key
		/// </summary>
		/// <returns>The float.</returns>
		/// <param name="json">JSON.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		public static float Float(this JsonData json, string key, float defaultValue = -1)
		{
			if (!json.IsObject)
				return defaultValue;
			
			float result;
			
			if (((IDictionary)json).Contains(key))
			{
				try
				{
					// Convert.ToSingle reads the text using the current culture, so the decimal
					// separator it expects follows that culture.
					result = Convert.ToSingle(json[key].ToString());
				}
				catch (FormatException)
				{
					result = defaultValue;
				}
			}
			else
			{
				result = defaultValue;
			}
			
			return result;
			
		}

		/// <summary>
		/// gets string by key
		/// </summary>
		/// <returns>The string.</returns>
		/// <param name="json">JSON.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		public static string String(this JsonData json, string key, string defaultValue = "")
		{
			if (!json.IsObject)
				return defaultValue;
			
			string result;
			
			if (((IDictionary)json).Contains(key))
			{
				try
				{
					// For a present key the text form of the stored value is returned whatever its
					// type, so a number comes back as its digits.
					result = json[key].ToString();
				}
				catch (FormatException)
				{
					result = defaultValue;
				}
			}
			else
			{
				result = defaultValue;
			}
			
			return result;
			
		}


		/// <summary>
		/// gets a pre configured int array when passed only json. work with primitives
		/// </summary>
		/// <returns>The int array.</returns>
		/// <param name="json">JSON.</param>
		public static int[] IntArray(this JsonData json, int[] defaultValue = null)	{

			// An array is built only when json itself is a list; anything else yields the default,
			// or a new empty array when none is given.
			if (!json.IsArray)
				return defaultValue == null? new int[]{} : defaultValue;

			int[] array = new int[json.Count];
			for (int i = 0; i < json.Count; i++)
				array[i] = (int)json[i];
				
			return array;
		}

		/// <summary>
		/// gets a modified list of int from json via key
		/// </summary>
		/// <returns>The int array.</returns>
		/// <param name="json">JSON.</param>
		/// <param name="key">Key.</param>
		public static int[] IntArray(this JsonData json, string key, int[] defaultValue = null)
		{
			if (!json.IsObject)
				return defaultValue == null? new int[]{} : defaultValue;

			int[] array; 

			// The key must hold a list; a present key with a single value falls through to the
			// default.
			if (((IDictionary)json).Contains(key) && json[key].IsArray)
			{
				array = new int[json[key].Count];

				for (int i = 0; i < json[key].Count; i++)
					array[i] = (int)json[key][i];
			}
			else
			{
				// The caller's default array is returned itself, not copied, so changes to the
				// result change it.
				array = defaultValue == null? new int[]{} : defaultValue;
			}
			return array;
		}

		/// <summary>
		/// return float array from json with key
		/// </summary>
		/// <returns>The float array.</returns>
		/// <param name="json">JSON.</param>
		/// <param name="key">Key.</param>
		/// <param name="defaultValue">Default value.</param>
		public static float[] FloatArray(this JsonData json, string key, float[] defaultValue = null)
		{
			if (!json.IsObject)
				return defaultValue == null? new float[]{} : defaultValue;
			
			float[] array; 
			
			if (((IDictionary)json).Contains(key) && json[key].IsArray)
			{
				array = new float[json[key].Count];
				
				for (int i = 0; i < json[key].Count; i++)
					array[i] = Convert.ToSingle(json[key][i].ToString());
			}
			else
			{
				array = defaultValue == null? new float[]{} : defaultValue;
			}
			return array;
		}

		/// <summary>
		/// gets a modified list of string from json via key
		/// </summary>
		/// <returns>The string array.</returns>
		/// <param name="json">JSON.</param>
		/// <param name="key">Key.</param>
		public static string[] StringArray(this JsonData json, string key, string[] defaultValue = null)
		{
			if (!json.IsObject)
				return defaultValue == null? new string[]{} : defaultValue;

			string[] array; 

			if (((IDictionary)json).Contains(key) && json[key].IsArray)
			{
				array = new string[json[key].Count];

				for (int i = 0; i < json[key].Count; i++)
					array[i] = json[key][i].ToString();
			}
			else
			{
				array = defaultValue == null? new string[]{} : defaultValue;
			}
			return array;
		}
	
	}
}
