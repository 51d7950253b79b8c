using System.Globalization;
using UnityEngine;

namespace Prilarix
{
    /// <summary>
    /// The phone's country as a two-letter code in lower case (e.g. "kr"), from its region
    /// settings.
    /// </summary>
    public class GetCountryISO : MonoBehaviour
    {
        public string ISOCode { get; private set; }

        void Awake()
        {
            ISOCode = RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLowerInvariant();
        }
    }
}
