/*
 * Exit confirmation popup: confirm quits the application, cancel only hides the popup.
 */
using UnityEngine;

public class ExitAlert : PopupScreen
{
    public ExitAlert() { }

	public override void OnConfirmButtonClick ()
    {
        Application.Quit();
    }

    public override void OnCancelButtonClick ()
    {
        ScreenManager.Hide("ExitAlert");
    }
}
