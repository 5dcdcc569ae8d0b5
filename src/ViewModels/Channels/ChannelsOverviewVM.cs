/*
 * Builds the channels overview page, whose child pages are one ChannelSettingsVM for each used
 * slot. RefreshChildren rebuilds that list from the configuration and re-evaluates the New button,
 * and the constructor calls it once. Its New command lets a new channel take the first free slot.
 */
using Consolidator.Framework;
using Consolidator.Views.Channels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace Consolidator.ViewModels.Channels
{
    public class ChannelsOverviewVM : NavPageView
    {
        private readonly ConfigurationVM _configVM;

        public ChannelsOverviewVM(ConfigurationVM cfgVM)
        {
            _configVM = cfgVM;
            NavMenuName= "Channels";
            PageTitleName = "Channels Settings Overview";
            RefreshChildren();
            //enable New, Copy, and Delete
            HasButtons = true;
            IsOverview = true;
        }

        /// <summary>
        /// LoadChannels is a lazy iterator; the ObservableCollection constructor enumerates it at
        /// once, so each refresh creates new pages for every used channel.
        /// </summary>
        public void RefreshChildren()
        {
            ChildPages = new ObservableCollection<NavPageView>(LoadChannels());
            OnPropertyChanged("ChildPages");
            UpdateButtons();
        }
        private void UpdateButtons()
        {
            // New is enabled only while the configuration still has a free slot.
            IsNewEnabled = _configVM.Config.GetChannels_Unused().Count != 0;
            OnPropertyChanged("IsNewEnabled");
        }

        //New button command defined
        protected override void OnNewCommand()
        {
            if (_configVM.Config.GetChannels_Unused().Count <= 0) return;

            // Passing 0 lets the new channel take the first free slot, and the final true marks
            // the call as coming from the overview.
            ChannelSettingsVM channelVM = new ChannelSettingsVM(_configVM, 0);
            NewChannelDialog window = new NewChannelDialog(channelVM) { Owner = Application.Current.MainWindow };
            window.ShowDialog();
            if (window.DialogResult == true) _configVM.OnNewChannel(channelVM.channel, channelVM.index, true);
        }

        //Display the channels
        private IEnumerable<ChannelSettingsVM> LoadChannels()
        {
            // The loop counter indexes the list, not the slot: used slots [0, 3] give pages for
            // channels "1." and "4.".
            List<int> available_channels = _configVM.Config.GetChannels_Used();
            for(int i = 0; i < available_channels.Count; i++)
                yield return new ChannelSettingsVM(_configVM, _configVM.Config.GetChannel(available_channels[i]), available_channels[i]);
        }
    }
}
