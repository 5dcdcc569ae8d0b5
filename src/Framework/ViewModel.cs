/*
 * Base for view models, supplying INotifyPropertyChanged and a debug-only check that a property
 * name exists on the object.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Consolidator.Framework
{
    public abstract class ViewModel : INotifyPropertyChanged
    {
        protected ViewModel()
        {
        }

        public virtual string DisplayName { get; protected set; }
        public virtual bool Flagged { get; protected set; }

        /// <summary>
        /// The Conditional attribute drops calls to this method from builds that do not define
        /// DEBUG.
        /// </summary>
        [Conditional("DEBUG"), DebuggerStepThrough]
        public void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real,  
            // public, instance property on this object.
            if (TypeDescriptor.GetProperties(this)[propertyName] == null)
            {
                string msg = "Invalid property name: " + propertyName;

                // ThrowOnInvalidPropertyName is never set here, so unless a subclass overrides it,
                // an unknown name passes silently.
                if (this.ThrowOnInvalidPropertyName)
                    throw new Exception(msg);
            }
        }

        protected virtual bool ThrowOnInvalidPropertyName { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name when a setter calls this without
        /// an argument.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>Marks a row view model that a list can hold as its selected item.</summary>
    public interface IBoxerSelectedItem { }
}
