/*
 * Static event hub for ad activity. Each public delegate field is one event, and its Send method
 * invokes that field only when it has subscribers, passing on the location or availability flag.
 * Subscribers attach with += on the fields, and because the fields are public, any code can also
 * assign or clear them.
 */
using System;

namespace Core.Events
{
    public static class AdEvents
    {
        public static Action AdStartedShow;
        /// <summary>
        /// The string is the location given to SendAdShownEvent, passed to subscribers unchanged.
        /// </summary>
        public static Action<string> AdShown;
        /// <summary>
        /// The bool is the availability flag given to SendAdsAvailableEvent; the two other
        /// availability events carry theirs the same way.
        /// </summary>
        public static Action<bool> AdsAvailable;
        public static Action<bool> InterstitialAdAvailability;
        public static Action<string> InterstitialAdShown;
        public static Action<bool> RewardAdAvailability;
        public static Action<string> RewardAdShown;
        public static Action PlayableAdShown;
        public static Action CrossPromotionAdStartedShow;
        public static Action<string> CrossPromotionAdShown;

        public static void SendAdStartedShowEvent()
        {
            // The null check is needed because invoking a delegate with no subscribers throws
            // NullReferenceException; with none attached, every Send method in this class does
            // nothing.
            if (AdStartedShow != null)
            {
                AdStartedShow();
            }
        }

        public static void SendAdShownEvent(string location)
        {
            if (AdShown != null)
            {
                AdShown(location);
            }
        }

        public static void SendAdsAvailableEvent(bool available)
        {
            if (AdsAvailable != null)
            {
                AdsAvailable(available);
            }
        }

        public static void SendInterstitialAdAvailabilityEvent(bool available)
        {
            if (InterstitialAdAvailability != null)
            {
                InterstitialAdAvailability(available);
            }
        }

        public static void SendInterstitialAdShownEvent(string location)
        {
            if (InterstitialAdShown != null)
            {
                InterstitialAdShown(location);
            }
        }

        public static void SendRewardAdAvailabilityEvent(bool available)
        {
            if (RewardAdAvailability != null)
            {
                RewardAdAvailability(available);
            }
        }

        public static void SendRewardAdShownEvent(string location)
        {
            if (RewardAdShown != null)
            {
                RewardAdShown(location);
            }
        }

        public static void SendPlayableAdShownEvent()
        {
            if (PlayableAdShown != null)
            {
                PlayableAdShown();
            }
        }

        public static void SendCrossPromotionAdStartedShowEvent()
        {
            if (CrossPromotionAdStartedShow != null)
            {
                CrossPromotionAdStartedShow();
            }
        }

        public static void SendCrossPromotionAdShownEvent(string location)
        {
            if (CrossPromotionAdShown != null)
            {
                CrossPromotionAdShown(location);
            }
        }
    }
}
