using ELLEDEX;

/// <summary>
/// Base of the parents' area panel.
/// </summary>
public class ForParentsBase : CanvasTools
{
    /// <summary>
    /// Opens the studio's web page (asked from behind the parents' calculator).
    /// </summary>
    public void OpenPritanexWebpage()
    {
        UIManager.OpenURL(Constants.RemoteUrls.pritanexUrl);
    }
}
