/*
 * Wraps an initialization status client and forwards both adapter status queries to it unchanged,
 * so results come from that client; only this assembly can create one.
 */
using System.Collections.Generic;
using GoogleMobileAds.Common;

namespace GoogleMobileAds.Api
{
    public class InitializationStatus
    {
        private IInitializationStatusClient client;

        /// <summary>
        /// The client is stored as given; if it is null, each getter throws when called.
        /// </summary>
        internal InitializationStatus(IInitializationStatusClient client)
        {
            this.client = client;
        }

        public AdapterStatus getAdapterStatusForClassName(string className)
        {
            return client.getAdapterStatusForClassName(className);
        }

        public Dictionary<string, AdapterStatus> getAdapterStatusMap()
        {
            return client.getAdapterStatusMap();
        }
    }
}
