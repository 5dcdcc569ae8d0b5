/*
 * Stores the Configuration and builds user_function as a new UserFunction from the one passed in,
 * so the dialog works on that new object.
 */
using Consolidator.Core;
using Consolidator.Framework;


namespace Consolidator.ViewModels
{
    public class UserFunctionDialogVM : ViewModel
    {
        private readonly Configuration cfg;
        public UserFunction user_function;
        public UserFunctionDialogVM(Configuration config, UserFunction uf, bool isDigitalInput = false)
        {
            cfg = config;
            user_function = new UserFunction(uf);            
        }
    }
}
