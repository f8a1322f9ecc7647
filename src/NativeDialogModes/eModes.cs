namespace NativeDialogModes
{
	/// <summary>
	/// Enummerates supported dialog modes.
	/// </summary>
	public enum eModes
	{
		/// <summary>
		/// Dialog mode selected on Android.
		/// </summary>
		WEBVIEW_DIALOG_MODE,

		FAST_APP_SWITCH_SHARE_DIALOG
	}
}
