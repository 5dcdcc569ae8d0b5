/*
 * Flattens its child pages one level into DescendantPages so that a single view can list every
 * settings page at once; InitializeDescendants must run after the child pages are in place.
 */
using System.Collections.ObjectModel;

namespace Consolidator.ViewModels.Systems
{
    /// <summary>
    /// Wrapper object to gather all System Settings pages together 
    /// </summary>
    class SystemSettingsOverviewVM : Consolidator.Framework.NavPageView
    {
        /// <summary>
        /// Collection of System Settings pages for display
        /// </summary>
        public ObservableCollection<Consolidator.Framework.NavPageView> DescendantPages { get; set; } = new ObservableCollection<Consolidator.Framework.NavPageView>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SystemSettingsOverviewVM"/> class.
        /// </summary>
        public SystemSettingsOverviewVM()
        {
            base.NavMenuName = "System";
            base.PageTitleName = "System Settings Overview";
            // Marks this page as an overview, so a parent overview running InitializeDescendants
            // would list this page's children instead of the page itself.
            base.IsOverview = true;
        }
        /// <summary>
        /// Collects the child pages, taking the children of overview pages in their place
        /// </summary>
        public void InitializeDescendants()
        {
            // Cleared first so that a repeat call rebuilds the list rather than duplicating it.
            DescendantPages.Clear();
            foreach (Consolidator.Framework.NavPageView page in base.ChildPages)
            {
                if (page.IsOverview)
                {
                    // Only one level deep: an overview found among these grandchildren is added as
                    // it is.
                    foreach (Consolidator.Framework.NavPageView navigablePage in page.ChildPages)
                    {
                        DescendantPages.Add(navigablePage);
                    }
                }
                else
                {
                    DescendantPages.Add(page);
                }
            }
        }
    }
}
