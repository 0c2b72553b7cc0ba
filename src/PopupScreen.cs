/// <summary>
/// A screen that opens over the current one, with a confirm and a cancel button.
/// </summary>
public abstract class PopupScreen : UIScreen
{
    public abstract void OnConfirmButtonClick();

    public abstract void OnCancelButtonClick();
}
