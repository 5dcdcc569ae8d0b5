/*
 * Carries the chosen colour entry into and out of ColorDialogWindow.
 */
namespace Consolidator.ViewModels.Systems
{
    public class ColorDialogVM
    {
        public int ColorSelected { get; set; }
    }
}
