/// <summary>
/// Single-action alert: both buttons close it.
/// </summary>
public class NoConnectionAlert : PopupScreen
{
    public override void OnConfirmButtonClick()
    {
        ScreenManager.Hide("NoConnectionAlert");
    }

    public override void OnCancelButtonClick()
    {
        OnConfirmButtonClick();
    }
}
