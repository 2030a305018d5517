namespace CR.Constants
{
    /// <summary>
    /// The app build's store: links to other games open the Amazon store when it installed the app.
    /// </summary>
    public static class App
    {
        public static bool kIsAmazonPlatform
        {
            get { return ELLEDEX.Constants.Store.IsAmazonPlatform; }
        }
    }
}
