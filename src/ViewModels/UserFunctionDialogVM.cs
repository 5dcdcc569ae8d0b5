/*
 * Stores the Configuration and builds user_function as a new UserFunction from the one passed in,
 * so the dialog works on that new object. The dialog picks a group of the two-level menu that
 * UserFunction.init_Group builds, a function of that group and, when the function takes one, its
 * target; each pick is written into user_function, which the caller reads after OK.
 */
using Consolidator.Core;
using Consolidator.Framework;
using System.Collections.Generic;
using System.Linq;


namespace Consolidator.ViewModels
{
    public class UserFunctionDialogVM : ViewModel
    {
        private readonly Configuration cfg;
        public UserFunction user_function;
        private readonly bool isDI;
        private readonly bool supportsPressHoldRelease;

        /// <summary>
        /// The top level of the menu: a key below UserFunction.GRP_0 is a function listed there
        /// directly, and GRP_0 + g is the group g.
        /// </summary>
        public Dictionary<int, string> Groups { get; } = new Dictionary<int, string>();

        private Dictionary<int, string> _functions = new Dictionary<int, string>();
        public Dictionary<int, string> Functions
        {
            get => _functions;
            set { _functions = value; OnPropertyChanged("Functions"); }
        }

        /// <summary>
        /// Keyed by ext; empty when the function takes no target.
        /// </summary>
        private Dictionary<int, string> _targets = new Dictionary<int, string>();
        public Dictionary<int, string> Targets
        {
            get => _targets;
            set { _targets = value; OnPropertyChanged("Targets"); }
        }

        private int _selectedGroup;
        /// <summary>
        /// Lists the functions of the group, or the top-level function alone, and keeps the
        /// current function when the list holds it; otherwise the first one is chosen.
        /// </summary>
        public int SelectedGroup
        {
            get => _selectedGroup;
            set
            {
                _selectedGroup = value;
                OnPropertyChanged("SelectedGroup");

                List<int> funcs = value < UserFunction.GRP_0 ? new List<int> { value }
                    : UserFunction.init_Group(cfg, (UserFunction.Group)(value - UserFunction.GRP_0), isDI, supportsPressHoldRelease);
                Functions = funcs.ToDictionary(f => f, f => UserFunction.GetText((UserFunction.Func)f));
                SelectedFunction = funcs.Contains((int)user_function.func) ? (int)user_function.func : funcs.FirstOrDefault();
            }
        }

        /// <summary>
        /// Lists the targets of the function. The ext held so far stays while the list holds it,
        /// otherwise the first target is taken (0 when the function has none).
        /// </summary>
        public int SelectedFunction
        {
            get => (int)user_function.func;
            set
            {
                user_function.func = (UserFunction.Func)value;
                List<int> exts = UserFunction.init_Func(cfg, user_function.func) ?? new List<int>();
                Targets = exts.ToDictionary(e => e, e => UserFunction.GetText(cfg, user_function.func, (byte)e));
                if (!exts.Contains(user_function.ext)) user_function.ext = (byte)exts.FirstOrDefault();
                OnPropertyChanged("SelectedFunction");
                OnPropertyChanged("SelectedTarget");
                OnPropertyChanged("FullText");
            }
        }

        public int SelectedTarget
        {
            get => user_function.ext;
            set
            {
                user_function.ext = (byte)value;
                OnPropertyChanged("SelectedTarget");
                OnPropertyChanged("FullText");
            }
        }

        public string FullText => UserFunction.GetFullText(cfg, user_function);

        public UserFunctionDialogVM(Configuration config, UserFunction uf, bool isDigitalInput = false, bool supportsPressHoldRelease = false)
        {
            cfg = config;
            user_function = new UserFunction(uf);
            isDI = isDigitalInput;
            this.supportsPressHoldRelease = supportsPressHoldRelease;

            foreach (int i in UserFunction.init_Group(cfg, UserFunction.Group.ROOT, isDI, supportsPressHoldRelease))
            {
                Groups.Add(i, i < UserFunction.GRP_0 ? UserFunction.GetText((UserFunction.Func)i) : UserFunction.GetText((UserFunction.Group)(i - UserFunction.GRP_0)));
            }
            UserFunction.Group group = UserFunction.GetGroup(user_function.func);
            SelectedGroup = group == UserFunction.Group.ROOT ? (int)user_function.func : UserFunction.GRP_0 + (int)group;
        }
    }
}
