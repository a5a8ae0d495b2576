/*
 * Button sets, button labels and results for a message box dialog.
 */
namespace OzQuake
{
	public enum MessageBoxButton
	{
		OK,
		OKCancel,
		YesNo,
		YesNoCancel
	}

	public enum MessageBoxButtonText
	{
		Ok,
		Cancel,
		Yes,
		No
	}

	public enum MessageBoxResult
	{
		None,
		OK,
		Cancel,
		Yes,
		No
	}

}
