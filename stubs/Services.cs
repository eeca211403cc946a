// Stand-ins for the services that are not here: the ad networks, the sign-in service and the game server.
// They only record what the game asked of them; none of them calls the game on its own.
using System;

public class AndroidAdMobController
{
    public bool adsLoaded;
    public void LoadAds()
    {
        adsLoaded = true;
    }
}

public class SlotsServerRequest : UnityEngine.MonoBehaviour
{
}

namespace UnityEngine.Advertisements
{
    public class UnityAdsExample
    {
        // the ad network would call this with the points that the player earned
        public Action<int> PointsCallback;
    }
}

namespace playgames
{
    public class GameManager
    {
        public bool authenticated;
        public void Authenticate()
        {
            authenticated = true;
        }
    }
}
