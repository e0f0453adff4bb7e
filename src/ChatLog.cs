using System.Collections.Generic;

/// <summary>
/// The last lines of one chat channel, oldest first; the oldest line goes once there are more
/// than maxLines. ToString joins them with the separator (the text's line break tag).
/// </summary>
public class ChatLog
{
	private int maxLines;
	private string separator;
	private List<string> lines = new List<string>();

	public ChatLog(int maxLines, string separator)
	{
		this.maxLines = maxLines;
		this.separator = separator;
	}

	public void add(string line)
	{
		lines.Add(line);
		while (lines.Count > maxLines)
		{
			lines.RemoveAt(0);
		}
	}

	public override string ToString()
	{
		return string.Join(separator, lines.ToArray());
	}
}
