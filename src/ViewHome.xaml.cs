/*
 * Shows the home screen in a WebView2 control, chooses which page it loads, and drives login into
 * the station's web interface. WebViewLoadPage picks one of three paths: a bundled welcome page, a
 * local station checked by VerifyIsVistation with optional auto-login, or cloud remote access,
 * where WaitForVistationLoaded polls enter.php until the station reports valid. Error pages are
 * bundled HTML whose texts the DOMContentLoaded handler fills in by script, using resource keys
 * that ShowPageNotFound stores first. Messages posted from page script come back through
 * WebMessageReceived, where they restart the flow or switch MainWindow views.
 */
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ViSTATION.Preference;
using ViSTATION.Util.cloud;
using ViSTATION.Util.http;
using ViSTATION.Util.local;

namespace ViSTATION
{
    /// <summary>
    /// Interaction logic for ViewHome.xaml
    /// </summary>
    public partial class ViewHome : UserControl
    {
        /// <summary>
        /// Set only by the two-argument constructor, so they stay null when the parameterless
        /// constructor is used.
        /// </summary>
        public MainWindow.DelegateLoadView LoadView;
        /// <summary>
        /// Invoked directly from the DOMContentLoaded handler and through the dispatcher by
        /// ShowNavigationBarAsync, to show the bar on the app's own pages and hide it on station
        /// pages.
        /// </summary>
        public MainWindow.DelegateShowNavigationBar ShowNavigationBar;

        // local network visation
        private VerifyIsVistation mVerifyIsVistation = null;

        // current vistation
        private ViStationData vistation = Preferences.CurrentVistation.get();
        /// <summary>
        /// Posts the station's remote access data in RunRemoteAccessUrl and returns the login token
        /// that WaitForVistationLoaded sends to enter.php.
        /// </summary>
        private ViConnectApi mViconnectApi = new ViConnectApi();
        /// <summary>
        /// Produces the auto-login URL for local stations, builds the user parameter for remote
        /// access, and is initialized by the one-shot timer after a start page loads.
        /// </summary>
        private AutoLogin mAutoLogin = new AutoLogin();
        /// <summary>
        /// Held in a field so the one-shot timer created in the DOMContentLoaded handler stays
        /// referenced until it fires.
        /// </summary>
        private Timer mAutoLoginTimer;

        /// <summary>
        /// Cleared when a loaded URL contains logout=true, so the next local login shows the plain
        /// login page. It is set again when a start page loads.
        /// </summary>
        private bool mDoAutoLogin = true;
        /// <summary>
        /// Written by each RunVistationLoginUrl call and read when a start page loads. Only local
        /// logins schedule the auto-login timer.
        /// </summary>
        private bool mLocalNetwork = true;


        /// <summary>
        /// Built on each access, so the darkMode query always carries the current preference.
        /// </summary>
        private string PageNotFound_htm { get { return ("file:///" + Utils.BaseDir + "/Resources/page_not_found.htm?darkMode=" + Preferences.preferencesSettings.GetDarkMode()); } }
        private string LoadingPage_htm { get { return ("file:///" + Utils.BaseDir + "/Resources/page_loading.htm?darkMode=" + Preferences.preferencesSettings.GetDarkMode()); } }


        /// <summary>
        /// Resource keys rather than display text. ShowPageNotFound sets them, and the
        /// DOMContentLoaded handler looks them up once the error page has loaded.
        /// </summary>
        private string errorText;
        private string errorTitle;


        enum PageNotFound_ErrorCode
        {
            noResponse = 0, noViSTATION = 1, noRemoteAccess = 2, notAuthorized = 3
        }
        private PageNotFound_ErrorCode LoadPageErrorCode;

        /// <summary>
        /// Used without delegates, so LoadView and ShowNavigationBar stay null.
        /// </summary>
        public ViewHome()
        {
            Initialalize();
        }

        public ViewHome(MainWindow.DelegateLoadView loadView, MainWindow.DelegateShowNavigationBar showNavigationBar)
        {
            LoadView = loadView;
            ShowNavigationBar = showNavigationBar;

           
            Initialalize();
        }

