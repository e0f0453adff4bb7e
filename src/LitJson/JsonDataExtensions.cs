using LitJson;

/// <summary>
/// JsonData.Contains(key), as the game calls it, over the package's ContainsKey. In the global
/// namespace, since some callers have no LitJson using.
/// </summary>
public static class JsonDataExtensions
{
	/// <summary>
	/// true if json is an object that holds key
	/// </summary>
	public static bool Contains(this JsonData json, string key)
	{
		return json.ContainsKey(key);
	}
}
