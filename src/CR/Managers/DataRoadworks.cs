namespace CR.Managers
{
    /// <summary>
    /// The Roadworks app's data manager, started by GameManagerCR under itself; nothing in the code
    /// reads from it yet.
    /// </summary>
    public class DataRoadworks : Singleton<DataRoadworks>
    {
    }
}
