/*
 * Invisible activity (Theme.NoDisplay) that lets the user pick an image or file and hands its path
 * back to the caller. OnCreate shows a localised action sheet. The chosen option starts the
 * camera, the media gallery or a system file chooser, each with its own request code, and any
 * other answer ends the activity as canceled. OnActivityResult turns the returned data into a path
 * and finishes with Result.Ok and a FILE_PATH extra, or with Result.Canceled. The camera branch
 * depends on capturedImageUri being stored before the capture starts.
 */
using System;
using System.IO;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Provider;
using Android.Net;
using Android.OS;
using Android.Runtime;

using MvvmCross.Platform;
using Java.Lang;
using Android.Database;
using Android.Preferences;

using Acr.UserDialogs;
using Android.Media;
using Plugin.FilePicker;

using Velbedex.Core.Managers.General;

namespace Velbedex.Droid.Views.Controls
{
    [Activity(
            Label = "AttachImageActivity",
            Theme = "@android:style/Theme.NoDisplay")]
    public class AttachImageActivity : Activity, IDialogInterfaceOnClickListener
    {
        /// <summary>
        /// Target file of the latest camera capture. The result handler reads it because the
        /// capture intent was told to write there.
        /// </summary>
        private Android.Net.Uri capturedImageUri;
        /// <summary>
        /// The three request codes tell OnActivityResult which source answered. Any other code is
        /// treated as a cancel.
        /// </summary>
        private const int CameraIntentRequestCode = 100;
        private const int PhotosIntentRequestCode = 200;
        private const int BrowseFilesRequestCode = 300;

        protected async override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

           await UploadImageClicked();
        }

        private async Task UploadImageClicked()
        {
            // Waits for the user's choice. The result is the chosen button's text, so the branches
            // below compare it with the same localised strings.
            var uploadSource = await Mvx.Resolve<IUserDialogs>().ActionSheetAsync(
                LocalisationManager.GetString("filePicker_title"),
                LocalisationManager.GetString("cancelButton_title"), null, default(System.Threading.CancellationToken?),
                LocalisationManager.GetString("filePicker_photos"),
                LocalisationManager.GetString("filePicker_camera"),
                LocalisationManager.GetString("filePicker_browse"));

            AlertDialog.Builder alert = new AlertDialog.Builder(this);
            alert.SetTitle(LocalisationManager.GetString("filePicker_title"));
            // The dialog routes item taps to this activity's OnClick.
            alert.SetItems(new string[] {
                LocalisationManager.GetString("filePicker_photos"),
                LocalisationManager.GetString("filePicker_camera"),
                LocalisationManager.GetString("filePicker_browse") },this);
            alert.Create();

            if (uploadSource == LocalisationManager.GetString("filePicker_camera"))
            {
                // Name built from the current local time to the second, placed under DCIM/Velbedex
                // on external storage. Mkdirs creates that folder when it is missing.
                var fileName = string.Format("Velbedex_{0}.jpg", DateTime.Now.ToString("yyyy.MM.dd.HH:mm:ss"));
                var dir = new Java.IO.File(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Android.OS.Environment.DirectoryDcim, "Velbedex"));
                dir.Mkdirs();
                var localFile = new Java.IO.File(dir, fileName);

                capturedImageUri = Android.Net.Uri.FromFile(localFile);

                var intent = new Intent(MediaStore.ActionImageCapture);
                // ExtraOutput tells the camera where to write the full image, which is why the
                // result is read from capturedImageUri rather than from the returned intent.
                intent.PutExtra(MediaStore.ExtraOutput, capturedImageUri);
                StartActivityForResult(intent, CameraIntentRequestCode);
            }
            else if (uploadSource == LocalisationManager.GetString("filePicker_photos"))
            {
                var intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
                StartActivityForResult(intent, PhotosIntentRequestCode);
            }
            else if (uploadSource == LocalisationManager.GetString("filePicker_browse"))
            {
                var intent = new Intent();
                intent.SetType("*/*");
                intent.SetAction(Intent.ActionGetContent);
                StartActivityForResult(Intent.CreateChooser(intent, LocalisationManager.GetString("filePicker_title")), BrowseFilesRequestCode);
            }
            else
            {
                // Cancel, dismissal or an unmatched answer ends the activity with Result.Canceled.
                SetResult(Result.Canceled);
                Finish();
            }
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            // Anything but Ok from the started activity, or a request code this class did not
            // issue, returns Canceled.
            if (resultCode != Result.Ok || (requestCode != CameraIntentRequestCode && requestCode != PhotosIntentRequestCode && requestCode != BrowseFilesRequestCode))
            {
                SetResult(Result.Canceled);
                Finish();
                return;
            }

