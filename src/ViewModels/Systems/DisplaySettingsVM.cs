/*
 * Exposes the display settings of a shared GeneralSettings object as bindable properties,
 * converting stored units on the way in and out and raising a change notification only when a
 * value really changes. Each setter writes straight into the given object, so this class has no
 * separate save step.
 */
namespace Consolidator.ViewModels.Systems
{
    class DisplaySettingsVM : Consolidator.Framework.NavPageView
    {
        private readonly Consolidator.Core.GeneralSettings _generalSettings;
        public int BacklightPercentage
        {
            get
            {
                return _generalSettings.backlight_percent;
            }

            set
            {
                if (value == _generalSettings.backlight_percent)
                {
                    return;
                }

                _generalSettings.backlight_percent = value;
                base.OnPropertyChanged("BacklightPercentage");
            }
        }

        /// <summary>
        /// The stored value is in tenths of a second, so refresh_dsec 3 reads as 0.3. On set, the
        /// value times ten is cast to uint, which drops any fraction: 0.25 becomes 2 and reads back
        /// as 0.2.
        /// </summary>
        public decimal Refresh
        {
            get
            {
                return (decimal)_generalSettings.refresh_dsec / 10;
            }

            set
            {
                if (value == (decimal)_generalSettings.refresh_dsec / 10)
                {
                    return;
                }

                _generalSettings.refresh_dsec = (uint)(value * 10);
                base.OnPropertyChanged("Refresh");
            }
        }

        public decimal RefreshMin { get; } = 0.1m;

        public decimal RefreshMax { get; } = 0.5m;

        public decimal RefreshInterval { get; } = 0.1m;

        public bool ShowCommas
        {
            get
            {
                return _generalSettings.show_commas;
            }

            set
            {
                if (value == _generalSettings.show_commas)
                {
                    return;
                }

                _generalSettings.show_commas = value;
                base.OnPropertyChanged("ShowCommas");
                // ShowCommasDescription is derived from ShowCommas, so it must be announced here
                // too or its text would stay stale.
                base.OnPropertyChanged("ShowCommasDescription");
            }
        }

        public string ShowCommasDescription
        {
            get
            {
                var commas = "";
                if (this.ShowCommas)
                {
                    commas = ",";
                }
                // With commas on, the example number reads 1,000; with them off, it reads 1000.
                return $"Displays commas for all numeric values greater than 1{commas}000.";
            }
        }

        public DisplaySettingsVM(Consolidator.Core.GeneralSettings generalSettings)
        {
            _generalSettings = generalSettings;

            #region Navigable Page
            base.NavMenuName = "Display Settings";
            base.PageTitleName = "Display Settings";
            #endregion
        }
    }
}
