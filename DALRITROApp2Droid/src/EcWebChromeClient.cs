/*
 * Backs the app's WebView with native dialogs: it logs page console output, asks the user before
 * granting page permission requests, answers geolocation prompts, and serves file inputs by
 * offering a camera capture or a gallery pick. OnShowFileChooser stores the page's callback in
 * _filePathCallback and launches an activity. The host activity must then forward its
 * OnActivityResult here, which answers that callback with the picked or captured image URI, or
 * with null. Camera captures go to one fixed file under the app's FilesDir, exposed through a
 * FileProvider, and Dispose deletes that file and its folder.
 */
using System;
using Android.Webkit;
using Android;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.Provider;
using Android.Runtime;
using Android.Support.Design.Widget;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Plugin.CurrentActivity;

namespace DALRITRO.App2.Droid
{
    public class EcWebChromeClient : WebChromeClient
    {
        /// <summary>
        /// Captured once at construction, so every dialog and activity launch here uses the
        /// activity that was current when this client was created.
        /// OnGeolocationPermissionsShowPrompt and OpenSettings read the current activity again
        /// instead.
        /// </summary>
        private readonly Activity _currentActivity;
        /// <summary>
        /// Holds the page's pending file-chooser callback between OnShowFileChooser and
        /// OnActivityResult; each new chooser request replaces it.
        /// </summary>
        private IValueCallback _filePathCallback;
        /// <summary>
        /// Request codes that OnActivityResult uses to tell a gallery pick (0) from a camera
        /// capture (1).
        /// </summary>
        private const int ChooseFileRequestCode = 0;
        private const int CameraCaptureRequestCode = 1; 
        /// <summary>
        /// Subfolder under FilesDir and file name for the camera capture; every capture reuses this
        /// same file.
        /// </summary>
        private readonly string _tempImagePath = "str_ec";
        private readonly string _tempImageFileName = "temp_image.jpg";

        /// <summary>
        /// Label of the ClipData that carries the output URI on the capture intent.
        /// </summary>
        private const string CaptureImageClipLabel = "com.android.browser-classic.file";
        /// <summary>
        /// Authority passed to FileProvider.GetUriForFile; it has to match a provider the app
        /// declares, or GetUriForFile throws.
        /// </summary>
        private const string CaptureImageFileProvider = "se.dramenix.Dorsato.android.fileprovider";

        public EcWebChromeClient()
        {
            // Needs the CurrentActivity plugin to already hold an activity; MainActivity sets it
            // in OnCreate.
            _currentActivity = CrossCurrentActivity.Current.Activity;
            // Clearing every stored geolocation decision makes each origin go through
            // OnGeolocationPermissionsShowPrompt again.
            var geolocationPermissions = GeolocationPermissions.Instance;
            geolocationPermissions.ClearAll();
        }

        public override bool OnConsoleMessage(ConsoleMessage consoleMessage)
        {
            // Sends page console messages to logcat with their source and line; returning true
            // marks the message as handled.
            Android.Util.Log.Debug("MyApplication",
                consoleMessage.Message() + " -- From line " +
                consoleMessage.LineNumber() + " of " +
                consoleMessage.SourceId());
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            // The capture file is removed first, because File.Delete on a directory only succeeds
            // when the directory is empty.
            var directory = new Java.IO.File(_currentActivity.FilesDir, _tempImagePath);
            if (directory.Exists())
            {
                var tempImage = new Java.IO.File(directory, _tempImageFileName);
                if (tempImage.Exists())
                {
                    tempImage.Delete();
                }

                directory.Delete();
            }

            base.Dispose(disposing);
        }

        public override  void OnPermissionRequest(PermissionRequest request)
        {
            // The dialog lists the requested resource identifiers; Allow grants exactly those, and
            // Cancel denies the whole request.
            var resources = request.GetResources();
            var alert = new AlertDialog.Builder(_currentActivity);
            alert.SetTitle("Behörighet");
            alert.SetMessage(request.Origin + " vill använda: " + string.Join(", ", resources));
            alert.SetPositiveButton("Tillåt", (senderAlert, args) =>
            {
                request.Grant(resources);
            });
            alert.SetNegativeButton("Avbryt", (senderAlert, args) =>
            {
                request.Deny();
            });
            // Not cancelable, so back or an outside tap cannot close it without an answer.
            alert.SetCancelable(false);
            alert.Show();
        }

