/*
 * Abstract base for mediation extras: subclasses name a builder class per platform and fill the
 * string dictionary, which starts empty and only subclasses may replace.
 */
using System.Collections.Generic;

namespace GoogleMobileAds.Api.Mediation
{
    public abstract class MediationExtras
    {
        public Dictionary<string, string> Extras { get; protected set; }

        public MediationExtras()
        {
            Extras = new Dictionary<string, string>();
        }

        public abstract string AndroidMediationExtraBuilderClassName { get; }

        public abstract string IOSMediationExtraBuilderClassName { get; }
    }
}
