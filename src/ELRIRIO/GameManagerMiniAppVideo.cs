using ELLEDEX.IAP;

namespace ELRIRIO
{
    /// <summary>
    /// The mini TV's own manager: runs the coroutines of tiles that are hidden, and says whether the
    /// user has the full version (saving videos and the Downloaded tab are for premium users only).
    /// </summary>
    public class GameManagerMiniAppVideo : Singleton<GameManagerMiniAppVideo>
    {
        /// <summary>
        /// The type of user that IAPManager gets from the app's purchase handler. Until the store has
        /// a handler nothing can have been bought, so the user is not premium.
        /// </summary>
        public static bool IsPremiumUser()
        {
            if (Singleton<IAPManager>.Instance == null || Singleton<IAPManager>.Instance.IAPHandler == null)
            {
                return false;
            }

            return IAPManager.IsPremiumUser();
        }
    }
}