        public override bool OnShowFileChooser(WebView webView, IValueCallback filePathCallback, FileChooserParams fileChooserParams)
        {
            // Returning true below tells the WebView this client owns the callback, so it has to
            // be answered through OnReceiveValue, either with URIs or with null.
            _filePathCallback = filePathCallback;

            // Positions matter: Which 0 is the camera, 1 the gallery and 2 cancel, matching the
            // branches below.
            var items = new string[]
            {
                 "Ta en ny bild", "Välj från biblioteket", "Avbryt"
            };

            using (var dialog = new AlertDialog.Builder(_currentActivity))
            {
                dialog.SetTitle("Lägg till bild");
                dialog.SetItems(items, (d, args) =>
                {
                    if (args.Which == 0) // Take new picture.
                    {
                        //Setup temp capture dir.
                        var directory = new Java.IO.File(
                            _currentActivity.FilesDir,
                            _tempImagePath);
                        // The camera app writes into this folder, so it has to exist before the
                        // capture starts; Dispose may have removed it.
                        if (!directory.Exists())
                        {
                            directory.Mkdirs();
                        }
                        
                        var newPicture = new Java.IO.File(directory, _tempImageFileName);
                        // Gives the camera app a content URI for the private file instead of a
                        // file path.
                        var uri = FileProvider.GetUriForFile(
                            _currentActivity,
                            CaptureImageFileProvider,
                            newPicture);

                        var intent = new Intent(MediaStore.ActionImageCapture);
                        // The grant flags apply to URIs in the intent's data or ClipData, which is
                        // why the output URI is also set as ClipData; together they let the camera
                        // app write to it.
                        intent.SetFlags(ActivityFlags.GrantReadUriPermission | ActivityFlags.GrantWriteUriPermission);
                        intent.PutExtra(MediaStore.ExtraOutput, uri);

                        intent.ClipData = ClipData.NewUri(_currentActivity.ContentResolver, CaptureImageClipLabel, uri);

                        if (_currentActivity.CheckSelfPermission(Manifest.Permission.Camera) == Permission.Granted)
                        {
                            _currentActivity.StartActivityForResult(intent, CameraCaptureRequestCode);
                        }
                        else
                        {
                            string[] permission = {Manifest.Permission.Camera};
                            // RequestPermissions is asynchronous, so the capture is started at
                            // once without waiting for the user's answer; if starting throws, the
                            // page gets null and its file input is not left waiting.
                            _currentActivity.RequestPermissions(permission, 4);
                            try
                            {
                                _currentActivity.StartActivityForResult(intent, CameraCaptureRequestCode);
                            }
                            catch
                            {
                                _filePathCallback.OnReceiveValue(null);
                            }
                        }
                    }
                    else if (args.Which == 1) // Pick from library.
                    {
                        // Picks from the shared image collection; OnActivityResult reads the
                        // chosen URI under ChooseFileRequestCode.
                        var intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
                        intent.SetType("image/*");

                        // With read permission the pick goes through a system chooser; otherwise a
                        // permission request is raised and the bare pick intent is started, with
                        // any failure to start ignored.
                        if (_currentActivity.CheckSelfPermission(Manifest.Permission.ReadExternalStorage) == Permission.Granted)
                        {
                            _currentActivity.StartActivityForResult(
                                Intent.CreateChooser(intent, "Välj bild"), ChooseFileRequestCode);
                        }
                        else
                        {
                            _currentActivity.RequestPermissions(new string[]{ Manifest.Permission.ReadExternalStorage }, 5);
                            try
                            {
                                _currentActivity.StartActivityForResult(intent, ChooseFileRequestCode);
                            }
                            catch{ /* no-op */}
                        }
                    }
                    else // Cancel.
                    {
                        _filePathCallback.OnReceiveValue(null);
                    }
                });
                
                // Show returns the dialog; closing it with back or an outside tap answers the page
                // with null.
                dialog.Show().CancelEvent += (sender, args) => _filePathCallback.OnReceiveValue(null);
            }

            return true;
        }

        /// <summary>
        /// Called from the host activity's OnActivityResult. Gives the stored callback an array of
        /// one URI on success, otherwise null, which the WebView takes as no file chosen.
        /// </summary>
        public void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            Android.Net.Uri[] result = null;

            // Without a pending chooser the result is dropped and nothing is answered.
            if (_filePathCallback == null)
            {
                return;
            }

