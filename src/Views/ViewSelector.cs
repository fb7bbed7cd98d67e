namespace Keybinder.Views
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Xml.Linq;

    /// <summary>
    /// View selector.
    /// </summary>
    public class ViewSelector : DataTemplateSelector
    {
        /// <summary>
        /// The root type.
        /// </summary>
        private static readonly TypeNode rootType;

        /// <summary>
        /// Initializes static members of the <see cref="ViewSelector"/> class.
        /// </summary>
        static ViewSelector()
        {
            // The root is object, so every item type falls under it. Reaching the root during
            // lookup means no view is registered for that type.
            rootType = new TypeNode(typeof(object));
        }

        /// <summary>
        /// Creates a registration for a view model type.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <param name="selectionFunction">The selection function.</param>
        /// <exception cref="System.ArgumentException">When the type is already registered.</exception>
        public static void Register<TViewModel>(Func<TViewModel, string, Type> selectionFunction) where TViewModel : class
        {
            var vmType = typeof(TViewModel);
            // The closest ancestor is the most specific registered type that this type derives
            // from. If that is the type itself, it is already registered.
            var parentNode = rootType.GetClosestAncestor(vmType);
            if (parentNode.Type == vmType)
            {
                throw new ArgumentException("Type " + vmType + " is already registered.");
            }

            var thisNode = new TypeNode(vmType)
                {
                    Parent = parentNode,
                    ViewFactory = new ViewFactory<TViewModel>(selectionFunction)
                };

            // Registered types that derive from the new type are moved under it. For example,
            // registering A after B (where B derives from A) re-parents B under A, so lookups for
            // B still reach B first.
            foreach (var node in parentNode.Children)
            {
                if (vmType.IsAssignableFrom(node.Type))
                {
                    thisNode.Children.Add(node);
                    node.Parent = thisNode;
                }
            }

            // Children are removed in a second pass because changing parentNode.Children while
            // enumerating it would throw.
            foreach (var node in thisNode.Children)
            {
                parentNode.Children.Remove(node);
            }

            parentNode.Children.Add(thisNode);
        }

        /// <summary>
        /// Registers the specified view model type with the specified view type.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <param name="selectionFunction">The selection function.</param>
        public static void Register<TViewModel>(Func<TViewModel, Type> selectionFunction) where TViewModel : class
        {
            // The container tag is ignored, so the view depends only on the view model.
            Register<TViewModel>((viewModel, container) => selectionFunction(viewModel));
        }

        /// <summary>
        /// Registers the specified view model type with the specified view type.
        /// </summary>
        /// <typeparam name="TViewModel">The type of the view model.</typeparam>
        /// <typeparam name="TView">The type of the view.</typeparam>
        public static void Register<TViewModel, TView>() where TViewModel : class where TView : UIElement
        {
            Register<TViewModel>(viewModel => typeof(TView));
        }

        /// <summary>
        /// Selects the template.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="container">The container.</param>
        /// <returns>The data template for the view.</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
            {
                return null;
            }

            var type = item.GetType();
            // GetClosestAncestor never returns null here, because every type is assignable to
            // object.
            var node = rootType.GetClosestAncestor(type);
            // The container must be a FrameworkElement, since its Tag is read. The cast throws for
            // other dependency objects.
            return GetView(node, item, (FrameworkElement)container);
        }

        /// <summary>
        /// Gets the view.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="item">The item.</param>
        /// <param name="container">The container.</param>
        /// <returns>View for the node and parameters.</returns>
        private DataTemplate GetView(TypeNode node, object item, FrameworkElement container)
        {
            // This is the recursion floor. A null return lets WPF fall back to its default item
            // presentation.
            if (node == rootType)
            {
                Console.Error.WriteLine("No view for this type is registered: {0}", item.GetType());
                return null;
            }

            var factory = node.ViewFactory;
            if (factory == null)
            {
                // A node without a factory, or whose factory declines with null, defers to its
                // parent. The nearest registered base type's view is used instead.
                return this.GetView(node.Parent, item, container);
            }

            var view = factory.GetView(item, container);
            if (view == null)
            {
                return this.GetView(node.Parent, item, container);
            }

            return view;
        }
        #region Nested Classes

        /// <summary>
        /// Type node.
        /// </summary>
        [DebuggerDisplay("{Type}")]
        private class TypeNode
        {
            /// <summary>
            /// Initializes a new instance of the <see cref="TypeNode"/> class.
            /// </summary>
            /// <param name="type">The type.</param>
            public TypeNode(Type type)
            {
                this.Type = type;
                this.Children = new List<TypeNode>();
            }
            #region Public Properties

            /// <summary>
            /// Gets the type.
            /// </summary>
            /// <value>
            /// The type.
            /// </value>
            public Type Type { get; private set; }

            /// <summary>
            /// Gets or sets the parent.
            /// </summary>
            /// <value>
            /// The parent.
            /// </value>
            public TypeNode Parent { get; set; }

            /// <summary>
            /// Gets the children.
            /// </summary>
            /// <value>
            /// The children.
            /// </value>
            public IList<TypeNode> Children { get; private set; }

            /// <summary>
            /// Gets or sets the view factory.
            /// </summary>
            /// <value>
            /// The view factory.
            /// </value>
            public IViewFactory ViewFactory { get; set; }
            #endregion

            #region Public Methods

            /// <summary>
            /// Gets the closest ancestor of the specified type, or this node.
            /// </summary>
            /// <param name="type">The type.</param>
            /// <returns>Closest ancestor for the type.</returns>
            public TypeNode GetClosestAncestor(Type type)
            {
                // This returns null only when the type does not fall under this node. The root
                // call on object never hits this case.
                if (!this.Type.IsAssignableFrom(type))
                {
                    return null;
                }

                // The first matching child wins. Registration keeps siblings unrelated to each
                // other, so at most one should match.
                foreach (var child in this.Children)
                {
                    if (child.Type.IsAssignableFrom(type))
                    {
                        return child.GetClosestAncestor(type);
                    }
                }

                return this;
            }
            #endregion
        }

        /// <summary>
        /// View factory for a specific view model type.
        /// </summary>
        /// <typeparam name="T">The type of the view model.</typeparam>
        private class ViewFactory<T> : IViewFactory
        {
            /// <summary>
            /// The selection function.
            /// </summary>
            private readonly Func<T, string, Type> selectionFunction;

            /// <summary>
            /// Initializes a new instance of the <see cref="ViewFactory&lt;T&gt;" /> class.
            /// </summary>
            /// <param name="selectionFunction">The selection function.</param>
            public ViewFactory(Func<T, string, Type> selectionFunction)
            {
                this.selectionFunction = selectionFunction;
            }

            /// <summary>
            /// Gets the view that fits the parameters.
            /// </summary>
            /// <param name="parameter">The parameter.</param>
            /// <param name="container">The container.</param>
            /// <returns>View that fits the parameters.</returns>
            /// <exception cref="System.ArgumentException">If the parameter is of an unsupported type.</exception>
            public DataTemplate GetView(object parameter, FrameworkElement container)
            {
                if (!(parameter is T))
                {
                    // The node's type is assignable from the item's type, so this throws only if
                    // the tree was built inconsistently.
                    throw new ArgumentException();
                }

                // The container's Tag, when it is a string, lets one view model pick different
                // views in different places. Otherwise null is passed.
                var type = this.selectionFunction((T)parameter, container.Tag as string);
                if (type == null)
                {
                    return null;
                }

                return CreateDataTemplate(type);
            }

            /// <summary>
            /// Creates the data template.
            /// </summary>
            /// <param name="viewType">Type of the view.</param>
            /// <returns>Data template for the view.</returns>
            private static DataTemplate CreateDataTemplate(Type viewType)
            {
                XNamespace presentation =
                    @"http://schemas.microsoft.com/winfx/2006/xaml/presentation";
                // The view's namespace and assembly are mapped to an XML namespace so that
                // XamlReader can resolve the view type by name.
                XNamespace viewSpace = string.Format(
                    "clr-namespace:{0};assembly={1}",
                    viewType.Namespace,
                    viewType.Assembly);

                var element = new XElement(
                    presentation + "DataTemplate",
                    new XElement(viewSpace + viewType.Name));
                // A random prefix is declared for the view namespace so that the serialized XAML
                // has an explicit xmlns and does not clash with other prefixes.
                element.SetAttributeValue(XNamespace.Xmlns + GetRandomString(), viewSpace);

                var data = element.ToString();
                // Parsing XAML is slow, and a new template is built on every selection, with no
                // caching.
                return XamlReader.Parse(data) as DataTemplate;
            }

            private static string GetRandomString()
            {
                var result = Guid.NewGuid().ToString("N");
                // Adding 17 moves hex digits 0 to 9 onto the letters A to J, and moves a to f onto
                // letters further along, so the prefix is a valid XML name that never starts with
                // a digit.
                var extended = result.Select(c => (char)(c + 17)).ToArray();
                return new string(extended);
            }
        }

        /// <summary>
        /// Interface for view factories.
        /// </summary>
        private interface IViewFactory
        {
            /// <summary>
            /// Gets the view that fits the parameters.
            /// </summary>
            /// <param name="parameter">The parameter.</param>
            /// <param name="container">The container.</param>
            /// <returns>View that fits the parameters.</returns>
            DataTemplate GetView(object parameter, FrameworkElement container);
        }
        #endregion
    }
}
