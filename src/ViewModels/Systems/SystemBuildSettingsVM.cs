/*
 * Lists seven card slots built on one Configuration and one shared command, and shows the model
 * number derived from that configuration.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Consolidator.ViewModels.Systems;
using Consolidator.Core;

namespace Consolidator.ViewModels.Systems
{
    class SystemBuildSettingsVM : Consolidator.Framework.NavPageView
    {
        private readonly Consolidator.Core.Configuration _config;
        /// <summary>
        /// A read-only view over the private collection, so outside code can watch the slots but
        /// cannot add or remove them.
        /// </summary>
        public ReadOnlyObservableCollection<CardSelectVM> CardSelectVMs { get; }
        private readonly ObservableCollection<CardSelectVM> _cardSelectVMs;
        public string ModelNumber
        {
            get
            {
                return _config.GetSystemBuild().GetModelNumber();
            }
        }
        public SystemBuildSettingsVM(Consolidator.Core.Configuration config, ICommand cardCommand)
        {
            _config = config;

            base.NavMenuName = "Build";
            base.PageTitleName = "System Build Settings";

            // The ObservableCollection constructor enumerates LoadAllCards once, so all seven slot
            // view models, indices 0 through 6, exist before the constructor returns.
            _cardSelectVMs = new ObservableCollection<CardSelectVM>(LoadAllCards(cardCommand));
            CardSelectVMs = new ReadOnlyObservableCollection<CardSelectVM>(_cardSelectVMs);
            UpdateModelNumber();
        }
        public void UpdateModelNumber()
        { 
            // Raising this makes bindings re-read ModelNumber, which is recomputed from the
            // configuration on each read.
            base.OnPropertyChanged("ModelNumber");
        }

        IEnumerable<CardSelectVM> LoadAllCards(ICommand cardCommand)
        {
            for (var i = 0; i < SystemBuild.SlotCount; i++)
            {
                yield return new CardSelectVM(i, _config, cardCommand);
            }
        }
    }
}
