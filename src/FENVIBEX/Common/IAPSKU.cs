/*
 * Holds one in-app purchase product identifier per store, serializable so Unity can store and edit
 * it.
 */
using UnityEngine;

namespace FENVIBEX.Common
{
    [System.Serializable]
    public struct IAPSKU
    {
        public string IOS;
        public string AndroidGooglePlay;
        public string AndroidAmazon;
        public string Steam;
    }
}
