/*
 * Groups the output overview pages and keeps a flat list of every output settings page under them.
 * InitializeDescendants must run after ChildPages is filled, and again after any child list is
 * rebuilt, because DescendantPages is only a snapshot.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System.Collections.ObjectModel;

namespace Consolidator.ViewModels.Outputs
{
    class OutputsOverviewVM : NavPageView
    {
        public ObservableCollection<NavPageView> DescendantPages { get; set; } = new ObservableCollection<NavPageView>();

        public OutputsOverviewVM()
        {
            NavMenuName = "Outputs";
            PageTitleName = "Output Settings Overview";
            IsOverview = true;
        }

        /// <summary>
        /// Flattens one level only: a child overview adds its own children, and any other page is
        /// added as it is.
        /// </summary>
        public void InitializeDescendants()
        {
            DescendantPages.Clear();
            foreach (NavPageView pageView in ChildPages)
            {
                if (pageView.IsOverview)
                {
                    foreach (NavPageView descendant in pageView.ChildPages)
                    {
                        DescendantPages.Add(descendant);
                    }
                }
                else
                {
                    DescendantPages.Add(pageView);
                }
            }
        }
    }
}
