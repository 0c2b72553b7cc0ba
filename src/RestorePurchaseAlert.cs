/// <summary>
/// Single-action alert: both buttons close it.
/// </summary>
public class RestorePurchaseAlert : PopupScreen
{
    public override void OnConfirmButtonClick()
    {
        ScreenManager.Hide("RestorePurchaseAlert");
    }

    public override void OnCancelButtonClick()
    {
        OnConfirmButtonClick();
    }
}
