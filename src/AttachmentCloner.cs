using System.Reflection;
using Spine;

/// <summary>
/// Copies a skin attachment so that a cut-off skin can point the copy at another atlas region
/// without changing the original (NPCatlasManager).
/// </summary>
public static class AttachmentCloner
{
	static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

	public static Attachment clone(Attachment attachment)
	{
		return (Attachment)memberwiseClone.Invoke(attachment, null);
	}
}
