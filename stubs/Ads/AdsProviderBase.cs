// Stand-in for the ad network SDKs (IronSource, MoPub, AppOnBoard), which are not rebuilt here.
// Each call is answered at once: loads succeed, shows play to their end, nothing is capped and
// videos are available. A failed banner load is answered on the next frame, as a network's answer
// comes after the request. Only a test's own call makes the next load or show fail, or closes the
// next video before its reward. The banner's shown state and position are this stand-in's screen.
using System;
using System.Collections;
using UnityEngine;

namespace Core.Ads
{
	/// <summary>
	/// The placement handed to the rewarded and clicked events.
	/// </summary>
	public class AdPlacement
	{
		public AdPlacement(string placementName)
		{
			PlacementName = placementName;
		}

		public string PlacementName { get; }
	}

	public class AdsProviderBase
	{
		public static event Action OnInterstitialAdReadyEvent;
		public static event Action<string> OnInterstitialAdLoadFailedEvent;
		public static event Action OnInterstitialAdShowSucceededEvent;
		public static event Action<string> OnInterstitialAdShowFailedEvent;
		public static event Action OnInterstitialAdClickedEvent;
		public static event Action OnInterstitialAdOpenedEvent;
		public static event Action<string> OnInterstitialAdClosedEvent;

		public static event Action OnBannerAdLoadedEvent;
		public static event Action<string> OnBannerAdLoadFailedEvent;
		public static event Action OnBannerAdClickedEvent;
		public static event Action OnBannerAdScreenPresentedEvent;
		public static event Action OnBannerAdScreenDismissedEvent;
		public static event Action OnBannerAdLeftApplicationEvent;

		public static event Action OnRewardedVideoAdOpenedEvent;
		public static event Action<bool> OnRewardedVideoAvailabilityChangedEvent;
		public static event Action OnRewardedVideoAdStartedEvent;
		public static event Action OnRewardedVideoAdEndedEvent;
		public static event Action<AdPlacement> OnRewardedVideoAdRewardedEvent;
		public static event Action<int, string> OnRewardedVideoAdShowFailedEvent;
		public static event Action<AdPlacement> OnRewardedVideoAdClickedEvent;
		public static event Action OnRewardedVideoAdClosedEvent;

		public static event Action OnPlayableVideoAdStartedEvent;
		public static event Action OnPlayableVideoAdClosedEvent;
		public static event Action<AdPlacement> OnPlayableVideoAdRewardedEvent;
		public static event Action<AdPlacement> OnPlayableVideoAdClickedEvent;
		public static event Action<int, string> OnPlayableVideoAdShowFailedEvent;

		private static int s_nextFailureCode;
		private static bool s_closeNextVideoBeforeReward;

		public bool DealInterstial;
		public bool DealBanners;
		public bool DealRewards;
		public bool DealPlayable;

		private bool m_interstitialLoaded;
		private MonoBehaviour m_host;

		public bool BannerShown { get; private set; }

		public AdsManager.BannerPosition BannerPosition { get; private set; } = AdsManager.BannerPosition.BOTTOM;

		/// <summary>
		/// For tests: the next load or show fails with this error code (520 is no internet).
		/// </summary>
		public static void FailNext(int errorCode)
		{
			s_nextFailureCode = errorCode;
		}

		/// <summary>
		/// For tests: the next video closes before its reward, and no reward follows.
		/// </summary>
		public static void CloseNextVideoBeforeReward()
		{
			s_closeNextVideoBeforeReward = true;
		}

		private static bool TakeFailure(out int errorCode)
		{
			errorCode = s_nextFailureCode;
			s_nextFailureCode = 0;
			return errorCode != 0;
		}

		public void Init(GameObject host)
		{
			m_host = host.GetComponent<MonoBehaviour>();
		}

		public void OnEnable()
		{
		}

		public void OnDisable()
		{
		}

		public void OnApplicationPause(bool isPaused)
		{
		}

		public void SetConsent(bool consented)
		{
		}

		public void LoadInterstitial()
		{
			if (TakeFailure(out int errorCode))
			{
				OnInterstitialAdLoadFailedEvent?.Invoke(errorCode.ToString());
				return;
			}
			m_interstitialLoaded = true;
			OnInterstitialAdReadyEvent?.Invoke();
		}

		public bool IsInterstitialReady()
		{
			return m_interstitialLoaded;
		}

		public bool IsInterstitialPlacementCapped(string placement)
		{
			return false;
		}

		public void ShowInterstitial(string placement)
		{
			if (TakeFailure(out int errorCode) || !m_interstitialLoaded)
			{
				OnInterstitialAdShowFailedEvent?.Invoke(errorCode != 0 ? errorCode.ToString() : "not loaded");
				return;
			}
			m_interstitialLoaded = false;
			OnInterstitialAdOpenedEvent?.Invoke();
			OnInterstitialAdShowSucceededEvent?.Invoke();
			OnInterstitialAdClosedEvent?.Invoke(placement);
		}

		public bool IsRewardedVideoAvailable(string placement)
		{
			return true;
		}

		public bool IsPlayableVideoAvailable(string placement)
		{
			return true;
		}

		/// <summary>
		/// A provider that deals playable ads plays a playable one; any other a rewarded video.
		/// </summary>
		public void ShowRewardedVideo(string placement)
		{
			bool rewarded = !s_closeNextVideoBeforeReward;
			s_closeNextVideoBeforeReward = false;
			if (TakeFailure(out int errorCode))
			{
				(DealPlayable ? OnPlayableVideoAdShowFailedEvent : OnRewardedVideoAdShowFailedEvent)?.Invoke(errorCode, "show failed");
			}
			else if (DealPlayable)
			{
				OnPlayableVideoAdStartedEvent?.Invoke();
				if (rewarded)
				{
					OnPlayableVideoAdRewardedEvent?.Invoke(new AdPlacement(placement));
				}
				OnPlayableVideoAdClosedEvent?.Invoke();
			}
			else
			{
				OnRewardedVideoAdOpenedEvent?.Invoke();
				OnRewardedVideoAdStartedEvent?.Invoke();
				OnRewardedVideoAdEndedEvent?.Invoke();
				if (rewarded)
				{
					OnRewardedVideoAdRewardedEvent?.Invoke(new AdPlacement(placement));
				}
				OnRewardedVideoAdClosedEvent?.Invoke();
			}
		}

		public void LoadBanner()
		{
			if (TakeFailure(out int errorCode))
			{
				m_host.StartCoroutine(FailBannerLoadNextFrame(errorCode.ToString()));
				return;
			}
			BannerShown = true;
			OnBannerAdLoadedEvent?.Invoke();
		}

		private IEnumerator FailBannerLoadNextFrame(string error)
		{
			yield return null;
			OnBannerAdLoadFailedEvent?.Invoke(error);
		}

		public void DestroyBanner()
		{
			BannerShown = false;
		}

		public void SetBannerPosition(AdsManager.BannerPosition position)
		{
			BannerPosition = position;
		}
	}
}
