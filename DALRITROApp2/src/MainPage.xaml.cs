/*
 * Hosts a hybrid web view on the configured app URL and links the page's script to native account
 * storage under the fixed service id "Elevcentralen". Script calls "setAccount" to save
 * credentials at once. It calls "setTempAccount" to stage them in _tempAccountObject, and
 * LoadFinished saves the staged object once the view reports authentication. The Navigating
 * handler keeps the view on a fixed list of hosts and hands other hosts and phone or messaging
 * links to the OS. Load errors push a modal ErrorPage, and when it completes the page reloads
 * through its "ReloadPage" message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TinyAccountManager.Abstraction;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using DALRITRO.App2.Helpers;
using DALRITRO.App2.Views;

namespace DALRITRO.App2
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Staged by "setTempAccount" and cleared only after a successful save, so a failed save is
        /// retried on the next finished load.
        /// </summary>
        AccountInfo _tempAccountObject;

        public MainPage()
        {
            InitializeComponent();
            // iOS only: keeps the page content inside the safe area.
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            Hybrid.Source = Helpers.Settings.AppUrl;
            // This page sends "ReloadPage" from ErrorPage_OperationCompleted, so that message
            // comes back here as a reload. A "Logout" message from MenuDetail only reloads as
            // well.
            MessagingCenter.Subscribe<MainPage>(this, "ReloadPage", (sender) => Hybrid.Reload());
            MessagingCenter.Subscribe<MenuDetail>(this, "ReloadPage", (sender) => Hybrid.Reload());
            MessagingCenter.Subscribe<MenuDetail>(this, "Logout", (sender) => Hybrid.Reload());

            // Each finished load hides the loading overlay and shows the web view before any
            // staged account is checked.
            Hybrid.LoadFinished += async (sender, args) => {
				Hybrid.Opacity = 1;
				LoadingLayout.IsVisible = false;
				LoadingIndicator.IsRunning = false;

				if (_tempAccountObject != null)
				{
					if (Hybrid.IsAuthenticated)
					{
						// Save account info; kept for the next page load where saving fails
						try
						{
							// RunSync blocks until the save ends so that its rethrown exception
							// lands in this catch. When it throws, the clearing line is skipped
							// and the object stays staged.
							AsyncHelpers.RunSync(() => SaveAccount(_tempAccountObject));
							_tempAccountObject = null;
						}
						catch (Exception e)
						{
							Console.WriteLine(e);
						}
					}
				}
            };

            Hybrid.OnError += async (sender, args) => {
                var errorPage = new ErrorPage();
                // The handler detaches itself and then broadcasts "ReloadPage".
                errorPage.OperationCompeleted += ErrorPage_OperationCompleted;
                await Navigation.PushModalAsync(errorPage);
            };

            Hybrid.Navigating += (object sender, NavigatingEventArgs args) =>
            {
                // Allowed hosts. Navigation to any other host is cancelled in the view and the URL
                // is opened by the system instead.
                List<string> domains = new List<string>(){
                    "192.168.137.1",
                    "test.portal.example",
                    "portal.example",
                    "www.portal.example",
                    "learning.portal.example",
                    "learningtest.provider.example",
                    "player.vimeo.com",
                    "10.61.5.82",
                    "192.168.0.183",
                    ""
                };

                if (!domains.Contains(args.Url.Host))
                {
                    try
                    {
                        Device.OpenUri(args.Url);
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // Placed in finally so the in-view navigation is cancelled even when
                        // Device.OpenUri throws.
                        args.Cancel = true;
                    }
                }

                var urlString = args.Url.ToString();
                //hack for iOS to allow external domain navigation, since cross domain ajax is not support in iOS 
                if (Device.RuntimePlatform == "iOS" && urlString.ToLower().Contains("upload/upload"))
                {
                    args.Cancel = true;
                }

                //This is to enable tel protocol for calling from site. Actionable when the site is in full screen, and statusbar is hidden.
                if (urlString.ToLower().StartsWith("tel:") || urlString.ToLower().StartsWith("sms:") || urlString.ToLower().StartsWith("smsto:") || urlString.ToLower().StartsWith("mmsto:") || urlString.ToLower().StartsWith("mms:"))
                {
                    Device.OpenUri(args.Url);
                    args.Cancel = true;
                }
            };          

            // The JSON uses camel-case keys, so {"userName":"a","password":"b"} fills UserName and
            // Password.
            Hybrid.RegisterCallback("setAccount", (string obj) => {
                var jss = new JsonSerializerSettings
                {ContractResolver = new CamelCasePropertyNamesContractResolver()};

                AccountInfo accountObj = JsonConvert.DeserializeObject<AccountInfo>(obj, jss);

                try
                {
                    // A null object and a null password are handled the same way: an alert is
                    // shown and nothing is saved.
                    if (accountObj != null && accountObj.Password != null)
                    {
                        // Save account info through native call
                        try
                        {
                            AsyncHelpers.RunSync(() => SaveAccount(accountObj));
                        } catch(Exception e) {
							DisplayAlert(
								 "Ett fel inträffade",
                                "Det går inte skapa konto just nu, prova igen senare. ",
								 "OK!");
							Console.WriteLine(e);
						}
					} else {
						Console.Write(accountObj);
                        DisplayAlert(
                            "Ett fel inträffade",
                            "Det går inte skapa konto just nu, prova igen senare.",
							"OK!");
						Console.WriteLine(new Exception("AccountInfo is null or Password is null."));
						}
				}
                catch (Exception e)
                {
                    if (accountObj != null)
                    {
                        Console.WriteLine("Couldnt set account " + accountObj.UserName);
                    }
                    Console.WriteLine(e);
                }
            });

            // No password check is made here. The object is only staged until a later
            // authenticated load.
            Hybrid.RegisterCallback("setTempAccount", (obj) => {
                var jss = new JsonSerializerSettings { ContractResolver = new CamelCasePropertyNamesContractResolver() };

                var temporaryAccountObj = new AccountInfo();

                // PopulateObject fills the new instance in place, so ServiceId keeps its
                // constructor value unless the JSON sets it.
                JsonConvert.PopulateObject(obj, temporaryAccountObj, jss);

				_tempAccountObject = temporaryAccountObj;
            });

            Hybrid.RegisterCallback("removeAccount", (obj) => {
                Console.WriteLine("removeAccount");

                try{
                    // If the check or the removal throws, the exception is only logged and the
                    // page is not told.
                    var accountExist = AsyncHelpers.RunSync(() => AccountManager.Current.Exists("Elevcentralen"));

                    if (accountExist)
                    {
                        AsyncHelpers.RunSync(() => AccountManager.Current.Remove("Elevcentralen"));
                    }
                } catch (Exception e) {
                    Console.WriteLine(e);
                }
            });

            Hybrid.RegisterNativeFunction("getAppId", (obj) =>
            {
                // Native functions return an object array that is passed back to the page's
                // script.
                return new object[] { Helpers.Settings.AppId };
            });

            Hybrid.RegisterNativeFunction("getAccount", (t) =>
            {
                Console.WriteLine("getAccount");
                AccountInfo result = null;

                var accountExist = AsyncHelpers.RunSync(() => AccountManager.Current.Exists("Elevcentralen"));

                if (accountExist)
                {
                    Console.WriteLine("account exist");

                    var firstAccount = AsyncHelpers.RunSync(() => AccountManager.Current.Get("Elevcentralen"));

                    // The password is the first stored property value. Accounts written by
                    // SaveAccount hold a single "Password" entry.
                    result = new AccountInfo(firstAccount.Username, firstAccount.Properties.Values.FirstOrDefault());
                }
                else
                {
                    Console.WriteLine("account does not exist");
                    // The empty result has a null UserName, so its HasValue is false.
                    result = new AccountInfo();
                }

                return new object[] { result };
            });

            Hybrid.RegisterCallback("exitApp", (obj) => {
                // This page only sends the "ExitApp" message. Any exit is left to its subscribers.
                MessagingCenter.Send(this, "ExitApp");
            });
        }

        public void ErrorPage_OperationCompleted(object sender, EventArgs e)
        {
            (sender as ErrorPage).OperationCompeleted -= ErrorPage_OperationCompleted;
            MessagingCenter.Send(this, "ReloadPage");
        }

        /// <summary>
        /// Stores the user name under the fixed service id, with the password as the "Password"
        /// property. An exception is logged and rethrown so that callers can keep the staged
        /// account or show an alert.
        /// </summary>
        async Task SaveAccount(AccountInfo accountInfo)
        {
            Account account = new Account
            {
                ServiceId = "Elevcentralen",
                Username = accountInfo.UserName
            };

            account.Properties.Add("Password", accountInfo.Password);

            try
            {

                await AccountManager.Current.Save(account);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                throw;
            }
        }

        /// <summary>
        /// The back button first steps back through web history. Only when there is no history left
        /// does default handling apply.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (Hybrid.CanGoBack)
            {
                Hybrid.GoBack();
                return true;
            }
            else
            {
                return base.OnBackButtonPressed();
            }
        }
    }

    public class AccountInfo
    {
        /// <summary>
        /// True only when UserName has non-whitespace characters. The password is not checked.
        /// </summary>
        public bool HasValue
        {
            get
            {
                return !string.IsNullOrWhiteSpace(UserName);
            }
        }
        public string UserName { get; set; }
        public string Password { get; set; }

        public string ServiceId { get; set; }

        /// <summary>
        /// Only this constructor sets ServiceId. The two-argument one leaves it null.
        /// </summary>
        public AccountInfo()
        {
            ServiceId = "Elevcentralen";
        }

        public AccountInfo(string username, string password)
        {
            UserName = username;
            Password = password;
        }
    }

    public class SendObject
    {
        public double X { get; set; }
        public double Y { get; set; }
    }
}
