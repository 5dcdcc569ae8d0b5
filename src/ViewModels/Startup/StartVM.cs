/*
 * Start page view model that carries the file I/O service and sets its display name.
 */
using Consolidator.Framework;

namespace Consolidator.ViewModels.Startup
{
    class StartVM : ViewModel
    {
        public FileIOServiceVM IOService { get; set; }
        public StartVM(FileIOServiceVM ioService)
        {
            IOService = ioService;
            base.DisplayName = "Get started";
        }
    }
}
