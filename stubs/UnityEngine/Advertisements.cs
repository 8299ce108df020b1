// Stands in for the Unity Ads SDK (UnityEngine.Advertisements) as src/Unity_AdsBasic.cs,
// src/VideoAds.cs and src/MRF_AdsLoad.cs use it. No ad network: after Initialize, every placement
// the host set up (SetUp, as the service's dashboard holds them) or the game has asked about
// (IsReady, Show) is ready and listeners hear OnUnityAdsReady; Show plays the ad at once
// (OnUnityAdsDidStart, then OnUnityAdsDidFinish with Finished). Events raised while
// listeners are being called (e.g. Initialize from OnUnityAdsDidFinish) wait their turn, so every
// listener hears one event before any hears the next.
using System;
using System.Collections.Generic;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public interface IUnityAdsListener
    {
        void OnUnityAdsReady(string placementId);
        void OnUnityAdsDidError(string message);
        void OnUnityAdsDidStart(string placementId);
        void OnUnityAdsDidFinish(string placementId, ShowResult showResult);
    }

    public static class Advertisement
    {
        static readonly List<IUnityAdsListener> listeners = new List<IUnityAdsListener>();
        static readonly List<string> placements = new List<string>(); // asked about, in order
        static readonly Queue<Action<IUnityAdsListener>> pending = new Queue<Action<IUnityAdsListener>>();
        static bool initialized, dispatching;

        // Each call (re)loads: every placement asked about so far is announced ready again.
        public static void Initialize(string gameId, bool testMode = false)
        {
            initialized = true;
            foreach (string p in placements.ToArray())
                Raise(l => l.OnUnityAdsReady(p));
        }

        /// <summary>Host side: the game's placements, which Initialize announces as the real service does.</summary>
        public static void SetUp(params string[] placementIds)
        {
            foreach (string p in placementIds)
                Ask(p);
        }

        public static bool IsReady(string placementId)
        {
            Ask(placementId);
            return initialized;
        }

        public static void AddListener(IUnityAdsListener listener)
        {
            if (listener != null && !listeners.Contains(listener))
                listeners.Add(listener);
        }

        public static void RemoveListener(IUnityAdsListener listener) => listeners.Remove(listener);

        public static void Show(string placementId)
        {
            Ask(placementId);
            if (!initialized)
            {
                Raise(l => l.OnUnityAdsDidFinish(placementId, ShowResult.Failed));
                return;
            }
            Raise(l => l.OnUnityAdsDidStart(placementId));
            Raise(l => l.OnUnityAdsDidFinish(placementId, ShowResult.Finished));
        }

        // A placement first asked about after Initialize becomes ready (and is announced) at once.
        static void Ask(string placementId)
        {
            if (placementId == null || placements.Contains(placementId))
                return;
            placements.Add(placementId);
            if (initialized)
                Raise(l => l.OnUnityAdsReady(placementId));
        }

        static void Raise(Action<IUnityAdsListener> callback)
        {
            pending.Enqueue(callback);
            if (dispatching)
                return;
            dispatching = true;
            try
            {
                while (pending.Count > 0)
                {
                    Action<IUnityAdsListener> next = pending.Dequeue();
                    foreach (IUnityAdsListener l in listeners.ToArray())
                        next(l);
                }
            }
            finally
            {
                pending.Clear();
                dispatching = false;
            }
        }
    }
}
