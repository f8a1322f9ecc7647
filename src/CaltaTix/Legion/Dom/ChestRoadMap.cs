namespace CaltaTix.Legion.Dom
{
    /// <summary>
    /// One chest entry of the chest menu: a profile chest with its template and timer-unlock offer,
    /// or the daily or advertising chest, which have neither.
    /// </summary>
    public class ChestRoadMap
    {
        public const string DAILY_CHEST_NAME = "DailyChest";
        public const string ADS_CHEST_NAME = "AdsChest";

        public ChestProfile _profile;
        public ChestTemplate _template;
        public ShopOffer _unlockTimerOffer;
        public ChestLimitedType _limitedType;
        /// <summary>
        /// Position in the profile's limited or unlimited list; -1 for daily and advertising.
        /// </summary>
        public int _index;

        private int _spent;

        public ChestRoadMap(ChestProfile profile, ChestTemplate template, ShopOffer unlockTimerOffer, ChestLimitedType limitedType, int index)
        {
            _profile = profile;
            _template = template;
            _unlockTimerOffer = unlockTimerOffer;
            _limitedType = limitedType;
            _index = index;
        }

        private bool IsFree
        {
            get { return _limitedType == ChestLimitedType.Daily || _limitedType == ChestLimitedType.Ads; }
        }

        public string ChestName
        {
            get
            {
                if (_limitedType == ChestLimitedType.Daily)
                {
                    return DAILY_CHEST_NAME;
                }
                if (_limitedType == ChestLimitedType.Ads)
                {
                    return ADS_CHEST_NAME;
                }
                return _template.Name;
            }
        }

        /// <summary>
        /// Chests left to open: one for daily and advertising, the profile count otherwise, less
        /// the ones opened since this entry was built.
        /// </summary>
        public int Count
        {
            get
            {
                int count = IsFree ? 1 : (_profile == null ? 0 : _profile.Count);
                return count - _spent > 0 ? count - _spent : 0;
            }
        }

        public void OnSpend()
        {
            _spent++;
        }
    }
}
