// Stand-in for Xamarin.Forms' Android platform and Plugin.CurrentActivity: the real Forms core runs
// on it; pages are not drawn, what a person would see of them is shown as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.Content;
using Android.OS;
using Xamarin.Forms.Internals;
using Enumerable = System.Linq.Enumerable;
using Xamarin.Forms.Platform.Android;

namespace Plugin.CurrentActivity
{
    public class CurrentActivity
    {
        /// <summary>
        /// Holds only what the app assigns; nothing here follows activities as they start and stop,
        /// as the plugin does once it is initialised.
        /// </summary>
        public global::Android.App.Activity Activity { get; set; }
    }

    public static class CrossCurrentActivity
    {
        public static CurrentActivity Current { get; } = new CurrentActivity();
    }
}

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target)
        {
        }
    }

    public static class Forms
    {
        /// <summary>
        /// Only installs the platform services below and registers renderers; the context and
        /// bundle are ignored.
        /// </summary>
        public static void Init(Context activity, Bundle bundle)
        {
            Device.PlatformServices = new AndroidPlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class AndroidPlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Handset.IsMainThread;

        /// <summary>
        /// Always light here, whatever the device's night mode, unlike Android, where it follows
        /// the system setting.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Handset.Post(action);

        public Ticker CreateTicker() => new LooperTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 14;
                case NamedSize.Large: return 22;
                case NamedSize.Medium: return 17;
                default: return 14;
            }
        }

        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// The stand-in has no network.
        /// </summary>
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => Task.FromResult<Stream>(null);

        /// <summary>
        /// No isolated storage here: callers get null, unlike Xamarin.Forms on Android, which
        /// returns a store for the app.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => null;

        public void OpenUriAction(Uri uri) =>
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity.StartActivity(new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(uri.ToString())));

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            void Tick()
            {
                if (callback())
                    Handset.PostDelayed(Tick, (long)interval.TotalMilliseconds);
            }
            Handset.PostDelayed(Tick, (long)interval.TotalMilliseconds);
        }

        public void QuitApplication() => Java.Lang.JavaSystem.Exit(0);

        /// <summary>
        /// Nothing is measured: an empty size request comes back, where Android measures the native
        /// view.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest();
    }

    class LooperTicker : Ticker
    {
        Timer _timer;

        protected override void EnableTimer() => _timer = new Timer(_ => Handset.Post(() => SendSignals()), null, 0, 16);

        protected override void DisableTimer() => _timer?.Dispose();
    }
}

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer
    {
        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        public static int TabLayoutResource { get; set; }

        public static int ToolbarResource { get; set; }

        /// <summary>
        /// Shows the application's page: its elements with an [ExportRenderer] get their renderer,
        /// alerts and modal pages are shown as text.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                Handset.Show("alert", string.Join(" | ", new[] { alert.Title, alert.Message, alert.Accept, alert.Cancel }.Where(s => s != null)));
                // No dialog waits for a person: every alert's task completes at once with false,
                // as if Cancel were chosen, whereas Android shows a dialog and waits for the
                // answer.
                alert.SetResult(false);
            });
            application.ModalPushed += (sender, e) => ShowPage(e.Modal);
            application.ModalPopped += (sender, e) => Handset.Show("screen", "closed " + e.Modal.GetType().Name);
            if (application.MainPage is MasterDetailPage menu)
            {
                menu.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(MasterDetailPage.IsPresented))
                        Handset.Show("menu", menu.IsPresented ? "open" : "closed");
                };
            }
            ShowPage(application.MainPage);
        }

        void ShowPage(Page page)
        {
            foreach (var element in Tree(page))
            {
                if (element is Page shown)
                {
                    shown.IsPlatformEnabled = true;
                    if (!(shown is MasterDetailPage))
                        Handset.Show("screen", string.Join(" | ", Enumerable.Prepend(Tree(shown).Skip(1).Select(Describe).Where(s => s != null), shown.GetType().Name)));
                }
                var renderer = Registrar.Registered.GetHandlerType(element.GetType());
                if (renderer != null)
                    ((IVisualElementRenderer)Activator.CreateInstance(renderer, this)).SetElement((VisualElement)element);
            }
        }

        /// <summary>
        /// The element and all below it, in the order they stand on the page.
        /// </summary>
        static IEnumerable<Element> Tree(Element element) =>
            Enumerable.Prepend(((IElementController)element).LogicalChildren.SelectMany(Tree), element);

        static string Describe(Element element)
        {
            switch (element)
            {
                case Label label: return label.Text;
                case Button button: return "[" + button.Text + "]";
                case Switch toggle: return toggle.StyleId + (toggle.IsToggled ? " (on)" : " (off)");
                default: return null;
            }
        }

        /// <summary>
        /// A person taps the button or switch with that x:Name or text on the page in front, opening the menu first where it is in it.
        /// </summary>
        internal static void Tap(string nameOrText)
        {
            var front = Application.Current.MainPage.Navigation.ModalStack.LastOrDefault() ?? Application.Current.MainPage;
            var elements = Tree(front).ToList();
            var target = elements.OfType<Page>().Where(p => NameScope.GetNameScope(p) != null).Select(p => p.FindByName(nameOrText)).FirstOrDefault(e => e != null)
                ?? elements.OfType<Button>().FirstOrDefault(b => b.Text == nameOrText);
            if (front is MasterDetailPage menu && Tree(menu.Master).Contains(target))
                menu.IsPresented = true;
            if (target is Button button)
                button.SendClicked();
            else if (target is Switch toggle)
            {
                toggle.IsToggled = !toggle.IsToggled;
                Handset.Show("screen", Describe(toggle));
            }
            else
                Handset.Show("device", "nothing to tap: " + nameOrText);
        }

        protected internal override void OnDestroy()
        {
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            base.OnDestroy();
        }
    }
}

namespace Xamarin.Forms.Platform.Android.AppCompat
{
    public abstract class ViewRenderer<TView, TNativeView> : global::Android.Views.View, IVisualElementRenderer
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        /// <summary>
        /// Only kept here; the control is not added to the renderer's view, as Xamarin.Forms does.
        /// </summary>
        protected void SetNativeControl(TNativeView control) => Control = control;

        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            Element = (TView)element;
            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }
    }
}
