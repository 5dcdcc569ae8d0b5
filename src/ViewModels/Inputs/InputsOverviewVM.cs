/*
 * Top inputs overview page that gathers the pages beneath it into one flat list of descendants.
 */
using Consolidator.Framework;
using System.Collections.ObjectModel;

namespace Consolidator.ViewModels.Inputs
{
    class InputsOverviewVM : NavPageView
    {
        public ObservableCollection<NavPageView> DescendantPages { get; set; } = new ObservableCollection<NavPageView> { };
        public InputsOverviewVM()
        {
            NavMenuName = "Inputs";
            PageTitleName = "Input Settings Overview";
            IsOverview = true;
        }

        /// <summary>
        /// Rebuilds DescendantPages from ChildPages, so ChildPages must already be set. An overview
        /// child adds its own children in its place, one level deep only, and any other child is
        /// added itself.
        /// </summary>
        public void InitializeDescendants()
        {
            DescendantPages.Clear();
            foreach (NavPageView page in ChildPages)
            {
                if (page.IsOverview)
                {
                    foreach (NavPageView descendantPage in page.ChildPages)
                        DescendantPages.Add(descendantPage);
                    continue;
                }
                DescendantPages.Add(page);
            }
        }
    }
}