        /// <summary>
        /// If the runtime check passes, the page-choosing flow starts straight away. Otherwise only
        /// the download panel is shown and no navigation happens.
        /// </summary>
        private void Initialalize()
        {
            InitializeComponent();
            if (WebView2Installed())
            {   // webview2 runtime is installed
                webView.Visibility = Visibility.Visible;
                panelDownloadWebView2.Visibility = Visibility.Collapsed;
                // InitializeAsync is not awaited. WebViewLoadPage starts before the
                // DOMContentLoaded and WebMessageReceived handlers are attached, because that
                // happens only after EnsureCoreWebView2Async completes.
                InitializeAsync();                                                    // INITIALIZE ASYNC EVENT FUNCTION!
                WebViewLoadPage();
                Console.WriteLine("Vistation: " + MaskSecret(Preferences.CurrentVistation.get().Login.LoginKey));
            }
            else
            {   // no webview2 runtime
                webView.Visibility = Visibility.Collapsed;
                panelDownloadWebView2.Visibility = Visibility.Visible;
            }
        }
        /// <summary>
        /// Returns true when the 32-bit view of the EdgeUpdate Clients key under LocalMachine
        /// exists and has at least one subkey, whatever those subkeys are. A missing key or one
        /// with no subkeys gives false.
        /// </summary>
        private bool WebView2Installed()
        {
            const string keyPath = @"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients";
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyPath))
            {
                if (key != null)
                {
                    var subKeyNames = key.GetSubKeyNames();
                    if (subKeyNames.Any())
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Declared async void, so callers cannot await it, and exceptions from the initialization
        /// are not returned to Initialalize.
        /// </summary>
        private async void InitializeAsync()
        {
            Console.WriteLine("Vistation: " + MaskSecret(vistation.Login.LoginKey));
            await webView.EnsureCoreWebView2Async(null, null);
            webView.CoreWebView2.DOMContentLoaded += WebView_DOMContentLoaded;
            webView.CoreWebView2.WebMessageReceived += WebView_JavascriptMessageReceived;
        }

        /// <summary>
        /// Reports only whether a secret is present, so logs never contain the key itself. Null and
        /// empty both give "&lt;empty&gt;".
        /// </summary>
        private static string MaskSecret(string value)
        {
            return string.IsNullOrEmpty(value) ? "<empty>" : "<set>";
        }

        private static string WithoutQuery(string url)
        {
            if (url == null)
            {
                return null;
            }
            int index = url.IndexOf('?');
            return index < 0 ? url : url.Substring(0, index);
        }

        /// <summary>
        /// Uses Dispatcher.Invoke, so the calling thread blocks until the delegate has run on the
        /// UI thread. When there is no Application, a message box is shown instead.
        /// </summary>
        private void ShowNavigationBarAsync(bool show)
        {
            if (Application.Current != null)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {

                    ShowNavigationBar(show);
                });
            }
            else
            {
                MessageBox.Show("Application.Current is null");
            }
        }

        private void Button_DownloadWebView2_Click(object sender, RoutedEventArgs e)
        {
            Utils.OpenWebsite("https://go.microsoft.com/fwlink/p/?LinkId=2124703");
        }


        /// <summary>
        /// If the not-found page is already loaded, it reloads and then switches to the loading
        /// page instead of setting the same address again. The errorCode argument is not read.
        /// </summary>
        private void LoadPageNotFound(PageNotFound_ErrorCode errorCode)
        {
            if (webView.Source != null && webView.Source.AbsoluteUri.Contains("page_not_found.htm"))
            {
                webView.Reload();
                webView.Source = new Uri(LoadingPage_htm);
                return;
            }

            webView.Source = new Uri(PageNotFound_htm);
        }


