/// <summary>
/// Each character in ACCENTS is replaced by the character at the same index in NO_ACCENTS, so both
/// strings must keep equal length and matching order.
/// </summary>
public class StringUtils {

    private static string ACCENTS = "ÄÅÁÂÀÃäáâàãÉÊËÈéêëèÍÎÏÌíîïìÖÓÔÒÕöóôòõÜÚÛüúûùÇç";
    private static string NO_ACCENTS = "AAAAAAaaaaaEEEEeeeeIIIIiiiiOOOOOoooooUUUuuuuCc";

    public static string RemoveAccents(string text) {
        // Input that is only whitespace also returns an empty string, not the original spaces.
        if (string.IsNullOrEmpty(text.Trim()))
            return string.Empty;
        for (int i = 0; i < StringUtils.ACCENTS.Length; i++) {
            string letter = StringUtils.ACCENTS[i].ToString();
            if (text.Contains(letter))
                text = text.Replace(letter, StringUtils.NO_ACCENTS[i].ToString());
        }
        return text;
    }

    public static bool ContainsAccents(string text) {
        for (int i = 0; i < StringUtils.ACCENTS.Length; i++) {
            // Returns on the first accented letter found.
            if (text.Contains(StringUtils.ACCENTS[i].ToString()))
                return true;
        }
        return false;
    }
}