            // Request codes other than 0 and 1 skip both branches, so the callback still gets
            // null.
            if (requestCode == ChooseFileRequestCode)
            {
                if (resultCode == Result.Ok)
                {
                    // The returned intent's Data holds the picked image's content URI; a null URI
                    // leaves the result null.
                    var path = data.Data;
                    if (path != null)
                    {
                        result = new[] { path };
                    }
                }
                else
                {
                    // On cancel, a plain snackbar is shown if read permission is held, otherwise
                    // one whose action asks for that permission again.
                    if (_currentActivity.CheckSelfPermission(Manifest.Permission.ReadExternalStorage) == Permission.Granted)
                    {
                        CreateAlert("Avbruten");
                    }
                    else
                    {
                        CreateAlertForPermission("","Behörigheter för läsa media inte tillgängliga", "Tillåt", "Avbryt", "externalRead");
                    }
                }
            }
            else if (requestCode == CameraCaptureRequestCode)
            {
                if (resultCode == Result.Ok)
                {
                    // Rebuilds the same URI that was handed to the camera; success is judged by
                    // whether the file exists, not by the returned intent.
                    var directory = new Java.IO.File(_currentActivity.FilesDir, _tempImagePath);
                    if (!directory.Exists())
                    {
                        directory.Mkdirs();
                    }

                    var tempImage = new Java.IO.File(directory, _tempImageFileName);

                    var path = FileProvider.GetUriForFile(
                        _currentActivity,
                        CaptureImageFileProvider, tempImage);

                    if (tempImage.Exists())
                    {
                        result = new[] { path };
                    }
                   
                }
                else
                {
                    if (_currentActivity.CheckSelfPermission(Manifest.Permission.Camera) == Permission.Granted)
                    {
                        CreateAlert("Avbruten");
                    }
                    else
                    {
                        CreateAlertForPermission("","Kamera behörigheter inte tillgängliga", "Tillåt", "Avbryt", "camera");
                    }


                }
            }

            // Runs for every request code once a callback is stored.
            _filePathCallback.OnReceiveValue(result);
        }

        public override void OnGeolocationPermissionsShowPrompt(string origin, GeolocationPermissions.ICallback callback)
        {
            var activity = CrossCurrentActivity.Current.Activity;
            var locationManager = (LocationManager)activity.GetSystemService(Context.LocationService);

            var gpsEnabled = locationManager.IsProviderEnabled(LocationManager.GpsProvider);
            // Showing this dialog does not end the method, so the permission check below runs
            // either way.
            if (!gpsEnabled)
            {
                var alert = new Android.App.AlertDialog.Builder(activity);
                alert.SetTitle("Platsinfo inaktiverad!");
                alert.SetMessage("För hitta skolor behöver vi din platsinformation, Vill du aktivera?");
                alert.SetPositiveButton("Inställningar", (senderAlert, args) => {
                    OpenSettings();
                    // Invoke takes origin, allow and retain; retain false means the decision is
                    // not kept for later requests.
                    callback.Invoke(origin, true, false);
                });

                alert.SetNegativeButton("Avbryt", (senderAlert, args) => {
                    callback.Invoke(origin, false, false);
                });

                alert.Show();
            }


            // The origin is allowed in both branches; missing permission only starts an
            // asynchronous system request.
            if (_currentActivity.CheckSelfPermission(Manifest.Permission.AccessFineLocation) != Permission.Granted)
            {
                // Permission is not granted
                String[] perms = { Manifest.Permission.AccessFineLocation };

                ActivityCompat.RequestPermissions(_currentActivity, perms, 0);
                callback.Invoke(origin, true, false);
            }
            else
            {
                callback.Invoke(origin, true, false);
            }
        }

        public void CreateAlert(string message)
        {
            // Shows a long snackbar anchored on the activity's content root view.
            View rootLayout = _currentActivity.FindViewById(Android.Resource.Id.Content);
            Snackbar.Make(rootLayout, message, Snackbar.LengthLong).Show();
        }

        public void CreateAlertForPermission(string title, string message, string positiveBtnText, string negativeBtnText, string intent)
        {
            View rootLayout = _currentActivity.FindViewById(Android.Resource.Id.Content);
            // The snackbar action asks again for the permission named by the intent key, "camera"
            // or "externalRead"; any other key makes the action do nothing.
            Snackbar.Make(rootLayout, message, Snackbar.LengthLong).SetAction(positiveBtnText, v =>
            {
                switch (intent)
                {
                    case "camera":

                        if (_currentActivity.CheckSelfPermission(Manifest.Permission.Camera) != Permission.Granted)
                        {
                            _currentActivity.RequestPermissions(new String[] { Manifest.Permission.Camera }, (int)Permission.Granted);
                        }
                        break;
                    case "externalRead":
                        if (_currentActivity.CheckSelfPermission(Manifest.Permission.ReadExternalStorage) != Permission.Granted)
                        {
                            _currentActivity.RequestPermissions(new String[] { Manifest.Permission.ReadExternalStorage }, (int)Permission.Granted);
                        }
                        break;
                    default:
                        break;
                }                

            }).Show();
        }

        /// <summary>
        /// Opens the system location settings screen; the caller does not wait for the user to come
        /// back.
        /// </summary>
        public void OpenSettings()
        {
            Activity activity = CrossCurrentActivity.Current.Activity;
            Intent intent = new Intent(Android.Provider.Settings.ActionLocationSourceSettings);
            activity.StartActivity(intent);
        }
    }
}
