/*
 * Registers this PC for remote access with the station at the stored network URL, in two steps.
 * When the control is built, it posts the machine name, a persistent device id and Base64
 * metadata, and keeps the returned registration token in _private. The user then types a
 * 6-character code. Submit posts that code with the token and, if the station answers "ok", polls
 * for login data. A device id and user code received from that poll are stored in the preferences
 * and saved. Each outcome closes the host window or shows a modal message dialog over the main
 * window.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ViSTATION.Preference;
using ViSTATION.Util.http;
using ViSTATION.View.Dialogs;

namespace ViSTATION {
    /// <summary>
    /// Interaktionslogik für DialogRegisterRemoteAccess.xaml
    /// </summary>
    public partial class DialogRegisterRemoteAccess : UserControl {
        
        /// <summary>
        /// Read once when the control is created; Network.URL is the base for every request, and
        /// RemoteAccess and Info are used after a successful registration.
        /// </summary>
        private ViStationData viStationData = Preferences.CurrentVistation.get();
        /// <summary>
        /// Submit_Click ignores any code whose length differs from this, so both 5 and 7 characters
        /// are rejected without a request.
        /// </summary>
        private int maxLength = 6;

        public DialogRegisterRemoteAccess() {
            InitializeComponent();
            DataContext = viStationData;

            // _private already exists here because field initializers run before the constructor
            // body.
            _private.HttpHandler = new HttpHandler(viStationData.Network.URL);
            // With no token, Submit_Click returns early, so nothing can be sent until
            // PostInitRegisterApp stores one.
            _private.RegistrationToken = null;

            // async void: the constructor returns at the first await inside, and registration
            // completes later on the UI thread.
            CallRemoteAccess();
        }

        public async void CallRemoteAccess()
        {
            var deviceName = Environment.MachineName;
            var uniqueDeviceId = GetUniqueDeviceId();
            var metaDataJson = GetMetaDataJsonString();
            // Name, id and metadata are all computed before the request; on success the token is
            // left in _private for the later calls.
            var successInit = await PostInitRegisterApp(deviceName, uniqueDeviceId, metaDataJson, _private);

            if (!successInit)
            {
                // The host window is closed before the error is shown; Window.GetWindow needs this
                // control to be hosted in a window.
                CloseRemoteAccessDialog();
                // #URL# is replaced with the station address, so the message names the URL that
                // could not be reached.
                var dialogText = ((string)FindResource("dialog_register_remote_access___error_start_process"))
                    .Replace("#URL#", viStationData.Network.URL);
                // ShowDialog blocks until the message is dismissed; Owner and CenterOwner place it
                // over the main window.
                new Window
                {
                    Content = new CustomDialog { DialogText = dialogText },
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Topmost = true,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.ShowDialog();
            }
        }
        
        private void code_TextChanged(object sender, TextChangedEventArgs e) {}
        
        private async void Submit_Click(object sender, RoutedEventArgs e) {
            // Requires both a complete code and a token from the init step; otherwise the click
            // does nothing.
            if (code.Text.Length != maxLength || string.IsNullOrEmpty(_private.RegistrationToken))
            {
                return;
            }
            
            if ( await PostEnterValidationCode(code.Text))
            {
                // Starts polling at counter 0, which allows six attempts.
                var (success, id, userCode) = await PostGetLoginData(0);
                if (success)
                {
                    viStationData.RemoteAccess.SetLoginData(id, userCode);
                    // Login data are saved to disk before the window closes, so the registration
                    // survives a restart.
                    Preferences.Save();
                    CloseRemoteAccessDialog();
                    var dialogText = ((string)FindResource("dialog_register_remote_access___success"))
                        .Replace("#NAME#", viStationData.Info.ProjectName);
                    new Window
                    {
                        Content = new CustomDialog { DialogText = dialogText },
                        SizeToContent = SizeToContent.WidthAndHeight,
                        ResizeMode = ResizeMode.NoResize,
                        ShowInTaskbar = false,
                        Topmost = true,
                        Owner = Application.Current.MainWindow,
                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                    }.ShowDialog();
                }
            }
            else
            {
                // Reached when the code is rejected or its request fails; the dialog stays open,
                // so another code can be tried with the same token.
                var dialogText = ((string)FindResource("dialog_register_remote_access___failed"))
                    .Replace("#NAME#", viStationData.Info.ProjectName);
                new Window
                {
                    Content = new CustomDialog { DialogText = dialogText },
                    SizeToContent = SizeToContent.WidthAndHeight,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    Topmost = true,
                    Owner = Application.Current.MainWindow,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                }.ShowDialog();
            }
        }

        private async Task<bool> PostEnterValidationCode(string code)
        {
            //ok
            var query = "?enter_registration_code=true" +
                        "&code="+code+
                        "&token="+_private.RegistrationToken;
            // Only an exact "ok" body counts as acceptance; any other text, even with extra
            // whitespace, is a rejection.
            var (success, _, responseJson) = await _private.HttpHandler.SendPOST(query);
            return success && string.Equals(responseJson, "ok");
        }

        /// <summary>
        /// Each call waits 200 ms and asks once. Counters 0 to 5 give six attempts, and the call
        /// with counter 6 returns (false, null, null), so giving up takes at least 1.2 s plus
        /// request time.
        /// </summary>
        private async Task< (bool, string, string) > PostGetLoginData( int retryCounter )
        {
            if (retryCounter > 5)
            {
                return (false, null, null);
            }
            await Task.Delay(200);
            
            // This calls the parameterless overload, which performs the single request, not this
            // retry method.
            var (success, id, userCode) = await PostGetLoginData();
            if (success)
            {
                return (true, id, userCode);
            }
            return await PostGetLoginData(retryCounter+1);
        }
        
        private async Task<(bool, string, string)> PostGetLoginDataInternal()
        {
            await Task.Delay(100);
            return (true, null, null);
        }

        /// <summary>
        /// Asks the station for the login data tied to the token. Only a successful request whose
        /// JSON has available true yields (true, deviceId, userCode); every other case returns
        /// false.
        /// </summary>
        private async Task<(bool, string, string)> PostGetLoginData()
        {
            var query = "?get_registration_login_data=true" +
                        "&token="+_private.RegistrationToken;
            var (success, _, responseJson) = await _private.HttpHandler.SendPOST(query);

            string id = "";
            string userCode = "";
            bool isValid = false;
            
            if (success)
            {
                try
                {
                    // A literal "error" body is treated as not available and is not parsed.
                    if (!string.Equals(responseJson, "error"))
                    {
                        dynamic jsonObject = JsonConvert.DeserializeObject(responseJson);
                        // A missing or non-boolean available field makes this cast throw; the
                        // catch below handles it and the result stays invalid.
                        if ((bool)jsonObject.available)
                        {
                            id = jsonObject.deviceId;
                            userCode = jsonObject.userCode;
                            isValid = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }
               
                Console.WriteLine("get_registration_login_data -> deviceId: "+id);
            }
            else
            {
                Console.WriteLine("get_registration_login_data -> error");
            }

            // On failure id and userCode are empty strings, not null.
            return (isValid, id, userCode);
        }
        
        private void CloseDialog_Click(object sender, RoutedEventArgs e)
        {
            CloseRemoteAccessDialog();
        }
        
        private void CloseRemoteAccessDialog()
        {
            // Closes the whole window hosting this control, not only the control.
            Window.GetWindow(this).Close();
        }
        
        /// <summary>
        /// Holds the HTTP handler and token, shared by the instance methods and the static
        /// PostInitRegisterApp, which receives it as a parameter.
        /// </summary>
        private class PrivateData
        {
            public HttpHandler HttpHandler;
            public string RegistrationToken;
        }

        private readonly PrivateData _private = new PrivateData();
        
        private static async Task<bool> PostInitRegisterApp(string name, string uniqueId, string metaData, PrivateData _private)
        {
            // Name, id and meta are URL-encoded, so the "+", "/" and "=" of the Base64 meta reach
            // the station unchanged.
            var query = "?init_register_app=true" +
                        "&name="+Uri.EscapeDataString(name)+
                        "&id="+Uri.EscapeDataString(uniqueId)+
                        "&meta="+Uri.EscapeDataString(metaData);
            // The middle element of the SendPOST result is not used; only the success flag and the
            // body matter.
            var (success, _, responseJson) = await _private.HttpHandler.SendPOST(query);
            bool isValid = success;
            if (success)
            {
                try
                {
                    dynamic jsonObject = JsonConvert.DeserializeObject(responseJson);
                    // The token from the JSON body is what PostEnterValidationCode and
                    // PostGetLoginData send back later.
                    _private.RegistrationToken = jsonObject.token;
                }
                catch (Exception)
                {
                    // A body that cannot be parsed clears the token and reports failure, which
                    // leads to the error dialog.
                    _private.RegistrationToken = null;
                    isValid = false;
                }
            }

            return isValid;
        }

        private static string GetUniqueDeviceId()
        {
            var hardwareId = GetHardwareId();
            // For example, machine PC01 with a stored GUID gives "Windows-PC01-<guid>".
            var uniqueDeviceId = "Windows-"+Environment.MachineName+"-"+hardwareId;
            return uniqueDeviceId;
        }
        
        private static string GetHardwareId()
        {
            RegistryKey key;
            string uniqueId;
            // CreateSubKey opens the key or creates it, so on a first run there is a key to read
            // and write.
            key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\MyApp\UniqueId");
            uniqueId = (string)key.GetValue("HardwareId");
            // A missing or empty value gets a new GUID, which is stored for the current Windows
            // user so later runs send the same id.
            if (string.IsNullOrEmpty(uniqueId))
            {
                // Generate new unique ID if not found in registry
                uniqueId = Guid.NewGuid().ToString();
                key.SetValue("HardwareId", uniqueId);
            }
            key.Close();
            return uniqueId;
        }
        
        private static string GetMetaDataJsonString()
        {
            try
            {
                var os = Environment.OSVersion.VersionString;
                var dotnetVersion = Environment.Version.ToString();
                var machineName = Environment.MachineName;
                var system = "Windows";

                var myObject = new
                {
                    system,
                    machineName,
                    os,
                    dotnetVersion
                };
                
                // Produces JSON such as
                // {"system":"Windows","machineName":...,"os":...,"dotnetVersion":...}, which is
                // then Base64-encoded from its UTF-8 bytes.
                var jsonString = JsonConvert.SerializeObject(myObject);
                var base64String = Convert.ToBase64String(Encoding.UTF8.GetBytes(jsonString));
                return base64String;
            }
            catch (Exception)
            {
                // On any failure the metadata is an empty string, and registration is still
                // attempted without it.
                return "";
            }
        }
    }
}
