/*
 * Declares an empty class with a constructor that does nothing.
 */
using Consolidator.Core;
using Consolidator.Framework;

namespace Consolidator.ViewModels.Systems
{
    class DateAndTimeVM
    {
        public DateAndTimeVM()
        {
        }
    }
}
