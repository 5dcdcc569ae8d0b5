/*
 * Gives XAML and code shared keys for icon resources: each property builds a ComponentResourceKey
 * from the MyIcons type and a fixed name, so it matches a resource defined under that same type
 * and name.
 */
#nullable enable

using System.Security.Principal;
using System.Windows;

namespace Consolidator
{
    public static class MyIcons
    {
        /// <summary>
        /// A new key is built on every read, but keys compare by type and name, so each one still
        /// finds the same resource.
        /// </summary>
        public static ComponentResourceKey LogoIconGrayscale
        {
            get
            {
                return new ComponentResourceKey(typeof(MyIcons), "LogoIconGrayscale");
            }
        }

        public static ComponentResourceKey OpenIcon
        {
            get
            {
                return new ComponentResourceKey(typeof(MyIcons), "OpenIcon");
            }
        }

        public static ComponentResourceKey LoadIcon
        {
            get
            {
                return new ComponentResourceKey(typeof(MyIcons), "LoadIcon");
            }
        }

        public static ComponentResourceKey NewIcon
        {
            get
            {
                return new ComponentResourceKey(typeof(MyIcons), "NewIcon");
            }
        }

    }
}
