// Stand-in for the phone platform that hosts the app: what the Android project does for a
// Xamarin.Forms app (platform services, main thread, timers, app start, Appearing/Disappearing,
// alerts and action sheets) and no more. The screen and touch are in Pantalla.cs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>The phone's main thread: a queue of work run on one thread, that awaits return to.</summary>
    public class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        int _operations, _http;
        long _lastWork = Environment.TickCount64;
        public Thread Thread { get; private set; }
        public Exception LastError { get; private set; }

        public override void Post(SendOrPostCallback d, object state) => _queue.Add(() => d(state));
        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread) d(state); else Invoke(() => d(state)).Wait();
        }
        public override SynchronizationContext CreateCopy() => this;
        public override void OperationStarted() => Interlocked.Increment(ref _operations);
        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);
        public void HttpStarted() => Interlocked.Increment(ref _http);
        public void HttpEnded() => Interlocked.Decrement(ref _http);

        public void Start()
        {
            Thread = new Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var work in _queue.GetConsumingEnumerable())
                {
                    try { work(); }
                    catch (Exception ex) { LastError = ex; Console.Error.WriteLine("app error: " + ex); }
                    _lastWork = Environment.TickCount64;
                }
            }) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public Task Invoke(Action action)
        {
            var done = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(_ => { try { action(); done.SetResult(true); } catch (Exception ex) { done.SetException(ex); } }, null);
            return done.Task;
        }

        /// <summary>True while the app waits on the person (an alert open): work it awaits then counts as idle.</summary>
        public Func<bool> Waiting { get; set; } = () => false;

        bool Busy => _queue.Count > 0 || Environment.TickCount64 - Volatile.Read(ref _lastWork) < 150
                     || ((Volatile.Read(ref _operations) > 0 || Volatile.Read(ref _http) > 0) && !Waiting());

        /// <summary>Waits until nothing runs, nothing is queued and no request is out (or the timeout passes).</summary>
        public bool WaitIdle(int timeoutMs = 20000)
        {
            var end = Environment.TickCount64 + timeoutMs;
            int quiet = 0;
            while (Environment.TickCount64 < end)
            {
                Thread.Sleep(25);
                quiet = Busy ? 0 : quiet + 1;
                if (quiet >= 8) return true;
            }
            return false;
        }
    }

    /// <summary>The platform services that Xamarin.Forms asks the phone for.</summary>
    class PlatformServices : IPlatformServices, ISystemResourcesProvider
    {
        readonly MainLoop _loop;
        public PlatformServices(MainLoop loop) { _loop = loop; }
        public bool IsInvokeRequired => Thread.CurrentThread != _loop.Thread;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Light;
        public void BeginInvokeOnMainThread(Action action) => _loop.Post(_ => action(), null);
        public Ticker CreateTicker() => new LoopTicker(_loop);
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();
        public string GetHash(string input) => GetMD5Hash(input);
        public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input))).ToLowerInvariant();
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size switch { NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Large => 22, NamedSize.Title => 24, _ => 14 };
        public Color GetNamedColor(string name) => Color.Default;
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => new System.Net.Http.HttpClient().GetStreamAsync(uri);
        public IIsolatedStorageFile GetUserStoreForApplication() => new AppStorage();
        public void OpenUriAction(Uri uri) => Telefono.Current.Opened.Add(uri.ToString());
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => _loop.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }
        public void QuitApplication() { }
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(new Size(100, 20));
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>The app's private storage (image cache), in a folder of the machine's temp directory.</summary>
    class AppStorage : IIsolatedStorageFile
    {
        static readonly string Root = Path.Combine(Path.GetTempPath(), "phone-stand-in-store");
        static string Full(string path) => Path.Combine(Root, path);
        public Task CreateDirectoryAsync(string path) => Task.FromResult(Directory.CreateDirectory(Full(path)));
        public Task<bool> GetDirectoryExistsAsync(string path) => Task.FromResult(Directory.Exists(Full(path)));
        public Task<bool> GetFileExistsAsync(string path) => Task.FromResult(File.Exists(Full(path)));
        public Task<DateTimeOffset> GetLastWriteTimeAsync(string path) => Task.FromResult(new DateTimeOffset(File.GetLastWriteTimeUtc(Full(path))));
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access) => OpenFileAsync(path, mode, access, FileShare.Read);
        public Task<Stream> OpenFileAsync(string path, FileMode mode, FileAccess access, FileShare share) =>
            Task.FromResult<Stream>(new FileStream(Full(path), mode, access, share));
    }

    class LoopTicker : Ticker
    {
        readonly MainLoop _loop; Timer _timer;
        public LoopTicker(MainLoop loop) { _loop = loop; }
        protected override void EnableTimer() => _timer = new Timer(_ => _loop.Post(__ => SendSignals(), null), null, 16, 16);
        protected override void DisableTimer() { _timer?.Dispose(); _timer = null; }
    }

    class DeviceInfoStandIn : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(1080, 1920);
        public override Size ScaledScreenSize => new Size(360, 640);
        public override double ScalingFactor => 3;
    }

    /// <summary>Counts the HTTP requests the app has out, so "idle" waits for their answers.</summary>
    class HttpWatcher : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
    {
        readonly MainLoop _loop;
        public HttpWatcher(MainLoop loop) { _loop = loop; }
        public void OnNext(DiagnosticListener listener)
        {
            if (listener.Name == "HttpHandlerDiagnosticListener")
                listener.Subscribe(this, name => name == "System.Net.Http.Request" || name == "System.Net.Http.Response");
        }
        public void OnNext(KeyValuePair<string, object> e)
        {
            if (e.Key == "System.Net.Http.Request") _loop.HttpStarted();
            // The answer is read and handed to the main thread after this event: count it a little longer.
            else if (e.Key == "System.Net.Http.Response") Task.Delay(250).ContinueWith(_ => _loop.HttpEnded());
        }
        public void OnCompleted() { }
        public void OnError(Exception error) { }
    }

    /// <summary>The phone: starts the app on its main thread and keeps its pages and alerts.</summary>
    public class Telefono
    {
        public static Telefono Current { get; private set; }
        public MainLoop Loop { get; } = new MainLoop();
        public List<string> Opened { get; } = new List<string>();
        /// <summary>Alerts and action sheets waiting for an answer, oldest first.</summary>
        public List<object> Alerts { get; } = new List<object>();
        Page _shown;

        public static Telefono Start(Func<Application> createApp)
        {
            var phone = Current = new Telefono();
            ThreadPool.SetMinThreads(8, 8);
            DiagnosticListener.AllListeners.Subscribe(new HttpWatcher(phone.Loop));
            phone.Loop.Waiting = () => phone.Alerts.Count > 0;
            phone.Loop.Start();
            phone.Loop.Invoke(() =>
            {
                var services = new PlatformServices(phone.Loop);
                Device.PlatformServices = services;
                Device.Info = new DeviceInfoStandIn();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.RegisterSingleton<ISystemResourcesProvider>(services);
                MessagingCenter.Subscribe<Page, AlertArguments>(phone, Page.AlertSignalName, (p, a) => phone.Alerts.Add(a));
                MessagingCenter.Subscribe<Page, ActionSheetArguments>(phone, Page.ActionSheetSignalName, (p, a) => phone.Alerts.Add(a));
                var app = createApp();
                Application.Current = app;
                app.SendStart();
            }).Wait();
            // The first page may move the app on (a sign-in at start): wait until the page shown settles.
            phone.Run(() => { });
            return phone;
        }

        /// <summary>Runs an action on the main thread, then waits until the app is idle again.</summary>
        public void Run(Action action)
        {
            Loop.Invoke(() => { action(); Refresh(); }).Wait();
            while (true)
            {
                Loop.WaitIdle();
                if (Loop.Invoke(Refresh).ContinueWith(_ => _changed).Result == false) break;
            }
        }

        bool _changed;

        /// <summary>The page on screen: the top modal page, else the main page's current page.</summary>
        public Page Shown
        {
            get
            {
                var main = Application.Current?.MainPage;
                if (main == null) return null;
                var modal = main.Navigation.ModalStack;
                Page page = modal.Count > 0 ? modal[modal.Count - 1] : main;
                while (page is IPageContainer<Page> container && container.CurrentPage != null) page = container.CurrentPage;
                return page;
            }
        }

        /// <summary>Marks every page as shown on the platform, and sends Appearing/Disappearing when the page on screen changes.</summary>
        void Refresh()
        {
            _changed = false;
            var main = Application.Current?.MainPage;
            if (main == null) return;
            foreach (var page in new[] { main }.Concat(main.Navigation.ModalStack).Concat(main.Navigation.NavigationStack))
                ((IVisualElementController)page).IsPlatformEnabled = true;
            var shown = Shown;
            if (shown == _shown) return;
            _changed = true;
            var old = _shown;
            _shown = shown;
            old?.SendDisappearing();
            shown?.SendAppearing();
        }
    }
}
