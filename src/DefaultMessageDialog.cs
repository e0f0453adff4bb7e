/// <summary>
/// A plain message dialog's answers, as the system dialogs report them (SystemDialogButtonID).
/// </summary>
public class DefaultMessageDialog : UIDialog
{
	public enum Confirm
	{
		No = 0,
		Yes = 1,
	}
}
