/*
 * Coordinates interstitial, banner, rewarded and playable ads from one Unity component. Init
 * creates a provider for each ad kind, initializes them and subscribes to the static provider
 * events. Public show methods store the caller's callback and location, mute audio through
 * OnAdStarted and ask a provider to show. The provider's opened, closed, rewarded and failed
 * events later restore audio, call and clear the stored callback, and post analytics events.
 * Banners reload through a coroutine whose wait doubles after each run, and they are withheld
 * while ads are disabled, banners are off or a free no-ads period runs. Optional delegates let
 * outside code gate interstitials by location and substitute cross-promotion interstitials and
 * banners.
 */
using Core.Analytics;
using Core.Audio;
using Core.Events;
using Core.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Core.Ads
{
    /// <summary>
    /// The provider fields stay null until Init has run InitProviders, so every public method that
    /// reaches a provider needs Init to have run first.
    /// </summary>
    public class AdsManager : MonoSingleton<AdsManager>
    {
        private const string IRONSOURCE_NAME = "IronSource";
        private const string MOPUB_NAME = "MoPub";
        private const string APPONBOARD_NAME = "AppOnBoard";

        /// <summary>
        /// Each slot serves one ad kind; InitProviders sets the matching Deal flag on the provider
        /// in that slot.
        /// </summary>
        private AdsProviderBase m_interstitialAdsProvider;
        private AdsProviderBase m_rewardAdsProvider;
        private AdsProviderBase m_bannerAdsProvider;
        private AdsProviderBase m_playableAdsProvider;

        #region unity

        /// <summary>
        /// TOP is 1, so BOTTOM is 2; SetBannerPosition passes the value unchanged to the banner
        /// provider.
        /// </summary>
        public enum BannerPosition
        {
            TOP = 1,
            BOTTOM
        }

        /// <summary>
        /// Result handed to rewarded and playable callbacks. Skipped comes only from the rewarded
        /// path, through the skip wait or when a new rewarded ad replaces a pending one; a playable
        /// ad closed without a reward reports Failed.
        /// </summary>
        public enum VideoResult
        {
            Failed = 0,
            FailedNoInternet = 1,
            Skipped = 2,
            Finished = 3
        }

        /// <summary>
        /// Required gate for interstitials: while it is unset, TryToShowInterstitial and
        /// CanShowIntersitial both refuse for every location.
        /// </summary>
        public delegate bool CanShowIntersitialAtLocation(string location);

        public delegate bool CanShowCrossPromotionInterisital();

        public delegate bool CanShowCrossPromotionBanner();

        /// <summary>
        /// The show delegate must call closeCallback when the promotion ends; that runs
        /// CrossPromotionFinished, which clears the active flag and calls the caller's onFinish.
        /// </summary>
        public delegate void ShowCrossPromotionInterisital(System.Action closeCallback, string location);

        public delegate void CrossPromotionInterstitialOtherAdsShown();

        public delegate bool IsCrossPromoInterstitialCoolingDown();

        /// <summary>
        /// Both callbacks clear the banner loading flag and call LoadBanner again, so the banner
        /// cycle continues however the cross-promotion banner ends.
        /// </summary>
        public delegate void ShowCrossPromotionBanner(System.Action finishCallback, System.Action failCallback);

        public delegate void DestroyCrossPromotionBanner();

        /// <summary>
        /// Seconds WaitRewardAdSkipped waits after a close without a reward, so a late rewarded
        /// event can still turn the result into Finished.
        /// </summary>
        private const float REWARD_FAILED_WAIT = 2.0f;
        /// <summary>
        /// Fixed delay before reloading an interstitial, and the starting value of the banner
        /// backoff held in m_adReloadTime.
        /// </summary>
        private const float AD_RELOAD_WAIT_TIME = 5.0f;

        /// <summary>
        /// Compared with the error code of show-failed events to report FailedNoInternet instead of
        /// Failed.
        /// </summary>
        private const int ERROR_CODE_NO_INTERNET = 520;

        private AdsProviderBase m_baseProvider;

        /// <summary>
        /// Distinct providers, used to forward enable, disable, pause and consent calls once per
        /// provider.
        /// </summary>
        private List<AdsProviderBase> m_allProviders = new List<AdsProviderBase>();

        /// <summary>
        /// Each callback field holds a caller's pending result handler and is set to null after it
        /// is called, so a later event finds nothing to call.
        /// </summary>
        private Action<VideoResult> m_userRequestedVideoCallback;
        private Action<VideoResult> m_playableAdVideoCallback;
        /// <summary>
        /// Non-null while an interstitial shown through the provider is pending;
        /// TryToShowInterstitial refuses a new show until a close or failure event clears it.
        /// </summary>
        private Action m_interstitialCallback;

        /// <summary>
        /// Audio setting saved by the first OnAdStarted and restored by OnAdFinished.
        /// </summary>
        private bool m_wasAudioEnabled;

        /// <summary>
        /// Keeps OnAdStarted and OnAdFinished paired, so a second start does not save the muted
        /// audio state; WaitLoadBanner also waits while it is true.
        /// </summary>
        private bool m_adStarted;

        /// <summary>
        /// Set on each show attempt that passes the checks and read by later event handlers, so
        /// events always report the most recent location.
        /// </summary>
        private string m_currentInterstitialLocation;

        /// <summary>
        /// The provider may send the rewarded and closed events in either order; whichever arrives
        /// second finds the flag set by the first and reports Finished.
        /// </summary>
        private bool m_rewardAdRewarded;
        private bool m_playableAdRewarded;

        private bool m_rewardAdClosed;

        /// <summary>
        /// True from the start of a cross-promotion interstitial until its close callback runs.
        /// </summary>
        private bool m_crossPromotionInterstitialActive = false;
        private ScreenOrientation m_lastOrientation = ScreenOrientation.Portrait;

        /// <summary>
        /// Cleared only through SetAdsEnabled, which OnPurchasedNoAds calls with false; nothing
        /// here sets it back to true.
        /// </summary>
        private bool m_adsEnabled = true;
        private bool m_bannerAdsEnabled = true;

        /// <summary>
        /// While true, LoadBanner only starts WaitLoadBanner, and each call starts another wait;
        /// the first wait to finish clears the flag.
        /// </summary>
        bool m_firstTimeBannerInit = true;

        #endregion

        private string m_currentAdRewardLocation;
        private string m_currentPlayableAdLocation;

        /// <summary>
        /// Epoch time in milliseconds at which the free no-ads period ends, compared with
        /// Date.GetEpochTimeMills; zero or less means no period.
        /// </summary>
        private long m_freeNoAdsEndTime;

        /// <summary>
        /// Set once a banner load or cross-promotion banner starts and blocks further loads until a
        /// finish, failure, dismiss or DestroyBanner clears it. m_bannerLoaded is set by the loaded
        /// event, and LoadBanner destroys a loaded banner before loading again.
        /// </summary>
        private bool m_bannerLoadingOrShowing;
        private bool m_bannerLoaded;

        /// <summary>
        /// Banner retry delay in seconds: each WaitLoadBanner run doubles it after waiting, and a
        /// successful load resets it. Consecutive failures wait 5, 10, 20, then 40 seconds.
        /// </summary>
        private float m_adReloadTime = AD_RELOAD_WAIT_TIME;

        /// <summary>
        /// Handles kept so the pending coroutine can be stopped: a new rewarded show stops the skip
        /// wait, and a new banner failure stops the tracked retry. The first-time wait started by
        /// LoadBanner is not stored here.
        /// </summary>
        private IEnumerator m_skippedWaitCoroutine;
        private IEnumerator m_waitLoadBannerCoroutine;


        //ads delegates
        private CanShowIntersitialAtLocation m_canShowIntersitialAtLocation;
        private ShowCrossPromotionInterisital m_showCrossPromotionIntersitial;
        private CanShowCrossPromotionInterisital m_canShowCrossPromotionIntersitial;
        private CrossPromotionInterstitialOtherAdsShown m_crossPromotionIntersitialOtherAddShown;
        private IsCrossPromoInterstitialCoolingDown m_isCrossPromotionInterstittialCoolingDown;

        private ShowCrossPromotionBanner m_showCrossPromotionBanner;
        private CanShowCrossPromotionBanner m_canShowCrossPromotionBanner;
        private DestroyCrossPromotionBanner m_destroyCrossPromotionBanner;

        /// <summary>
        /// Passing null makes every interstitial request refuse.
        /// </summary>
        public void SetCanShowIntersitialAtLocationDelegate(CanShowIntersitialAtLocation canShowIntersitialAtLocationDelegate)
        {
            m_canShowIntersitialAtLocation = canShowIntersitialAtLocationDelegate;
        }

        /// <summary>
        /// TryToShowInterstitial calls the can-show and cooldown delegates without a null check, so
        /// both must be non-null; the other-ads-shown delegate is checked before use.
        /// </summary>
        public void SetCrossPromotionInterstialDelegates(ShowCrossPromotionInterisital showCrossPromotionDelegate,
            CanShowCrossPromotionInterisital canShowCrossPromotionInterstitial,
            CrossPromotionInterstitialOtherAdsShown otherAdShown,
            IsCrossPromoInterstitialCoolingDown isCrossPromotionInterstitialCoolingDown
            )
        {
            m_showCrossPromotionIntersitial = showCrossPromotionDelegate;
            m_canShowCrossPromotionIntersitial = canShowCrossPromotionInterstitial;
            m_crossPromotionIntersitialOtherAddShown = otherAdShown;
            m_isCrossPromotionInterstittialCoolingDown = isCrossPromotionInterstitialCoolingDown;
        }

        /// <summary>
        /// LoadBanner calls the can-show delegate without a null check, and the show delegate
        /// whenever it returns true, so both must be set together; the destroy delegate is checked.
        /// </summary>
        public void SetCrossPromotionBannerDelegates(ShowCrossPromotionBanner showCrossPromoBanner, CanShowCrossPromotionBanner canShowCrossPromoBanner, DestroyCrossPromotionBanner destroyCrossPromoBanner)
        {
            m_showCrossPromotionBanner = showCrossPromoBanner;
            m_canShowCrossPromotionBanner = canShowCrossPromoBanner;
            m_destroyCrossPromotionBanner = destroyCrossPromoBanner;
        }

        /// <summary>
        /// True from the first OnAdStarted until OnAdFinished.
        /// </summary>
        public bool AdStarted
        {
            get
            {
                return m_adStarted;
            }
        }

        /// <summary>
        /// The defaults keep cross promotion off until the delegates are replaced: can-show returns
        /// false and the cooldown check returns false. A store product fetch or an inventory fetch
        /// later triggers a banner load.
        /// </summary>
        protected override void Init()
        {
            // The one method fits all three delegate types because each takes no arguments and
            // returns bool.
            m_canShowCrossPromotionIntersitial = DefaultCrossPromotionCall;
            m_isCrossPromotionInterstittialCoolingDown = DefaultCrossPromotionCall;
            m_canShowCrossPromotionBanner = DefaultCrossPromotionCall;

            // Use this method to clasify the ad placements to the correct provider based the providerName
            InitProviders();

            //interstitial
            AdsProviderBase.OnInterstitialAdReadyEvent += InterstitialReadyEvent;
            AdsProviderBase.OnInterstitialAdLoadFailedEvent += InterstitialLoadFailedEvent;
            AdsProviderBase.OnInterstitialAdShowSucceededEvent += InterstitialShowSuccessEvent;
            AdsProviderBase.OnInterstitialAdShowFailedEvent += InterstitialShowFailEvent;
            AdsProviderBase.OnInterstitialAdClickedEvent += InterstitialAdClickedEvent;
            AdsProviderBase.OnInterstitialAdOpenedEvent += InterstitialAdOpenedEvent;
            AdsProviderBase.OnInterstitialAdClosedEvent += InterstitialAdClosedEvent;

            //banner
            AdsProviderBase.OnBannerAdLoadedEvent += BannerAdLoadedEvent;
            AdsProviderBase.OnBannerAdLoadFailedEvent += BannerAdLoadFailedEvent;
            AdsProviderBase.OnBannerAdClickedEvent += BannerAdClickedEvent;
            AdsProviderBase.OnBannerAdScreenPresentedEvent += BannerAdScreenPresentedEvent;
            AdsProviderBase.OnBannerAdScreenDismissedEvent += BannerAdScreenDismissedEvent;
            AdsProviderBase.OnBannerAdLeftApplicationEvent += BannerAdLeftApplicationEvent;

            //reward
            AdsProviderBase.OnRewardedVideoAdOpenedEvent += RewardedVideoAdOpenedEvent;
            AdsProviderBase.OnRewardedVideoAvailabilityChangedEvent += RewardedVideoAvailabilityChangedEvent;
            AdsProviderBase.OnRewardedVideoAdStartedEvent += RewardedVideoStartEvent;
            AdsProviderBase.OnRewardedVideoAdEndedEvent += RewardedVideoEndEvent;
            AdsProviderBase.OnRewardedVideoAdRewardedEvent += RewardedVideoAdRewardedEvent;
            AdsProviderBase.OnRewardedVideoAdShowFailedEvent += RewardedVideoAdShowFailedEvent;
            AdsProviderBase.OnRewardedVideoAdClickedEvent += RewardedVideoClickedEvent;
            AdsProviderBase.OnRewardedVideoAdClosedEvent += RewardedVideoAdClosedEvent;

            //playable
            AdsProviderBase.OnPlayableVideoAdStartedEvent += PlayableVideoAdStartedEvent;
            AdsProviderBase.OnPlayableVideoAdClosedEvent += PlayableVideoAdClosedEvent;
            AdsProviderBase.OnPlayableVideoAdRewardedEvent += PlayableVideoAdRewardedEvent;
            AdsProviderBase.OnPlayableVideoAdClickedEvent += PlayableVideoClickedEvent;
            AdsProviderBase.OnPlayableVideoAdShowFailedEvent += PlayableVideoAdShowFailedEvent;

            Core.Events.MarketEvents.ProductsFetched += HandleProductsFetched;
            Core.Events.InventoryEvents.InventoryFetched += HandleInventoryFetched;

        }


        /// <summary>
        /// Each call hands back a newly created AdsProviderBase through the out parameter.
        /// </summary>
        private void ClasifyPlacementProvider(out AdsProviderBase providerObject, string providerName)
        {
            providerObject = new AdsProviderBase();
        }

        private void InitProviders()
        {
            ClasifyPlacementProvider(out m_interstitialAdsProvider, IRONSOURCE_NAME);
            ClasifyPlacementProvider(out m_bannerAdsProvider, IRONSOURCE_NAME);
            ClasifyPlacementProvider(out m_rewardAdsProvider, IRONSOURCE_NAME);
            ClasifyPlacementProvider(out m_playableAdsProvider, string.Empty);

            // The Deal flag marks which ad kind each provider serves.
            m_interstitialAdsProvider.DealInterstial = true;
            m_bannerAdsProvider.DealBanners = true;
            m_rewardAdsProvider.DealRewards = true;
            m_playableAdsProvider.DealPlayable = true;

            // The first provider is added unconditionally; the Contains checks keep a provider
            // that fills several slots from being added and initialized twice.
            m_allProviders.Add(m_interstitialAdsProvider);
            if (!m_allProviders.Contains(m_rewardAdsProvider))
            {
                m_allProviders.Add(m_rewardAdsProvider);
            }
            if (!m_allProviders.Contains(m_bannerAdsProvider))
            {
                m_allProviders.Add(m_bannerAdsProvider);
            }
            if (!m_allProviders.Contains(m_playableAdsProvider))
            {
                m_allProviders.Add(m_playableAdsProvider);
            }

            foreach (AdsProviderBase p in m_allProviders)
            {
                // Each provider is initialized with this component's GameObject.
                p.Init(gameObject);
            }
        }

        /// <summary>
        /// Default for three delegates: false means no cross promotion is available and none is
        /// cooling down.
        /// </summary>
        private bool DefaultCrossPromotionCall()
        {
            return false;
        }

        /// <summary>
        /// A products fetch triggers a banner load; before the first wait has finished it only
        /// schedules another wait.
        /// </summary>
        private void HandleProductsFetched()
        {
            LoadBanner();
        }

        /// <summary>
        /// An inventory fetch, cached or not, triggers a banner load the same way.
        /// </summary>
        private void HandleInventoryFetched(bool fromCache)
        {
            LoadBanner();
        }

        protected override void Start()
        {
            base.Start();
        }

        /// <summary>
        /// A request to enable becomes a disable on a slow device. LoadBanner runs only when the
        /// effective value changes: enabling on a slow device while already disabled does nothing.
        /// When it does run with banners off, LoadBanner destroys the banner, unless the first-time
        /// wait is still pending.
        /// </summary>
        public void EnableBannerAds(bool enabled)
        {
            if(enabled)
            {
                enabled = !SlowDeviceCheck.IsSlowDevice();
            }

            if(enabled != m_bannerAdsEnabled)
            {
                m_bannerAdsEnabled = enabled;
                LoadBanner();
            }
        }

        public AdsProviderBase GetBannerAdsProvider()
        {
            return m_bannerAdsProvider;
        }

        public AdsProviderBase GetInterstitialAdsProvider()
        {
            return m_interstitialAdsProvider;
        }

        public AdsProviderBase GetRewardsAdsProvider()
        {
            return m_rewardAdsProvider;
        }

        public AdsProviderBase GetPlayableAdsProvider()
        {
            return m_playableAdsProvider;
        }

        public bool AreBannerAdsEnabled()
        {
            return m_bannerAdsEnabled;
        }

        /// <summary>
        /// m_allProviders is empty before InitProviders, so a call before Init forwards to nothing.
        /// </summary>
        protected override void OnEnable()
        {
            foreach (var provider in m_allProviders)
            {
                provider.OnEnable();
            }
        }

        protected override void OnDisable()
        {
            foreach (var provider in m_allProviders)
            {
                provider.OnDisable();
            }
        }

        protected override void Awake()
        {
            base.Awake();
        }

        public bool IsCrossPromotionInterstitialActive()
        {
            return m_crossPromotionInterstitialActive;
        }

        public void LoadInterstitial()
        {
            m_interstitialAdsProvider.LoadInterstitial();
        }

        public bool IsInterstitialReady()
        {
            return m_interstitialAdsProvider.IsInterstitialReady();
        }

        /// <summary>
        /// Returns true only when a show has started. On a false return onFinish is called at once,
        /// except when another interstitial is already pending; that early refusal leaves onFinish
        /// uncalled.
        /// </summary>
        public bool TryToShowInterstitial(string location, Action onFinish = null)
        {
            // we already have an interstitial queued, no point wasting cpu showing another one
            if (m_interstitialCallback != null)
            {
                return false;
            }
            if (m_adsEnabled && m_canShowIntersitialAtLocation != null && m_canShowIntersitialAtLocation(location)
                && !DoesUserHaveFreeAdTime())
            {
                // An empty location skips the placement cap check.
                if (string.IsNullOrEmpty(location) || !m_interstitialAdsProvider.IsInterstitialPlacementCapped(location))
                {
                    m_currentInterstitialLocation = location;

                    // A cross-promotion interstitial is chosen over an already loaded provider
                    // interstitial.
                    bool wantCrossPromotionInterstitial = m_canShowCrossPromotionIntersitial() && !m_isCrossPromotionInterstittialCoolingDown();
                    bool alreadyLoadedInterstitial = m_interstitialAdsProvider.IsInterstitialReady();

                    // A missing interstitial starts loading here; if no cross promotion is wanted,
                    // this call then falls through and returns false.
                    if (!alreadyLoadedInterstitial)
                    {
                        m_interstitialAdsProvider.LoadInterstitial();
                    }

                    if (wantCrossPromotionInterstitial || alreadyLoadedInterstitial)
                    {
                        if (wantCrossPromotionInterstitial)
                        {
                            //show cp interstitial
                            m_crossPromotionInterstitialActive = true;
                            AdEvents.SendCrossPromotionAdStartedShowEvent();
                            // onFinish goes to the cross-promotion close callback instead of
                            // m_interstitialCallback, so a pending cross promotion does not block
                            // later requests.
                            m_showCrossPromotionIntersitial(() => CrossPromotionFinished(onFinish), location);
                        }
                        else
                        {
                            //show other interstitial
                            m_interstitialCallback = onFinish;
                            // The callback is stored first; the provider's close, show-fail and
                            // load-fail events release it through CallInterstitialCallback.
                            m_interstitialAdsProvider.ShowInterstitial(location);

                            if (m_crossPromotionIntersitialOtherAddShown != null)
                            {
                                m_crossPromotionIntersitialOtherAddShown();
                            }
                        }

                        // Sent for both the cross-promotion and the provider interstitial.
                        AdEvents.SendAdStartedShowEvent();

                        return true;
                    }
                    
                   
                }
            }

            // Reached when no show started; reports a missing interstitial only when the location
            // and ad state allowed one but the provider has none ready. The location delegate runs
            // again here.
            if (m_canShowIntersitialAtLocation != null && m_canShowIntersitialAtLocation(location) && m_adsEnabled && !DoesUserHaveFreeAdTime() && !m_interstitialAdsProvider.IsInterstitialReady())
            {
                Dispatcher.SendEvent("ad_interstitial_not_loaded", "location", location);
            }

            // Lets the caller continue at once when no ad is shown.
            if (onFinish != null)
            {
                onFinish();
            }
            return false;
        }

        /// <summary>
        /// Unlike TryToShowInterstitial, requires a loaded provider interstitial, ignores cross
        /// promotion and a pending interstitial, and checks the cap even for an empty location.
        /// </summary>
        public bool CanShowIntersitial(string location)
        {
            return m_canShowIntersitialAtLocation != null 
                && m_canShowIntersitialAtLocation(location) && m_adsEnabled && !DoesUserHaveFreeAdTime()
                && m_interstitialAdsProvider.IsInterstitialReady()
                && !m_interstitialAdsProvider.IsInterstitialPlacementCapped(location);
        }

        /// <summary>
        /// Runs from the close callback given to the cross-promotion show delegate.
        /// </summary>
        private void CrossPromotionFinished(Action action)
        {
            m_crossPromotionInterstitialActive = false;

            AdEvents.SendCrossPromotionAdShownEvent(m_currentInterstitialLocation);

            if (action != null)
            {
                action();
            }
        }

        

        /// <summary>
        /// No availability or enabled check is made here; CanShowPlayableAd answers availability.
        /// The result arrives through the playable events, which call the stored callback.
        /// </summary>
        public void ShowPlayableAd(Action<VideoResult> onFinish, string location)
        {
            m_currentPlayableAdLocation = location;
            Dispatcher.SendEvent("ad_playable_displayed", "location", location);
            OnAdStarted();
            m_playableAdVideoCallback = onFinish;
            Core.Events.AdEvents.SendAdStartedShowEvent();
            // The playable provider is asked through ShowRewardedVideo; its playable events, not
            // the rewarded ones, report back.
            m_playableAdsProvider.ShowRewardedVideo(location);
        }

        public bool CanShowPlayableAd(string location)
        {
            return m_playableAdsProvider.IsPlayableVideoAvailable(location);
        }

        public bool CanShowUserRequestedAd(string location)
        {
            return m_rewardAdsProvider.IsRewardedVideoAvailable(location);
        }

        public void ShowUserRequestedAd(Action<VideoResult> onFinish, string location)
        {
            m_currentAdRewardLocation = location;
            Dispatcher.SendEvent("ad_reward_displayed", "location", m_currentAdRewardLocation);
            // A skip wait left over from the previous ad would otherwise fire Skipped into the new
            // callback. The previous ad is reported Skipped to its own callback now, and the
            // flags are cleared, so a stale close or reward cannot settle the new ad.
            if (m_skippedWaitCoroutine != null)
            {
                StopCoroutine(m_skippedWaitCoroutine);
                CallRewardCallback(VideoResult.Skipped);
                m_skippedWaitCoroutine = null;
                m_rewardAdClosed = false;
                m_rewardAdRewarded = false;
            }
            // Audio is muted before the show starts; when the provider's opened event arrives
            // later, OnAdStarted returns early and keeps the saved pre-ad setting.
            OnAdStarted();
            m_userRequestedVideoCallback = onFinish;
            AdEvents.SendAdStartedShowEvent();
            m_rewardAdsProvider.ShowRewardedVideo(location);
        }

        #region unity event handlers

        /// <summary>
        /// Unity calls this on pause and resume; each provider receives the same flag.
        /// </summary>
        private void OnApplicationPause(bool isPaused)
        {
            foreach (var provider in m_allProviders)
            {
                provider.OnApplicationPause(isPaused);
            }
        }

        #endregion

        public bool GetAdsEnabled()
        {
            return m_adsEnabled;
        }

        /// <summary>
        /// Broadcasts the new availability and removes any banner when ads are turned off.
        /// </summary>
        private void SetAdsEnabled(bool enabled)
        {
            m_adsEnabled = enabled;
            AdEvents.SendAdsAvailableEvent(m_adsEnabled);

            if (!m_adsEnabled)
            {
                DestroyBanner();
            }
        }

        public void OnPurchasedNoAds()
        {
            SetAdsEnabled(false);
        }

        /// <summary>
        /// Only the first call of a pair acts. With ShowUserRequestedAd followed by the opened
        /// event, the second call returns early, so m_wasAudioEnabled keeps the value from before
        /// the ad rather than the muted one.
        /// </summary>
        public void OnAdStarted()
        {
            if (m_adStarted)
            {
                return;
            }
            m_adStarted = true;
            m_wasAudioEnabled = AudioManager.Instance.AudioEnabled;
            AudioManager.Instance.SetAudioEnable(false, false, false);
        }

        /// <summary>
        /// Does nothing unless an ad was started; otherwise restores the saved audio setting and
        /// unpauses a channel through AudioManager.
        /// </summary>
        public void OnAdFinished()
        {
            if (!m_adStarted)
            {
                return;
            }

            m_adStarted = false;
            AudioManager.Instance.SetAudioEnable(m_wasAudioEnabled, false, false);
            AudioManager.Instance.UnpauseChannel(1, 0f);
        }

        /// <summary>
        /// Any exception is swallowed; a throw from one provider ends the loop, so the providers
        /// after it do not receive the consent.
        /// </summary>
        public void SetConsent(bool consented)
        {
            try
            {
                foreach (var provider in m_allProviders)
                {
                    provider.SetConsent(consented);
                }
            }
            catch { }
        }

        #region banner

        /// <summary>
        /// Before the first wait finishes, only schedules WaitLoadBanner. Afterwards, with ads and
        /// banners on and no free period, starts one cross-promotion banner or provider banner
        /// unless one is already loading or showing; otherwise it removes any banner.
        /// </summary>
        public void LoadBanner()
        {
            if (m_firstTimeBannerInit)
            {
                StartCoroutine(WaitLoadBanner());
            }
            else
            {
                if (m_adsEnabled && m_bannerAdsEnabled && !DoesUserHaveFreeAdTime())
                {
                    // While a banner is loading or showing, further calls do nothing.
                    if (!m_bannerLoadingOrShowing)
                    {
                        // DestroyBanner also clears m_bannerLoadingOrShowing, which is set again
                        // below once the new load starts.
                        if (m_bannerLoaded)
                        {
                            DestroyBanner();
                        }

                        // The cross-promotion banner takes precedence over the provider banner
                        // when its delegate allows it.
                        bool crossPromotionBanner = m_canShowCrossPromotionBanner();

                        if (crossPromotionBanner)
                        {
                            m_showCrossPromotionBanner(BannerDisplayedSuccess, FailedLoadCrossPromoBanner);
                        }
                        else
                        {
                            m_bannerAdsProvider.LoadBanner();
                        }

                        // Set for either branch; cleared by the cross-promotion callbacks, a
                        // provider failure, a screen dismiss or DestroyBanner.
                        m_bannerLoadingOrShowing = true;
                    }
                }
                else
                {
                    // With ads off, banners off or a free period running, any banner is removed.
                    DestroyBanner();
                }
            }

            
        }

        /// <summary>
        /// Passed unchanged to the banner provider.
        /// </summary>
        public void SetBannerPosition(BannerPosition pos)
        {
            m_bannerAdsProvider.SetBannerPosition(pos);
        }

        /// <summary>
        /// Removes both the provider banner and any cross-promotion banner and clears both flags,
        /// so the next LoadBanner starts a fresh load.
        /// </summary>
        public void DestroyBanner()
        {
            m_bannerAdsProvider.DestroyBanner();
            m_bannerLoaded = false;

            if (m_destroyCrossPromotionBanner != null)
            {
                m_destroyCrossPromotionBanner();
            }
            m_bannerLoadingOrShowing = false;
        }

        /// <summary>
        /// Also used for the banner screen dismissal: clears the flag and loads again immediately,
        /// without a backoff wait.
        /// </summary>
        private void BannerDisplayedSuccess()
        {
            m_bannerLoadingOrShowing = false;
            LoadBanner();
        }

        private void FailedLoadCrossPromoBanner()
        {
            m_bannerLoadingOrShowing = false;
            LoadBanner();
        }

        /// <summary>
        /// Schedules a retry after the current backoff; the previously tracked retry is stopped so
        /// at most one tracked retry waits at a time.
        /// </summary>
        private void FailedLoadBanner()
        {
            m_bannerLoadingOrShowing = false;
            if (m_waitLoadBannerCoroutine != null)
            {
                StopCoroutine(m_waitLoadBannerCoroutine);
            }
            m_waitLoadBannerCoroutine = WaitLoadBanner();
            StartCoroutine(m_waitLoadBannerCoroutine);
        }
        #endregion

        /// <summary>
        /// Waits the fixed AD_RELOAD_WAIT_TIME, then reloads through the provider.
        /// </summary>
        private IEnumerator WaitLoadInterstitial()
        {
            yield return new WaitForSeconds(AD_RELOAD_WAIT_TIME);
            LoadInterstitial();
        }

        /// <summary>
        /// Waits the current backoff, then waits until no ad is playing, doubles the backoff and
        /// leaves the first-time state before loading. With m_adReloadTime at 5, it waits 5
        /// seconds, sets 10, then calls LoadBanner.
        /// </summary>
        private IEnumerator WaitLoadBanner()
        {
            yield return new WaitForSeconds(m_adReloadTime);
            yield return new WaitWhile(() => m_adStarted);
            m_adReloadTime *= 2;
            m_firstTimeBannerInit = false;
            LoadBanner();
        }

        /// <summary>
        /// After REWARD_FAILED_WAIT seconds, reports Skipped only if the close is still unmatched
        /// by a reward. If the reward came in between, the rewarded handler already reported
        /// Finished and cleared m_rewardAdClosed, so this only clears its handle.
        /// </summary>
        private IEnumerator WaitRewardAdSkipped()
        {
            yield return new WaitForSeconds(REWARD_FAILED_WAIT);
            if (m_rewardAdClosed && (m_userRequestedVideoCallback != null))
            {
                m_userRequestedVideoCallback(VideoResult.Skipped);
                m_userRequestedVideoCallback = null;
                m_rewardAdRewarded = false;
                m_rewardAdClosed = false;
                Dispatcher.SendEvent("ad_reward_skipped", "location", m_currentAdRewardLocation);
            }
            m_skippedWaitCoroutine = null;
        }

        #region ad time methods

        /// <summary>
        /// While a period runs, extends its end: an end 60000 ms ahead plus 30000 ends 90000 ms
        /// ahead. Otherwise starts a new period from now. LoadBanner then removes the banner for
        /// the free period.
        /// </summary>
        public void GiveFreeNoAdsTime(long timeToAdd)
        {
            if (DoesUserHaveFreeAdTime()) // user already has free no ads time, just add to the end time
            {
                m_freeNoAdsEndTime += timeToAdd;
            }
            else // first time giving free ads time, set the end time
            {
                // This branch runs only when the end time is zero or less, an expired one having
                // been reset to 0. The old value is added in as well, so a negative stored value
                // shortens the new period.
                m_freeNoAdsEndTime = timeToAdd + m_freeNoAdsEndTime + Date.GetEpochTimeMills();
            }
            LoadBanner();
        }

        /// <summary>
        /// Sets the raw end time without calling LoadBanner, so the banner state changes only on
        /// the next LoadBanner call.
        /// </summary>
        public void SetFreeNoAdsTime(long time)
        {
            m_freeNoAdsEndTime = time;
        }

        public long GetFreeNoAdsTime()
        {
            return m_freeNoAdsEndTime;
        }

        /// <summary>
        /// Clears an expired end time and refreshes the banner. LoadBanner calls back into this
        /// method, but the reset to 0 happens first, so the inner call returns false without
        /// recursing further.
        /// </summary>
        public bool DoesUserHaveFreeAdTime()
        {
            if (m_freeNoAdsEndTime <= 0L) // user doesnt have free ads
            {
                return false;
            }
            else if (Date.GetEpochTimeMills() <= m_freeNoAdsEndTime) // user has free ads and they havent expired
            {
                return true;
            }
            else // user has free ads but they expired, reset it back to 0 and return false
            {
                m_freeNoAdsEndTime = 0L;
                LoadBanner();
                return false;
            }
        }

        #endregion


        #region default managers callback

        /// <summary>
        /// A throwing callback is logged, and the field is cleared either way, so one setting runs
        /// at most once and never stays pending.
        /// </summary>
        private void CallInterstitialCallback()
        {
            if (m_interstitialCallback != null)
            {
                try
                {
                    m_interstitialCallback();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
            m_interstitialCallback = null;
        }

        /// <summary>
        /// Broadcasts that an interstitial is ready to show.
        /// </summary>
        private void InterstitialReadyEvent()
        {
            AdEvents.SendInterstitialAdAvailabilityEvent(true);
        }

        /// <summary>
        /// The pending caller is released at once so it is not left waiting on an ad that will
        /// never show. The reload waits a fixed AD_RELOAD_WAIT_TIME, not the banner backoff.
        /// </summary>
        private void InterstitialLoadFailedEvent(string error)
        {
            CallInterstitialCallback();
            StartCoroutine(WaitLoadInterstitial());
        }

        /// <summary>
        /// Reports the display under the location stored by the last show request.
        /// </summary>
        private void InterstitialShowSuccessEvent()
        {
            Dispatcher.SendEvent("ad_interstitial_displayed", "location", m_currentInterstitialLocation);
        }

        /// <summary>
        /// Releases the caller and reloads at once. OnAdFinished restores audio only if an opened
        /// event had started the ad. The provider error text goes with the analytics event.
        /// </summary>
        private void InterstitialShowFailEvent(string error)
        {
            CallInterstitialCallback();
            LoadInterstitial();
            Dispatcher.Param[] eventParams = new Dispatcher.Param[]
            {
                new Dispatcher.Param() { name = "location", value = m_currentInterstitialLocation },
                new Dispatcher.Param() { name = "ads_provider_error", value = error }
            };
            OnAdFinished();
            Dispatcher.SendEvent("ad_interstitial_show_failed", eventParams);
        }

        private void InterstitialAdClickedEvent()
        {
            Dispatcher.SendEvent("ad_interstitial_clicked", "location", m_currentInterstitialLocation);
        }

        /// <summary>
        /// Mutes audio while the interstitial is open.
        /// </summary>
        private void InterstitialAdOpenedEvent()
        {
            OnAdStarted();
        }

        /// <summary>
        /// Restores audio, increments the saved interstitials_watched count, releases the caller
        /// and starts the next load before the analytics events are sent.
        /// </summary>
        private void InterstitialAdClosedEvent(string adUnit)
        {
            OnAdFinished();

            int interstitialsWatched = SaveDataManager.GetInt("interstitials_watched", 0);
            interstitialsWatched++;
            SaveDataManager.SetInt("interstitials_watched", interstitialsWatched);

            CallInterstitialCallback();
            LoadInterstitial();
            Dispatcher.SendEvent("ad_interstitial_closed", "location", this.m_currentInterstitialLocation);
            AdEvents.SendInterstitialAdShownEvent(m_currentInterstitialLocation);
            AdEvents.SendAdShownEvent(m_currentInterstitialLocation);
        }

        /// <summary>
        /// The reset backoff makes the next failure retry after AD_RELOAD_WAIT_TIME again.
        /// m_bannerLoadingOrShowing stays set, so a shown banner blocks new loads until it is
        /// dismissed or destroyed.
        /// </summary>
        private void BannerAdLoadedEvent()
        {
            m_bannerLoaded = true;
            m_adReloadTime = AD_RELOAD_WAIT_TIME;

            // Ads or banners may have been disabled, or free ad time given, while the load was in
            // flight. The banner is dropped here so it never stays on screen.
            if (!m_adsEnabled || !m_bannerAdsEnabled || DoesUserHaveFreeAdTime())
            {
                m_bannerAdsProvider.DestroyBanner();
                m_bannerLoaded = false;
            }
        }

        /// <summary>
        /// A failed provider banner goes to the backoff retry.
        /// </summary>
        private void BannerAdLoadFailedEvent(string error)
        {
            FailedLoadBanner();
        }

        private void BannerAdClickedEvent()
        {
            // Sends the banner click to analytics.
            Dispatcher.SendEvent("ad_banner_clicked");
        }

        private void BannerAdScreenPresentedEvent()
        {
        }

        /// <summary>
        /// A dismissed banner screen counts as a finished banner, so a fresh load starts at once.
        /// </summary>
        private void BannerAdScreenDismissedEvent()
        {
            BannerDisplayedSuccess();
        }

        private void BannerAdLeftApplicationEvent()
        {
        }

        /// <summary>
        /// A throwing callback is logged, and the field is cleared either way, so a later close,
        /// reward or failure event calls nothing.
        /// </summary>
        private void CallRewardCallback(VideoResult result)
        {
            if (m_userRequestedVideoCallback != null)
            {
                try
                {
                    m_userRequestedVideoCallback(result);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
            m_userRequestedVideoCallback = null;
        }

        /// <summary>
        /// Mutes audio when the rewarded video opens; does nothing if ShowUserRequestedAd already
        /// did so.
        /// </summary>
        private void RewardedVideoAdOpenedEvent()
        {
            OnAdStarted();
        }

        /// <summary>
        /// Restores audio, then either reports Finished because the reward already arrived or marks
        /// the close and starts the skip wait, which gives the reward event REWARD_FAILED_WAIT
        /// seconds to arrive.
        /// </summary>
        private void RewardedVideoAdClosedEvent()
        {
            OnAdFinished();
            Dispatcher.SendEvent("ad_reward_closed", "location", m_currentAdRewardLocation);

            if (m_rewardAdRewarded)
            {
                CallRewardCallback(VideoResult.Finished);
                m_rewardAdRewarded = false;
            }
            else
            {
                m_rewardAdClosed = true;
                m_skippedWaitCoroutine = WaitRewardAdSkipped();
                StartCoroutine(m_skippedWaitCoroutine);
            }
            AdEvents.SendAdShownEvent(m_currentAdRewardLocation);
        }

        private void RewardedVideoStartEvent()
        {
        }

        private void RewardedVideoEndEvent()
        {
        }

        /// <summary>
        /// Reports the reward, then reports Finished at once if the close came first; otherwise it
        /// leaves the flag for the close handler to report Finished.
        /// </summary>
        private void RewardedVideoAdRewardedEvent(AdPlacement placement)
        {
            Dispatcher.SendEvent("ad_reward_rewarded", "location", m_currentAdRewardLocation);
            AdEvents.SendRewardAdShownEvent(m_currentAdRewardLocation);
            if (m_rewardAdClosed)
            {
                CallRewardCallback(VideoResult.Finished);
                m_rewardAdClosed = false;
            }
            else
            {
                m_rewardAdRewarded = true;
            }
        }

        /// <summary>
        /// The message joins code and text with no separator: code 3 with "timeout" gives
        /// "3timeout". The caller receives FailedNoInternet or Failed, and audio is restored.
        /// </summary>
        private void RewardedVideoAdShowFailedEvent(int errorCode, string error)
        {
            Dispatcher.SendEvent("ad_reward_failed", new Dispatcher.Param[]
            {
                new Dispatcher.Param("location", m_currentAdRewardLocation),
                new Dispatcher.Param("message", errorCode + error)
            });
            if (errorCode == ERROR_CODE_NO_INTERNET)
            {
                CallRewardCallback(VideoResult.FailedNoInternet);
            }
            else
            {
                CallRewardCallback(VideoResult.Failed);
            }
            OnAdFinished();
        }

        /// <summary>
        /// Broadcasts whether a rewarded video can be shown.
        /// </summary>
        private void RewardedVideoAvailabilityChangedEvent(bool available)
        {
            AdEvents.SendRewardAdAvailabilityEvent(available);
        }

        private void RewardedVideoClickedEvent(AdPlacement adPlacement)
        {
        }

        #endregion

        #region playable ads

        /// <summary>
        /// Same pattern as CallRewardCallback, for the playable callback.
        /// </summary>
        private void CallPlayableCallback(VideoResult result)
        {
            if (m_playableAdVideoCallback != null)
            {
                try
                {
                    m_playableAdVideoCallback(result);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
            m_playableAdVideoCallback = null;
        }

        /// <summary>
        /// Mutes audio; ShowPlayableAd already did so, so this usually returns early.
        /// </summary>
        private void PlayableVideoAdStartedEvent()
        {
            OnAdStarted();
        }

        /// <summary>
        /// Unlike rewarded ads there is no skip wait: a close with no earlier reward event reports
        /// Failed at once, so the reward must arrive before the close.
        /// </summary>
        private void PlayableVideoAdClosedEvent()
        {
            OnAdFinished();
            Dispatcher.SendEvent("ad_playable_closed", "location", m_currentPlayableAdLocation);
            if (m_playableAdRewarded)
            {
                CallPlayableCallback(VideoResult.Finished);
                m_playableAdRewarded = false;
            }
            else
            {
                CallPlayableCallback(VideoResult.Failed);
            }
            AdEvents.SendPlayableAdShownEvent();
            AdEvents.SendAdShownEvent(m_currentPlayableAdLocation);
        }

        /// <summary>
        /// Only marks the reward; the close handler reports Finished.
        /// </summary>
        private void PlayableVideoAdRewardedEvent(AdPlacement placement)
        {
            Dispatcher.SendEvent("ad_playable_rewarded", "location", m_currentPlayableAdLocation);
            m_playableAdRewarded = true;
        }

        /// <summary>
        /// Same error handling as the rewarded failure, reported to the playable callback.
        /// </summary>
        private void PlayableVideoAdShowFailedEvent(int errorCode, string error)
        {
            Dispatcher.SendEvent("ad_playable_failed", new Dispatcher.Param[]
            {
                new Dispatcher.Param("location", m_currentPlayableAdLocation),
                new Dispatcher.Param("message", errorCode + error)
            });
            if (errorCode == ERROR_CODE_NO_INTERNET)
            {
                CallPlayableCallback(VideoResult.FailedNoInternet);
            }
            else
            {
                CallPlayableCallback(VideoResult.Failed);
            }
            OnAdFinished();
        }

        private void PlayableVideoClickedEvent(AdPlacement adPlacement)
        {
        }

        #endregion
    }
}
