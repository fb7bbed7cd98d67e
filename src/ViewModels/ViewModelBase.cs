namespace Keybinder.ViewModels
{
    /// <summary>
    /// View model base.
    /// </summary>
    public abstract class ViewModelBase : BindableObject
    {
    }
}
