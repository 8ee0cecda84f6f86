// Stand-in for the phone platform (Xamarin.Forms' iOS/Android host): it sets Forms' platform services,
// runs a main-thread loop, sends Appearing/Disappearing as a platform does when pages are shown or
// hidden, and prints each page it shows. No renderer: nothing is drawn.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public static class HostPlatform
    {
        static readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        static Thread mainThread;

        /// <summary>Where the shown pages are printed.</summary>
        public static TextWriter Log = Console.Out;

        /// <summary>The address each Device.OpenUri asked for, last first printed.</summary>
        public static readonly List<Uri> OpenedUris = new List<Uri>();

        /// <summary>
        /// Answers an alert or an action sheet: (title, message, buttons) gives the chosen button's text.
        /// The host prints them and reads the choice's number on the console; tests set their own.
        /// </summary>
        public static Func<string, string, string[], string> Answer = AskOnConsole;

        static string AskOnConsole(string title, string message, string[] buttons)
        {
            Log.WriteLine($"question: {title} {message}");
            for (int i = 0; i < buttons.Length; i++) Log.WriteLine($"  {i + 1}. {buttons[i]}");
            return int.TryParse(Console.ReadLine(), out var n) && n >= 1 && n <= buttons.Length ? buttons[n - 1] : buttons[buttons.Length - 1];
        }

        /// <summary>Starts the main-thread loop and sets Forms' platform services, once.</summary>
        public static void Init()
        {
            if (mainThread != null) return;
            var started = new ManualResetEventSlim();
            mainThread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new MainThreadContext());
                started.Set();
                foreach (var action in queue.GetConsumingEnumerable()) action();
            }) { IsBackground = true, Name = "Main" };
            mainThread.Start();
            started.Wait();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new HostDeviceInfo();
            DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
            MessagingCenter.Subscribe<Page, AlertArguments>(queue, Page.AlertSignalName, (page, alert) =>
                Task.Run(() => alert.SetResult(Answer(alert.Title, alert.Message, new[] { alert.Accept, alert.Cancel }.Where(b => b != null).ToArray()) == alert.Accept)));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(queue, Page.ActionSheetSignalName, (page, sheet) =>
                Task.Run(() => sheet.SetResult(Answer(sheet.Title, null, sheet.Buttons.Append(sheet.Destruction).Append(sheet.Cancel).Where(b => b != null).ToArray()))));
        }

        /// <summary>Runs the function on the main thread and waits for the task it returns.</summary>
        public static T Run<T>(Func<Task<T>> function)
        {
            if (Thread.CurrentThread == mainThread) return function().GetAwaiter().GetResult();
            var done = new TaskCompletionSource<T>();
            queue.Add(async () =>
            {
                try { done.SetResult(await function()); }
                catch (Exception e) { done.SetException(e); }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        public static void Run(Func<Task> function) => Run(async () => { await function(); return true; });

        /// <summary>Creates the application on the main thread and shows its pages as a platform does.</summary>
        public static T Start<T>(Func<T> create) where T : Application => Run(() =>
        {
            var app = create();
            Application.Current = app;
            app.PageAppearing += (s, page) => Log.WriteLine($"page: {page.GetType().Name} \"{page.Title}\"");
            app.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) app.MainPage?.SendDisappearing(); };
            app.PropertyChanged += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) Show(app.MainPage); };
            app.ModalPushed += (s, e) => { Below(app, e.Modal).SendDisappearing(); Show(e.Modal); };
            app.ModalPopped += (s, e) => { e.Modal.SendDisappearing(); Below(app, null).SendAppearing(); };
            Show(app.MainPage);
            return Task.FromResult(app);
        });

        static void Show(Page page)
        {
            if (page == null) return;
            Prepare(page);
            page.SendAppearing();
        }

        /// <summary>Follows the page's navigation and tabs; only the page shown on top appears.</summary>
        static void Prepare(Page page)
        {
            if (page is NavigationPage navigation)
            {
                navigation.Pushed += (s, e) => { Hide(navigation, e.Page); Enable(e.Page); e.Page.SendAppearing(); };
                foreach (var child in navigation.Navigation.NavigationStack) Enable(child);
                navigation.Popped += (s, e) => { e.Page.SendDisappearing(); navigation.CurrentPage.SendAppearing(); };
            }
            if (page is TabbedPage tabs)
            {
                foreach (var child in tabs.Children) Prepare(child);
                tabs.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(TabbedPage.CurrentPage)) tabs.CurrentPage?.SendDisappearing(); };
                tabs.CurrentPageChanged += (s, e) => tabs.CurrentPage.SendAppearing();
            }
            Enable(page);
        }

        /// <summary>Marks the page as shown by a platform, as a renderer does; its alerts wait for that.</summary>
        static void Enable(Page page) => page.IsPlatformEnabled = true;

        /// <summary>The page under the given modal page (or the top page when it is null).</summary>
        static Page Below(Application app, Page modal)
        {
            var stack = app.MainPage.Navigation.ModalStack;
            var index = modal == null ? stack.Count - 1 : stack.Count - 2;
            return index >= 0 ? stack[index] : app.MainPage;
        }

        static void Hide(NavigationPage navigation, Page pushed)
        {
            var stack = navigation.Navigation.NavigationStack;
            if (stack.Count > 1 && stack[stack.Count - 1] == pushed) stack[stack.Count - 2].SendDisappearing();
        }

        class MainThreadContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => { d(state); return Task.CompletedTask; });
        }

        class HostTicker : Ticker
        {
            Timer timer;
            protected override void EnableTimer() => timer = new Timer(_ => queue.Add(() => SendSignals()), null, 0, 16);
            protected override void DisableTimer() => timer?.Dispose();
        }

        class HostDeviceInfo : DeviceInfo
        {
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
            public bool IsInvokeRequired => Thread.CurrentThread != mainThread;
            public OSAppTheme RequestedTheme => OSAppTheme.Light;
            public string RuntimePlatform => Device.Android;
            public void BeginInvokeOnMainThread(Action action) => queue.Add(action);
            public Ticker CreateTicker() => new HostTicker();
            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
            public string GetHash(string input) => GetMD5Hash(input);
            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 20,
                NamedSize.Title => 24, NamedSize.Header => 28, _ => 14
            };
            public Color GetNamedColor(string name) => Color.Default;
            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new System.Net.Http.HttpClient().GetStreamAsync(uri, cancellationToken);
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
            public void OpenUriAction(Uri uri) { OpenedUris.Add(uri); Log.WriteLine($"open: {uri}"); }
            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => queue.Add(() => { if (!callback()) timer.Dispose(); }), null, interval, interval);
            }
            public void QuitApplication() => Environment.Exit(0);
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(0, 0));
        }
    }
}
