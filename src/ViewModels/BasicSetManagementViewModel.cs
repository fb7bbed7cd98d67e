namespace Keybinder.ViewModels
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;

    using Keybinder.Models;

    /// <summary>
    /// Shared logic between the two view models.
    /// </summary>
    public class BasicSetManagementViewModel : ViewModelBase
    {
        /// <summary>
        /// The available sets.
        /// </summary>
        private ObservableCollection<KeybindingSetViewModel> availableSets;

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicSetManagementViewModel" /> class.
        /// </summary>
        public BasicSetManagementViewModel()
        {
            // Storage may raise this off the UI thread, so the check and the insert are marshalled
            // through the dispatcher.
            Storage.ActiveSetChanged += (o, e) =>
            {
                if (Storage.ActiveSet == null)
                {
                    return;
                }

                if (!Storage.ActiveSet.IsSaved)
                {
                    // At most one unsaved set is kept, always at the front. Another unsaved active
                    // set is not added while one is already listed.
                    // This handler is attached before the collection below is assigned. If the
                    // event fires during construction, availableSets is still null.
                    Application.Current.Dispatcher.Invoke(
                        () =>
                        {
                            var unsavedSetPresent = this.availableSets.Any(vm => !vm.Set.IsSaved);
                            if (!unsavedSetPresent)
                            {
                                this.availableSets.Insert(0, GetViewModel(Storage.ActiveSet));
                            }
                        });
                }
            };

            this.availableSets = new ObservableCollection<KeybindingSetViewModel>();

            // An unsaved active set is shown first because it does not appear in the storage list
            // of saved sets.
            if (Storage.ActiveSet != null && !Storage.ActiveSet.IsSaved)
            {
                this.availableSets.Add(this.GetViewModel(Storage.ActiveSet));
            }

            foreach (var keybindingSet in Storage.AvailableSets)
            {
                this.availableSets.Add(GetViewModel(keybindingSet));
            }

            ((INotifyCollectionChanged)Storage.AvailableSets).CollectionChanged += AvailableSetsChanged;
        }
        /// <summary>
        /// Gets the available sets.
        /// </summary>
        /// <value>
        /// The available sets.
        /// </value>
        public ReadOnlyObservableCollection<KeybindingSetViewModel> AvailableSets
        {
            get
            {
                // Each read wraps the same inner list in a new read-only view. GetViewModel relies
                // on this to look up existing view models.
                return new ReadOnlyObservableCollection<KeybindingSetViewModel>(this.availableSets);
            }
        }

        /// <summary>
        /// Updates the available sets.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The e.</param>
        private void AvailableSetsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (KeybindingSet set in e.NewItems)
                    {
                        var vm = GetViewModel(set);
                        // GetViewModel returns the instance already in the list when one exists,
                        // so the reference equality check here skips duplicates.
                        var exists = this.availableSets.Any(i => i == vm);
                        if (!exists)
                        {
                            this.availableSets.Add(vm);
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (KeybindingSet set in e.OldItems)
                    {
                        // A Remove for a set that has no view model creates a fresh one, which is
                        // not in the list, so nothing is removed.
                        this.availableSets.Remove(GetViewModel(set));
                    }
                    break;
                case NotifyCollectionChangedAction.Reset:
                    // After a Reset the list is rebuilt from storage's saved sets. The unsaved set at
                    // the front and the existing view models, with their working edits, are kept.
                    var previous = this.availableSets.ToList();
                    this.availableSets.Clear();
                    foreach (var unsaved in previous.Where(i => !i.Set.IsSaved))
                    {
                        this.availableSets.Add(unsaved);
                    }
                    foreach (var keybindingSet in Storage.AvailableSets)
                    {
                        this.availableSets.Add(previous.FirstOrDefault(i => i.Set == keybindingSet) ?? GetViewModel(keybindingSet));
                    }
                    break;
                default:
                    // Replace and Move from storage are not handled and throw here.
                    throw new NotImplementedException();
            }
        }

        private KeybindingSetViewModel GetViewModel(KeybindingSet keybindingSet)
        {
            // SingleOrDefault throws if two view models wrap the same set. This holds only while
            // the list keeps one view model per set.
            var vm = this.AvailableSets.SingleOrDefault(i => i.Set == keybindingSet);
            if (vm == null)
            {
                vm = new KeybindingSetViewModel(keybindingSet);
            }
            return vm;
        }
    }
}