        /// <summary>
        /// The keys are stored before navigating because the DOMContentLoaded handler reads them
        /// when the new page loads. Errors during navigation are only logged.
        /// </summary>
        private void ShowPageNotFound(string title, string message)
        {
            try
            {
                this.errorTitle = title;
                this.errorText = message;
                // Setting Source to the address it already holds would not change the value, so
                // the loading page is set in between. That way the not-found page loads again and
                // picks up the new texts.
                if (webView.Source != null && webView.Source.AbsoluteUri.Contains("page_not_found.htm"))
                {
                    webView.Reload();
                    webView.Source = new Uri(LoadingPage_htm);
                    webView.Source = new Uri(PageNotFound_htm);
                }
                else
                {
                    webView.Source = new Uri(PageNotFound_htm);

                }
               
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// Three cases, checked in order: no usable station at all, the development always-cloud
        /// setting, and finally the current station's own network. The reload button on the error
        /// pages calls this again.
        /// </summary>
        private async void WebViewLoadPage()
        {
            // True when every saved station URL contains the local host name checked here. An
            // empty station list also gives true, because All returns true on an empty sequence.
            bool noViStationValid = Preferences.getVistationList().All(item => item.Network.URL.Contains("vistation.local"));

            if (noViStationValid)
            {
                ShowWelcomePage();
            }
            else if (Preferences.development.GetAlwaysUseCloud())
            {
                // RunRemoteAccessUrl returns false only when remote access is not configured or is
                // disabled. The branches below then tell these cases apart for the error text.
                bool runRemoteAccess = await RunRemoteAccessUrl();
                if (!runRemoteAccess)
                {
                    if (Preferences.CurrentVistation.get().Network.URL.Contains("vistation.local"))
                    {
                        ShowWelcomePage();
                    }
                    else if (Preferences.CurrentVistation.get().RemoteAccess.IsConfigured() == false || Preferences.development.GetEnableRemoteAccess() == false)
                    {
                        ShowPageNotFound("page_not_found___dev_remote_access_not_configured_title", "page_not_found___dev_remote_access_not_configured");
                    }
                    else
                    {
                        ShowCloudLoadingPage();
                    }
                }
            }
            else if (Preferences.CurrentVistation.get().Network.URL.Contains("vistation.local") == true ||
                string.IsNullOrEmpty(Preferences.CurrentVistation.get().Login.User))
            {
                ShowWelcomePage();
            }
            else
            {
                Console.WriteLine("run local vistation");
                this.mVerifyIsVistation = new VerifyIsVistation();
                // The result of the URL check decides the next step: a local login, or a fallback
                // to remote access.
                LocalNetworkVerifyVistationUrl(await mVerifyIsVistation.CheckUrlAsync(vistation.Network.URL));
            }

        }

        private void ShowWelcomePage()
        {
            // The darkMode query passes the current setting to the bundled page.
            String url = "file:///" + Utils.BaseDir + "/Resources/welcome_page.htm" + "?darkMode=" + Preferences.preferencesSettings.GetDarkMode();
            webView.Source = new Uri(url);
            Console.WriteLine($"this is the url:  {webView.Source}");
        }

        /// <summary>
        /// Results other than the three handled here leave the current page as it is.
        /// </summary>
        private async void LocalNetworkVerifyVistationUrl(VerifyIsVistation.Info info)
        {
            switch (info.result)
            {
                case VerifyIsVistation.Result.IsViStation:

                    ViStationData viStation = Preferences.CurrentVistation.get();
                    // The reported MAC and name are compared with the saved ones. Any difference
                    // overwrites both saved values and saves preferences.
                    bool macValid = String.Equals(info.mac, viStation.Network.MAC);
                    bool nameValid = String.Equals(info.name, viStation.Network.Name);

                    if (macValid == false || nameValid == false)
                    {
                        viStation.Network.Name = info.name;
                        viStation.Network.MAC = info.mac;

                        // A different MAC means another device answered, so the project data,
                        // remote access token and login key saved for the old one are cleared.
                        if (macValid == false)
                        {
                            viStation.Info.ProjectUUID = "";
                            viStation.Info.ProjectName = "";

                            viStation.RemoteAccess.Token = "";
                            viStation.Login.LoginKey = "";
                        }
                        Preferences.Save();
                    }

                    // Called with true, so auto-login may run, and the start page will later
                    // schedule the auto-login timer.
                    RunVistationLoginUrl(true, info.url);

                    break;

                case VerifyIsVistation.Result.NotAvailable:
                case VerifyIsVistation.Result.NoViSTATION:
                    {
                        // When the local station is unreachable or the answer is not a station,
                        // remote access is tried. The welcome page is shown only if remote
                        // access isn't configured or is disabled.
                        bool remoteAccess = await RunRemoteAccessUrl();
                        if (remoteAccess == false)
                        {
                            ShowWelcomePage();
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Remote access passes false, so the prepared enter.php URL is loaded as it is, and
        /// mLocalNetwork stays false for the start page that follows.
        /// </summary>
        private async void RunVistationLoginUrl(bool isLocalNetwork, String url)
        {
            Console.WriteLine("run vistation login, url: " + WithoutQuery(url));

            this.mLocalNetwork = isLocalNetwork;

            if (this.mLocalNetwork == true && this.mDoAutoLogin == true)
            {
                // The awaited call resumes on the UI thread, so Source can be set directly here.
                // The other branch marshals explicitly because cloud callers may run elsewhere.
                String autoLoginUrl = await this.mAutoLogin.Run(url);
                webView.Source = new Uri(autoLoginUrl);
                Console.WriteLine("[HOME]: run url:  " + WithoutQuery(autoLoginUrl));
            }
            else
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    webView.Source = new Uri(url);
                });
            }

        }

        /// <summary>
        /// Picks the page type by substrings of the loaded URL, in order: login, not-found,
        /// loading, offline and welcome pages are the app's own pages and keep the navigation bar;
        /// any other page hides it. Any exception is logged.
        /// </summary>
        private void WebView_DOMContentLoaded(object sender, CoreWebView2DOMContentLoadedEventArgs e)
        {
            String url = webView.Source.AbsoluteUri;

            try
            {
                if (url.Contains("login.htm"))
                {
                    // JsonConvert.SerializeObject turns the value into a quoted JavaScript string
                    // literal with its quotes escaped. A null user or password becomes "".
                    string jsSetUser = "document.getElementById('name').value = " + JsonConvert.SerializeObject(vistation.Login.User ?? "");
                    string jsSetPassword = "document.getElementById('password').value = " + JsonConvert.SerializeObject(vistation.Login.Password ?? "");
                    string jsGetProjectName = "document.getElementById('ID_PROJECT_NAME').innerHTML";
                    string jsGetProjectInfo = "appGetProjectImage()";

                    string jsScriptOS = "initRunningFromAPP('windows')";

                    webView.ExecuteScriptAsync(jsSetUser);
                    webView.ExecuteScriptAsync(jsSetPassword);
                    webView.ExecuteScriptAsync(jsScriptOS);

                    // Waits 200 ms before reading the project name and image, on the UI thread that
                    // WebView2 must be called from. The results of these scripts are not used here.
                    Dispatcher.InvokeAsync(async () =>
                    {
                        await Task.Delay(200);

                        await webView.ExecuteScriptAsync(jsGetProjectName);
                        await webView.ExecuteScriptAsync(jsGetProjectInfo);
                    });
                    this.ShowNavigationBarAsync(true);
                }
                else if (url.Contains("page_not_found"))
                {
                    ViStationData viStation = Preferences.CurrentVistation.get();
                    string vistationName = "document.getElementById('id_title').innerHTML = " + JsonConvert.SerializeObject(viStation.Info.ProjectName ?? "");
                    // The stored keys are turned into text by Utils.ResourceString, so
                    // ShowPageNotFound must have set errorTitle and errorText before this page
                    // loaded.
                    string jsSetErrorTitle = "document.getElementById('id_error_title').innerHTML = '" + Utils.ResourceString(this.errorTitle) + "'";
                    string jsSetErrorMessage = "document.getElementById('id_error_message').innerHTML = '" + Utils.ResourceString(this.errorText) + "'";
                    string jsSetReload = "document.getElementById('id_button_reload').value = '" + Utils.ResourceString("home_webpage_button_reload") + "'";
                    string jsSetSettings = "document.getElementById('id_button_open_settings').value = '" + Utils.ResourceString("home_webpage_button_settings") + "'";
                    webView.ExecuteScriptAsync(vistationName);
                    webView.ExecuteScriptAsync(jsSetErrorTitle);
                    webView.ExecuteScriptAsync(jsSetErrorMessage);
                    webView.ExecuteScriptAsync(jsSetReload);
                    webView.ExecuteScriptAsync(jsSetSettings);
                    this.ShowNavigationBarAsync(true);
                }
                else if (url.Contains("page_loading"))
                {
                    // The loading page gets fixed English texts rather than resource strings.
                    string jsSetTitle = "document.getElementById('id_title').innerHTML = 'ViSTATION'";
                    string jsSetLoadingTitle = "document.getElementById('id_loading_title').innerHTML = 'ViSTATION is loading...'";
                    webView.ExecuteScriptAsync(jsSetTitle);
                    webView.ExecuteScriptAsync(jsSetLoadingTitle);
                    this.ShowNavigationBarAsync(true);
                }
                else if (url.Contains("vistation_offline.htm"))
                {
                    string jsSetReload = "document.getElementById('id_button_reload').value = 'Reload'";
                    String jsScriptOS = "initRunningInApp('android')";

                    webView.ExecuteScriptAsync(jsSetReload);
                    webView.ExecuteScriptAsync(jsScriptOS);
                    this.ShowNavigationBarAsync(true);
                }
                else  if(url.Contains("welcome_page.htm"))
                {
                    this.ShowNavigationBarAsync(true);
                }
                else
                { 
                    // Called directly rather than through ShowNavigationBarAsync, since the
                    // DOMContentLoaded handler runs on the UI thread.
                    ShowNavigationBar(false);

                    if (url.Contains("start.htm") || url.Contains("start_admin.htm"))
                    {
                        // Loading a start page switches auto-login back on after a logout.
                        mDoAutoLogin = true;
                        // add event to enable or disable button when page is loaded. It removes
                        // itself, so each start page adds the button once.
                        EventHandler<CoreWebView2NavigationCompletedEventArgs> addChangeVistationButton = null;
                        addChangeVistationButton = async (s, args) =>
                        {
                            webView.NavigationCompleted -= addChangeVistationButton;
                            // The handler removes itself before this check, so a failed navigation
                            // also drops it without adding the button. On success it waits 500 ms
                            // before calling the page function.
                            if (args.IsSuccess)
                            {
                                await Task.Delay(500);
                                string javaScript = "appAddChangeVistationButton('windows', true, true);";
                                Console.WriteLine("Executing JS: " + javaScript);

                                await webView.ExecuteScriptAsync(javaScript);
                            }
                        };
                        webView.NavigationCompleted += addChangeVistationButton;

                        if (mLocalNetwork == true)
                        {
                            // An infinite period makes the timer fire once, 200 ms after the start
                            // page loads. The field keeps it from being collected before then.
                            mAutoLoginTimer = new Timer(_ => mAutoLogin.Initialize(), null, 200, Timeout.Infinite);
                        }
                    }
                    else if (url.Contains("logout=true"))
                    {
                        Console.WriteLine("Logout happened");
                        mDoAutoLogin = false;
                    }
                }
            }
            catch (Exception e1)
            {
                Console.WriteLine(e1);
            }
        }


        /// <summary>
        /// Each known message is compared on its own, and unknown strings are ignored. Work that
        /// touches the UI is run through Dispatcher.Invoke.
        /// </summary>
        private void WebView_JavascriptMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs args)
        {
            String s = args.TryGetWebMessageAsString();

            if (s == "buttonReloadPage_Click")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    WebViewLoadPage();
                });
            }

