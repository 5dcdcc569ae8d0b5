/*
 * Holds the password entered in PasswordDialog: a number from 0 to 65535.
 */
using Consolidator.Framework;

namespace Consolidator.ViewModels
{
    public class PWDataVM : ViewModel
    {
        public ushort ValidationPassword { get; set; }
    }
}
