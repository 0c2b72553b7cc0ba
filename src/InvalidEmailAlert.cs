/*
 * Invalid e-mail popup: confirm hides it, and cancel does nothing.
 */
using UnityEngine;

public class InvalidEmailAlert : PopupScreen
{
    public InvalidEmailAlert() { }

	public override void OnConfirmButtonClick ()
    {
        ScreenManager.Hide("InvalidEmailAlert");
    }

    public override void OnCancelButtonClick ()
    {

    }
}