            if (s == "buttonOpenSettings_Click")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The current station is re-initialized by its own ID and marked for editing
                    // before the edit view opens.
                    Preferences.CurrentVistation.initialize(Preferences.CurrentVistation.get().ID);
                    Preferences.Edit_Active = true;

                    MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                    if (mainWindow != null)
                    {
                        // LoadView runs first, and then the content it set is replaced with a new
                        // SettingsEditVistation.
                        mainWindow.LoadView(MainWindow.Menu.Edit);
                        mainWindow.mainContent.Content = new SettingsEditVistation();
                    }
                });
            }

            // After re-initializing the current station, the settings view is loaded, and the
            // navigation bar is then shown through the dispatcher.
            if (s == "changeVistation")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Preferences.CurrentVistation.initialize(Preferences.CurrentVistation.get().ID);
                    (System.Windows.Application.Current.MainWindow as MainWindow).LoadView(MainWindow.Menu.Settings);

                });

                ShowNavigationBarAsync(true);
            }

            

            if (s == "buttonOpenLandingPage_Click")
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    string url = "https://landing.example/rd/66e286512cc7e";
                    try
                    {
                        if (!string.IsNullOrEmpty(url) && Uri.IsWellFormedUriString(url, UriKind.Absolute))
                        {
                            // UseShellExecute lets the shell open the URL with the default
                            // handler. A failure is reported in a message box instead of being
                            // thrown on.
                            Process.Start(new ProcessStartInfo
                            {
                                FileName = url,
                                UseShellExecute = true
                            });
                        }
                        else
                        {
                            // The URL is not valid.
                            throw new ArgumentException("The provided URL is invalid.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // Handle the exception (e.g., show an error message)
                        MessageBox.Show("Could not open the link. Error: " + ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                });
            }
        }

        /// <summary>
        /// Sends an empty-body POST with param appended as the query. It blocks on Task.Result
        /// until the request finishes. It returns the body on a success status, and null otherwise
        /// or after an HttpRequestException, which is logged.
        /// </summary>
        private string SendPOST(string url, string param)
        {
            try
            {
                HttpClient client = new HttpClient();
                StringContent content = new StringContent("");

                Task<HttpResponseMessage> task1 = Task.Run(async () => { return await client.PostAsync(url + "?" + param, content); });
                HttpResponseMessage response = task1.Result;
                if (response.IsSuccessStatusCode == true)
                {
                    Task<string> task2 = Task.Run(async () => { return await response.Content.ReadAsStringAsync(); });
                    return task2.Result;
                }
            }
            catch (HttpRequestException httpRequestException)
            {
                Console.WriteLine("Message :{0} ", httpRequestException.Message);
            }

            return null;
        }

        /// <summary>
        /// Splits a successful response into its first 16 characters as the salt and everything
        /// from index 17 as the uuid, skipping index 16. For example, a 40-character response gives
        /// a 16-character salt and a 23-character uuid. A response shorter than 17 characters
        /// throws inside the try, and the method returns null.
        /// </summary>
        private GetSaltResponse autoLoginGetSalt(String url)
        {
            try
            {
                String response = SendPOST(url, "get_salt=true");
                if (response != null)
                {
                    return (new GetSaltResponse(response.Substring(0, 16), response.Substring(17)));
                }
            }
            catch (Exception) { }

            return (null);

        }

        /// <summary>
        /// Returns true once the cloud flow has started, even if the token comes back null.
        /// WaitForVistationLoaded then shows the not-authorized page. False means nothing was
        /// started, and the caller picks the page.
        /// </summary>
        private async Task<bool> RunRemoteAccessUrl()
        {
            ViStationData viStation = Preferences.CurrentVistation.get();
            if (viStation.RemoteAccess.IsConfigured() == true && Preferences.development.GetEnableRemoteAccess() == true)
            {
                this.ShowCloudLoadingPage();

                Console.WriteLine("[HOME]: RunRemoteAccessUrl -> send token");
                // POST request to get login token.
                String loginToken = await mViconnectApi.PostLogin(viStation);
                // WaitForVistationLoaded sets webView.Source and reads UI-bound state, so it is
                // started on the UI thread with retry counter 0.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    WaitForVistationLoaded(0, loginToken);
                });
                return (true);
            }

            Console.WriteLine("[HOME]: RunRemoteAccessUrl -> no token");
            return (false);
        }

        /// <summary>
        /// If the loading page is already shown it is reloaded, and a failed reload is only logged.
        /// Otherwise it is loaded fresh.
        /// </summary>
        private void ShowCloudLoadingPage()
        {
            if (webView.Source != null && webView.Source.AbsoluteUri.Contains("page_loading.htm"))
            {
                try { webView.Reload(); }
                catch (Exception e1) { Console.WriteLine(e1); }
            }
            else
            {
                webView.Source = new Uri(LoadingPage_htm);
            }
        }
        
        private void ShowCloudErrorPage()
        {
            this.ShowPageNotFound("page_not_found___cloud_error_title", "page_not_found___cloud_on_error");
        }

        /// <summary>
        /// Polls enter.php with app_login_start until the station answers valid, then builds the
        /// login URL. It checks the retry limit before the token, so the limit always ends the
        /// loop. Starting at 0, counters 0 through 10 send up to 11 requests, with a 300 ms pause
        /// after each "loading" answer; the call with 11 shows the cloud error page.
        /// </summary>
        private async void WaitForVistationLoaded(int retryCounter, String loginToken)
        {
            ViStationData viStation = Preferences.CurrentVistation.get();
            Console.WriteLine("waitForVistationLoaded ->  token: " + MaskSecret(viStation.RemoteAccess.Token));
            Console.WriteLine("waitForVistationLoaded -> refresh token: " + MaskSecret(viStation.RemoteAccess.RefreshToken));

            if (retryCounter > 10)  // max 10 retries
            {
                Console.WriteLine("runRemoteAccessUrl -> max retry -> abort");
                this.ShowCloudErrorPage();
                return;
            }

            if (loginToken == null)
            {
                Console.WriteLine("postStartVistation -> Computer not authorized");
                this.ShowPhoneNotAuthorizedPage();
                return;
            }

            String urlEnterPhp = Preferences.GetCloudVistationUrl() + "/enter.php";

            // Trim removes every leading and trailing double quote, so a token returned as a JSON
            // string literal such as "abc" becomes abc.
            string cleanedToken = loginToken.Trim('"');
            string postContent = "?app_login_start=" + cleanedToken;

            HttpHandler httpHandler = new HttpHandler(urlEnterPhp);
            // A failed request ends in Error, and so does any exception while reading the JSON
            // answer.
            var (success, status, response) = await httpHandler.SendPOST(postContent);
            if (success)
            {
                try
                {
                    dynamic json = JsonConvert.DeserializeObject(response);
                    string responseStatus = json.status;
                    // A null or unknown status falls to the default case and shows the
                    // no-remote-access page. Only "valid" goes on to build the login URL.
                    switch (responseStatus)
                    {
                        case "loading":
                        {
                            Console.WriteLine("run cloud vistation -> post response: loading");
                            Console.WriteLine("runRemoteAccessUrl -> retry");
                            // it is loading, wait a short time, then run this function again
                            await Task.Delay(300);
                            Console.WriteLine("runRemoteAccessUrl -> try again");
                            // The recursive call is not awaited. This call returns, and the next
                            // attempt continues on its own with the counter one higher.
                            WaitForVistationLoaded(retryCounter + 1, loginToken);
                            return;
                        }

                        case "valid":
                        {
                            break;
                        }

                        default:
                        {
                            // -> go to page not found "ViSTATION has no remote access"
                            Console.WriteLine("run cloud vistation -> post response: " + responseStatus + " -> not authorized");
                            this.ShowVistationHasNoRemoteAccessPage();
                            return;
                        }
                    }

                    String secret = json.secret;
                    // The secret from the valid answer becomes the user parameter. It is appended
                    // together with the same cleaned token to make the enter URL.
                    String user_password = mAutoLogin.GetRemoteAccessLoginParameter(secret);
                    String enterPostContent = "?app_login_enter=" + cleanedToken + "&user=" + user_password;

                    // initDuration is only logged, and the page is loaded at once.
                    int init_duration = (int)(json != null ? json.initDuration : 0);
                    Console.WriteLine("run cloud vistation -> post response: valid, initDuration: " + init_duration + " -> url: " + urlEnterPhp);

                    // show vistation page
                    Console.WriteLine("runRemoteAccessUrl -> load");
                    // False means no auto-login. The URL already carries the token and user, plus
                    // the darkMode setting.
                    RunVistationLoginUrl(false, urlEnterPhp + enterPostContent + "&darkMode=" + Preferences.preferencesSettings.GetDarkMode());
             
                }
                catch (Exception e)
                {
                    Console.WriteLine("EXCEPTION: " + e);
                    this.Error();
                }
            }
            else
            {
                Console.WriteLine("run cloud vistation -> post error");
                this.Error();
            }
        }

        private void ShowPhoneNotAuthorizedPage()
        {
            this.ShowPageNotFound("page_not_found___phone_not_authorized_title", "page_not_found___phone_not_authorized");
        }

        private void ShowVistationHasNoRemoteAccessPage()
        {
            this.ShowPageNotFound("page_not_found___vistation_has_no_remote_access_title", "page_not_found___vistation_has_no_remote_access");
        }

        public void Error()
        {
            Console.WriteLine("runRemoteAccessUrl -> error");
            ShowCloudErrorPage();

        }

        /// <summary>
        /// Holds the two parts that autoLoginGetSalt splits out of the salt response.
        /// </summary>
        private class GetSaltResponse
        {
            public String salt;
            public String uuid;
            public GetSaltResponse(String salt, String uuid)
            {
                this.salt = salt;
                this.uuid = uuid;
            }

        }
    }
}
