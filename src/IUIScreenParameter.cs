/// <summary>
/// What a caller hands to a screen's Show. Each screen that takes one casts it to its own type.
/// </summary>
public interface IUIScreenParameter
{
}
