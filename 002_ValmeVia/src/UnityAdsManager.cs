/*
 * Shows Unity Ads placements chosen by ADType, using the enum's numeric value as an index into
 * unity_ads, and routes the result to one of three callbacks stored for that show. The object
 * survives scene loads, and Start initializes the SDK only on supported platforms.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.Advertisements;
using ValmeVia.Framework;
using ValmeVia.Framework.EnumSet;

public class UnityAdsManager : MonoBehaviour {
	/// <summary>
	/// Order must match the numeric ADType values; a value beyond the list's end throws when
	/// indexed.
	/// </summary>
	public List<string> unity_ads = new List<string>{"jiesuan","jiesuanshuangbei","renwushuaxin","renwushuangbei"};

	private Action onFinished;
	private Action onSkipped;
	private Action onFailed;

	private static UnityAdsManager _instance;
	// Use this for initialization
	void Awake()
	{
		_instance = this;
		DontDestroyOnLoad (gameObject);
	}

	void Start () {
		string gameId = string.Empty;
		gameId = "YOUR_UNITY_ADS_GAME_ID";
			
		Debug.Log (gameId + " ad Show " + Advertisement.isSupported);
		if (Advertisement.isSupported) { // If the running platform is supported
			Advertisement.Initialize (gameId, false); // Initialize Unity Ads
		}
	}


	public static UnityAdsManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public void ShowRewardedAd (ADType adtype, Action _onFinished = null, Action _onSkipped = null, Action _onFailed = null) {
		if (Advertisement.IsReady (unity_ads[(int)adtype])) {
			ShowOptions options = new ShowOptions {
				resultCallback = HandleShowResult
			};
			// Each show replaces the stored callbacks, so callbacks from an earlier pending show
			// are dropped.
			onFinished = _onFinished;
			onSkipped = _onSkipped;
			onFailed = _onFailed;
			Advertisement.Show (unity_ads[(int)adtype], options);
			Debug.Log ("ad Show");
		} else {
			Debug.Log ("ad not ready " + unity_ads[(int)adtype]);
			// When the placement is not ready only the finished callback runs, as if the ad had
			// been watched; the skipped and failed callbacks are not called.
			if (_onFinished != null) {
				_onFinished();
				return;
			}
		}
	}

	/// <summary>
	/// Callbacks are not cleared after running, so they stay stored until the next successful show
	/// replaces them.
	/// </summary>
	private void HandleShowResult(ShowResult result) {
		switch (result) {
		case ShowResult.Finished:
			Debug.Log ("The ad was successfully shown.");
			if (onFinished != null) {
				onFinished ();
			}
			break;
		case ShowResult.Skipped:
			Debug.Log ("The ad was skipped before reaching the end.");
			if (onSkipped != null) {
				onSkipped ();
			}
			break;
		case ShowResult.Failed:
			Debug.LogError ("The ad failed to be shown.");
			if (onFailed != null) {
				onFailed ();
			}
			break;
		}
	}
}
