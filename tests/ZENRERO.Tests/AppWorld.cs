using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Backend;
using Host;
using Newtonsoft.Json.Linq;
using Xamarin.Forms;
using ZENRERO.DataStore.Implementation;
using ZENRERO.Helpers;
using ZENRERO.ViewModels;

// The app keeps its settings, its local store and the host's main thread per process.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace ZENRERO.Tests
{
    /// <summary>
    /// The app as a user runs it: the backend stand-in on a free port over the sample data plus the
    /// rows the test writes, fresh preferences and local store, and the app started by the host stand-in.
    /// </summary>
    public sealed class AppWorld : IDisposable
    {
        static readonly string root = Path.Combine(Path.GetTempPath(), "zenrero-tests-" + Guid.NewGuid().ToString("N"));

        static AppWorld()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "local"));
            HostPlatform.Init();
            HostPlatform.Log = TextWriter.Null;
        }

        public readonly string DataFolder = Path.Combine(root, Guid.NewGuid().ToString("N"));
        /// <summary>The alerts and action sheets the app showed, as "title message".</summary>
        public readonly List<string> Questions = new List<string>();
        /// <summary>Picks the button of an alert or action sheet; the last one (cancel) by default.</summary>
        public Func<string, string[], string> Choose = (title, buttons) => buttons.Last();
        public string Url;
        public App App;
        BackendServer backend;

        public AppWorld()
        {
            Directory.CreateDirectory(DataFolder);
            foreach (var file in Directory.GetFiles(Path.Combine(SampleFolder(), "data")))
                File.Copy(file, Path.Combine(DataFolder, Path.GetFileName(file)));
            var local = Path.Combine(root, "local");
            if (Directory.Exists(local)) Directory.Delete(local, true);
            Directory.CreateDirectory(local);
            HostPlatform.Answer = (title, message, buttons) =>
            {
                lock (Questions) Questions.Add(title + " " + message);
                return Choose(title, buttons);
            };
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();
        }

        static string SampleFolder([System.Runtime.CompilerServices.CallerFilePath] string path = null) =>
            Path.Combine(Path.GetDirectoryName(path), "..", "..", "stubs", "Backend");

        /// <summary>Adds rows to a table of the backend's data (before Start).</summary>
        public void Write(string table, params object[] rows)
        {
            var file = Path.Combine(DataFolder, table + ".json");
            var all = File.Exists(file) ? JArray.Parse(File.ReadAllText(file)) : new JArray();
            foreach (var row in rows) all.Add(JObject.FromObject(row));
            File.WriteAllText(file, all.ToString());
        }

        /// <summary>Rows of a backend table as they are now.</summary>
        public JArray Read(string table) => JArray.Parse(File.ReadAllText(Path.Combine(DataFolder, table + ".json")));

        /// <summary>Starts the backend and the app, as a first start of the process.</summary>
        public AppWorld Start()
        {
            if (backend == null)
            {
                backend = new BackendServer(DataFolder, new Uri(Url).Port);
                backend.Start();
            }
            Settings.BackendUrl = Url;
            StoreManagerGen.MobileService = null;
            App = HostPlatform.Start(() => new App());
            return this;
        }

        /// <summary>Starts the app and signs in as the sample's sales person, up to the synced tab page.</summary>
        public AppWorld SignIn(string email = "commercial@exemple.fr", string password = "demo")
        {
            Start();
            var login = Until(() => Top<LoginPageModel>());
            Run(() => { login.Email = email; login.Password = password; login.LoginCommand.Execute(null); });
            Until(() => App.MainPage is TabbedPage);
            return this;
        }

        public T Run<T>(Func<T> function) => HostPlatform.Run(() => Task.FromResult(function()));
        public void Run(Action action) => Run(() => { action(); return true; });
        public T Run<T>(Func<Task<T>> function) => HostPlatform.Run(function);
        public void Run(Func<Task> function) => HostPlatform.Run(function);

        /// <summary>Waits until the value, read on the main thread, is set (not null, not false).</summary>
        public T Until<T>(Func<T> value, int seconds = 20)
        {
            var end = DateTime.UtcNow.AddSeconds(seconds);
            while (true)
            {
                var result = Run(value);
                if (result != null && !(result is bool b && !b)) return result;
                if (DateTime.UtcNow > end) throw new TimeoutException("the app did not reach the expected state");
                Thread.Sleep(50);
            }
        }

        /// <summary>The page on top: the last modal, or the current tab's current page.</summary>
        public Page TopPage => Run(FindTop);

        Page FindTop()
        {
            var modals = App.MainPage.Navigation.ModalStack;
            Page page = modals.Count > 0 ? modals[modals.Count - 1] : App.MainPage;
            while (page is MultiPage<Page> || page is NavigationPage)
                page = page is NavigationPage n ? n.CurrentPage : ((MultiPage<Page>)page).CurrentPage;
            return page;
        }

        /// <summary>The page model of the page on top when it is a T, else null.</summary>
        public T Top<T>() where T : class => Run(() => FindTop().BindingContext as T);

        public void Dispose()
        {
            backend?.Dispose();
            Run(() => Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAllAsync(false));
        }
    }
}
