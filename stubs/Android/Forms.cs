// Stand-in for Xamarin.Forms' Android platform: sets Xamarin.Forms up on the device stand-in and
// shows the app's pages as the platform does: platform-enabled, sent Appearing, with their
// registered renderer; alerts and action sheets go to the screen.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.OS;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    public sealed class ExportRendererAttribute : HandlerAttribute
    {
        public ExportRendererAttribute(Type handler, Type target) : base(handler, target) { }
    }

    public static class Forms
    {
        public static Android.Content.Context Context { get; private set; }

        public static void Init(Activity activity, Bundle bundle)
        {
            Context = activity;
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            Registrar.RegisterAll(new[] { typeof(ExportRendererAttribute) });
        }

        class PhoneInfo : DeviceInfo
        {
            /// <summary>
            /// Fixed sizes here, where Xamarin.Forms reads them from the device's display.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 1920);
            public override Size ScaledScreenSize => new Size(360, 640);
            public override double ScalingFactor => 3;
        }

        class SystemResourcesProvider : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => Thread.CurrentThread != Host.MainThread;
            public string RuntimePlatform => Device.Android;
            /// <summary>
            /// Always Light here; on Android it follows the system's night mode setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public void BeginInvokeOnMainThread(Action action) => Host.Post(action);

            public Ticker CreateTicker() => new TimerTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            /// <summary>
            /// Large gives 22 and every other named size gives 14, while Xamarin.Forms on Android
            /// gives each named size its own value.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size == NamedSize.Large ? 22 : 14;

            /// <summary>
            /// Default for every name, where Xamarin.Forms on Android gives the platform colors it
            /// knows by name.
            /// </summary>
            public Color GetNamedColor(string name) => Color.Default;

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new HttpClient().GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// Throws here; Xamarin.Forms on Android returns the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            /// <summary>
            /// Only prints the address; Xamarin.Forms on Android starts a VIEW intent for it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Host.Show("[uri] " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => Host.Post(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public void QuitApplication() { }

            /// <summary>
            /// The same 100 by 40 size for every view, where Xamarin.Forms measures the native view
            /// against the constraints.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 40));
        }

        class TimerTicker : Ticker
        {
            Timer timer;

            protected override void EnableTimer() => timer = new Timer(_ => Host.Post(() => SendSignals()), null, 16, 16);

            protected override void DisableTimer() => timer?.Dispose();
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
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

    public class PageRenderer : global::Android.Views.View, IRegisterable
    {
        public Page Element { get; private set; }

        public void SetElement(Page page)
        {
            var old = Element;
            Element = page;
            OnElementChanged(new ElementChangedEventArgs<Page>(old, page));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<Page> e) { }
    }

    public class FormsApplicationActivity : Activity
    {
        protected void LoadApplication(Application application)
        {
            application.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    Platform.Show(application.MainPage);
            };
            application.ModalPushed += (sender, e) => Platform.Show(e.Modal);
            application.ModalPopped += (sender, e) => Host.Show("[closed] " + e.Modal.GetType().Name);
            Platform.Show(application.MainPage);
            application.SendStart();
        }
    }

    public static class Platform
    {
        static readonly Dictionary<VisualElement, PageRenderer> renderers = new Dictionary<VisualElement, PageRenderer>();

        static Platform()
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(renderers, Page.AlertSignalName, (page, alert) =>
            {
                Host.Show($"[alert] {alert.Title}: {alert.Message} [{alert.Accept}] [{alert.Cancel}]");
                alert.SetResult(Host.AnswerAlert(alert));
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(renderers, Page.ActionSheetSignalName, (page, sheet) =>
            {
                Host.Show($"[sheet] {sheet.Title}: [{sheet.Cancel}] [{sheet.Destruction}] [{string.Join("] [", sheet.Buttons)}]");
                sheet.SetResult(Host.AnswerSheet(sheet));
            });
        }

        public static PageRenderer GetRenderer(VisualElement element)
        {
            lock (renderers)
                return renderers.TryGetValue(element, out var renderer) ? renderer : null;
        }

        internal static void Show(Page page)
        {
            if (page == null || page.IsPlatformEnabled)
            {
                page?.SendAppearing();
                return;
            }
            page.IsPlatformEnabled = true;
            var renderer = Registrar.Registered.GetHandlerForObject<IRegisterable>(page) as PageRenderer;
            if (renderer != null)
            {
                lock (renderers)
                    renderers[page] = renderer;
                renderer.SetElement(page);
            }
            Host.Show($"[page] {page.GetType().Name} \"{page.Title}\"" + (renderer?.Background != null ? $" background #{renderer.Background.Id}" : ""));
            page.SendAppearing();
            if (page is MasterDetailPage flyout)
            {
                Show(flyout.Master);
                Show(flyout.Detail);
                flyout.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == nameof(MasterDetailPage.Detail))
                        Show(flyout.Detail);
                };
            }
            else if (page is NavigationPage navigation)
            {
                Show(navigation.CurrentPage);
                navigation.Pushed += (sender, e) =>
                {
                    var stack = navigation.Navigation.NavigationStack;
                    stack[stack.Count - 2].SendDisappearing();
                    Show(e.Page);
                };
                navigation.Popped += (sender, e) =>
                {
                    e.Page.SendDisappearing();
                    Show(navigation.CurrentPage);
                };
            }
        }
    }
}
