namespace Keybinder.Models
{
    /// <summary>
    /// Keybinding set model.
    /// </summary>
    public class KeybindingSet : BindableObject
    {
        /// <summary>
        /// Title.
        /// </summary>
        private string title;

        /// <summary>
        /// The description.
        /// </summary>
        private string description;

        /// <summary>
        /// The file name.
        /// </summary>
        private string fileName;

        /// <summary>
        /// The is active.
        /// </summary>
        private bool isActive;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeybindingSet" /> class.
        /// </summary>
        public KeybindingSet()
        {
        }
        #region Properties

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title
        {
            get
            {
                return this.title;
            }

            set
            {
                if (this.title != value)
                {
                    this.title = value;
                    this.OnPropertyChanged("Title");
                }
            }
        }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description
        {
            get
            {
                return this.description;
            }

            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }

        /// <summary>
        /// Gets or sets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        public string FileName
        {
            get
            {
                return this.fileName;
            }

            set
            {
                if (this.fileName != value)
                {
                    this.fileName = value;
                    this.OnPropertyChanged("FileName");
                    // IsSaved derives from FileName, so its change notice is raised here.
                    // Listeners bound to IsSaved would otherwise not update.
                    this.OnPropertyChanged("IsSaved");
                }
            }
        }

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>
        /// The content.
        /// </value>
        public string Content
        {
            get
            {
                // The content is not cached on the model. Each read and write goes through
                // Storage, so a binding may repeat the storage access.
                return Storage.GetContent(this);
            }

            set
            {
                Storage.SetContent(this, value);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this set is saved.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is saved; otherwise, <c>false</c>.
        /// </value>
        public bool IsSaved
        {
            get
            {
                // A set counts as saved once it has a nonempty file name. Null and the empty
                // string both mean it has not been saved.
                return !string.IsNullOrEmpty(this.FileName);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is active.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is active; otherwise, <c>false</c>.
        /// </value>
        public bool IsActive
        {
            get
            {
                return this.isActive;
            }

            set
            {
                // IsActive only records state and raises a notice. Activation itself is done
                // through Storage, not here.
                if (this.isActive != value)
                {
                    this.isActive = value;
                    this.OnPropertyChanged("IsActive");
                }
            }
        }

        #endregion
    }
}