            string filePath = string.Empty;

            if (requestCode == CameraIntentRequestCode)
            {
                // Asks the media scanner to index the new photo so gallery apps list it. The path
                // is that of the file URI.
                SendBroadcast(new Intent(Intent.ActionMediaScannerScanFile, capturedImageUri));
                filePath = capturedImageUri.Path;
            }
            else if (requestCode == PhotosIntentRequestCode)
            {
                Android.Net.Uri uri = data.Data;
                Android.Net.Uri modifiedUri = uri;

                // for photo uploads from Google Photos.
                if (uri.Authority.Equals("com.google.android.apps.photos.contentprovider"))
                {
                    string path = uri.Path;
                    int indexOfExternal = path.IndexOf("external/");
                    int indexOfActual = path.IndexOf("/ACTUAL");
                    // Keeps the segment from "external/" up to "/ACTUAL" and points the URI at the
                    // media authority. For example, a path ending in
                    // /external/images/media/42/ACTUAL/... yields external/images/media/42.
                    string editedPath = path.Substring(indexOfExternal, indexOfActual - indexOfExternal);

                    var builder = uri.BuildUpon();
                    builder.Path(editedPath);
                    builder.Authority("media");
                    modifiedUri = builder.Build();
                }

                using (ICursor cursor = ContentResolver.Query(modifiedUri, null, null, null, null))
                {
                    // The Data column holds the file-system path. If the column is missing or the
                    // cursor is empty, filePath stays empty and is still returned with Ok.
                    int columnIndex = cursor.GetColumnIndex(MediaStore.MediaColumns.Data);
                    if (cursor.MoveToFirst() && columnIndex != -1)
                    {
                        filePath = cursor.GetString(columnIndex);
                    }
                }
            }
            else if(requestCode == BrowseFilesRequestCode)
            {
                Android.Net.Uri uri = data.Data;

                filePath = IOUtil.getPath(Android.App.Application.Context, uri);
                // When IOUtil.getPath gives nothing, a content URI is passed on whole as a string,
                // and any other scheme by its path.
                if (string.IsNullOrEmpty(filePath))
                {
                    if (uri.Scheme.StartsWith("content"))
                    {
                        filePath = uri.ToString();
                    }
                    else
                    {
                        filePath = uri.Path;
                    }
                }
            }

            var result = new Intent();
            // Callers read the chosen location from the FILE_PATH extra.
            result.PutExtra("FILE_PATH", filePath);

            SetResult(Result.Ok, result);
            Finish();
        }

        /// <summary>
        /// Item index 0 starts the camera capture and index 1 the gallery pick, using the same
        /// intents as UploadImageClicked. Other indexes do nothing.
        /// </summary>
        public void OnClick(IDialogInterface dialog, int which)
        {
            if (which == 0)
            {
                var fileName = string.Format("Velbedex_{0}.jpg", DateTime.Now.ToString("yyyy.MM.dd.HH:mm:ss"));
                var dir = new Java.IO.File(Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, Android.OS.Environment.DirectoryDcim, "Velbedex"));
                dir.Mkdirs();
                var localFile = new Java.IO.File(dir, fileName);

                capturedImageUri = Android.Net.Uri.FromFile(localFile);

                var intent = new Intent(MediaStore.ActionImageCapture);
                intent.PutExtra(MediaStore.ExtraOutput, capturedImageUri);
                StartActivityForResult(intent, CameraIntentRequestCode);
            }
            else if (which == 1)
            {
                var intent = new Intent(Intent.ActionPick, MediaStore.Images.Media.ExternalContentUri);
                StartActivityForResult(intent, PhotosIntentRequestCode);
            }
        }
    }
}
