namespace Keybinder
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;

    /// <summary>
    /// Bindable object.
    /// </summary>
    public abstract class BindableObject : INotifyPropertyChanged
    {
        #region Static Fields

        /// <summary>
        /// The cached event arguments.
        /// </summary>
        private static readonly Dictionary<string, PropertyChangedEventArgs> eventArgsCache =
            new Dictionary<string, PropertyChangedEventArgs>();

        #endregion

        #region Public Events

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Static Methods

        /// <summary>
        /// Gets the property changed event arguments for the property name.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns>Property changed event arguments.</returns>
        private static PropertyChangedEventArgs GetPropertyChangedEventArgs(string propertyName)
        {
            // The cache is shared by every instance and every type. It holds one argument object
            // per property name, so repeated notifications do no allocation.
            PropertyChangedEventArgs eventArgs;
            if (!eventArgsCache.TryGetValue(propertyName, out eventArgs))
            {
                eventArgs = new PropertyChangedEventArgs(propertyName);
                // The dictionary has no lock, so notifications are expected on a single thread. A
                // concurrent first use of the same name could throw on Add.
                eventArgsCache.Add(propertyName, eventArgs);
            }

            return eventArgs;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Notify listeners of the property change.
        /// </summary>
        /// <param name="propertyName">Name of the changed property.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            // The handler is read twice here. A subscriber that detaches between the check and the
            // call would get a null reference on another thread.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, GetPropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Checks whether this object has a property with the
        /// specified name. Calls to this method are only
        /// compiled into a Debug build.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [Conditional("DEBUG"), DebuggerStepThrough]
        private void VerifyPropertyName(string propertyName)
        {
            // Verify that the property name matches a real
            // instance property on this object.
            if (this.GetType().GetProperty(
                propertyName,
                System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance) == null)
            {
                // Only the message is built here and nothing is raised or logged. Because of the
                // Conditional attribute, calls to this method vanish from release builds.
                string msg = "OnPropertyChanged called on unknown property name \"{0}\" on type \"{1}\".";
                msg = string.Format(msg, propertyName, this.GetType());
            }
        }
        #endregion
    }
}
