namespace CU
{
    /// <summary>
    /// The analytics session of the underwater app kept in LocalDataManager.
    /// </summary>
    [System.Serializable]
    public class UserSessionInfoUnderwater
    {
        public int sessionNumber;
        public string lastSessionDate = string.Empty;
    }
}
