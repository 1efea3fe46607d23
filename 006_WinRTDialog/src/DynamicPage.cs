/*
 * Generates a page's controls at runtime from a view model passed as the navigation parameter. On
 * load, each property declared directly on the view model's type that carries an EntryAttribute
 * goes to control creators in order: first a creator type the attribute names, then the registered
 * custom creators, then the six built-in ones. The creators live in static dictionaries shared by
 * every page. Created controls are appended to Controls with optional spacer borders, and
 * OnCompleted runs once all properties are processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using WinRT.Dialog.Creators;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Navigation;

namespace WinRT.Dialog
{
    public abstract class DynamicPage : Page
    {
        protected DynamicViewModel ViewModel { get; set; }
        protected List<UIElement> Controls { get; set; }
        /// <summary>
        /// Holds creators registered through AddCreator, keyed by creator type. They are consulted
        /// when the attribute names no creator or the named one declines.
        /// </summary>
        protected static Dictionary<Type, IDynamicControlCreator> CustomCreators { get; private set; }
        protected static Dictionary<Type, IDynamicControlCreator> NativeCreators { get; private set; }
        /// <summary>
        /// Instances of creator types named by EntryAttribute.CreatorType, built on first use by
        /// GetCreator and then reused by all pages.
        /// </summary>
        protected static Dictionary<Type, IDynamicControlCreator> CachedCreators { get; private set; }

        static DynamicPage()
        {
            CustomCreators = new Dictionary<Type, IDynamicControlCreator>();
            NativeCreators = new Dictionary<Type, IDynamicControlCreator>();
            CachedCreators = new Dictionary<Type, IDynamicControlCreator>();
            InitializeCreators();
        }

        protected DynamicPage()
        {
            this.Controls = new List<UIElement>();
            this.Loaded += OnPageLoaded;
        }

        /// <summary>
        /// T needs a public parameterless constructor and must implement IDynamicControlCreator, or
        /// the cast throws; registering the same T twice makes Dictionary.Add throw.
        /// </summary>
        public static void AddCreator<T>()
        {
            CustomCreators.Add(typeof(T), (IDynamicControlCreator)Activator.CreateInstance(typeof(T)));
        }

        protected static void InitializeCreators()
        {
            NativeCreators.Add(typeof(StringControlCreator), Activator.CreateInstance<StringControlCreator>());
            NativeCreators.Add(typeof(BooleanControlCreator), Activator.CreateInstance<BooleanControlCreator>());
            NativeCreators.Add(typeof(CommandControlCreator), Activator.CreateInstance<CommandControlCreator>());
            NativeCreators.Add(typeof(DateTimeControlCreator), Activator.CreateInstance<DateTimeControlCreator>());
            NativeCreators.Add(typeof(EnumerableControlCreator), Activator.CreateInstance<EnumerableControlCreator>());
            NativeCreators.Add(typeof(EnumerationControlCreator), Activator.CreateInstance<EnumerationControlCreator>());
        }

        /// <summary>
        /// Returns the stored instance for the type, or builds one with its parameterless
        /// constructor and stores it, so each creator type is instantiated once per dictionary.
        /// </summary>
        protected IDynamicControlCreator GetCreator(Type type, Dictionary<Type, IDynamicControlCreator> source)
        {
            if (source.ContainsKey(type)) return source[type];

            IDynamicControlCreator creator = (IDynamicControlCreator)Activator.CreateInstance(type);
            source.Add(type, creator);
            return creator;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The navigation parameter must be a DynamicViewModel or the cast throws; GenerateUI
            // reads this value when the page loads.
            this.ViewModel = (DynamicViewModel)e.Parameter;
        }

        protected virtual async Task GenerateUI()
        {
            await this.Dispatcher.RunAsync(CoreDispatcherPriority.High, () =>
            {
                this.DataContext = ViewModel;
                var typeInfo = ViewModel.GetType().GetTypeInfo();

                var properties = typeInfo.DeclaredProperties.Where(x => x.GetCustomAttribute<EntryAttribute>() != null);
                foreach (var property in properties)
                {
                    var attribute = property.GetCustomAttribute<EntryAttribute>();
                    if (attribute.CreatorType != null)
                    {
                        // A named type that does not implement the interface throws here, before
                        // GetCreator tries to instantiate and cast it.
                        if (typeof(IDynamicControlCreator).GetTypeInfo().IsAssignableFrom(attribute.CreatorType.GetTypeInfo()) == false) throw new InvalidOperationException();

                        var creator = this.GetCreator(attribute.CreatorType, DynamicPage.CachedCreators);
                        // When the named creator accepts, continue skips the custom and native
                        // creators; when it declines, the property falls through to them.
                        if (creator.CanCreate(property, attribute))
                        {
                            this.AddControl(creator.Create(property, attribute, ViewModel), property);
                            continue;
                        }

                    }

                    // Each custom and native creator whose CanCreate accepts the property adds its
                    // own control. A string property with an AssociatedCollection, for example,
                    // passes both the string and the collection checks.
                    foreach (var pair in DynamicPage.CustomCreators)
                    {
                        var creator = pair.Value;
                        if (creator.CanCreate(property, attribute)) this.AddControl(creator.Create(property, attribute, ViewModel), property);
                    }

                    foreach (var pair in DynamicPage.NativeCreators)
                    {
                        var creator = pair.Value;
                        if (creator.CanCreate(property, attribute)) this.AddControl(creator.Create(property, attribute, ViewModel), property);
                    }
                }

                this.OnCompleted();
            });
        }

        protected abstract void OnCompleted();

        private void AddControl(UIElement control, PropertyInfo property)
        {
            var spacingAttribute = property.GetCustomAttribute<SpacingAttribute>();
            // For example, Spacing(SpacingMode.Large) with Position Top places a Border of height
            // 19 before the control.
            if (spacingAttribute != null && spacingAttribute.Position == SpacingPosition.Top) this.Controls.Add(new Border() { Height = spacingAttribute.Value });
            this.Controls.Add(control);
            if (spacingAttribute != null && spacingAttribute.Position == SpacingPosition.Bottom) this.Controls.Add(new Border() { Height = spacingAttribute.Value });
        }

        private async void OnPageLoaded(object sender, RoutedEventArgs args)
        {
            await this.GenerateUI();
        }
    }
}
