/// <summary>
/// Loading screen with no behavior beyond what UIScreen provides.
/// </summary>
public class LoadingScreen : UIScreen
{
    public LoadingScreen() { }
}
