/*
 * Prints the PDF named by the PdfPath intent extra through Android's PrintManager, shows a waiting
 * layout, and closes itself once the job leaves the active states. The job is polled from a
 * background task, and Finish is posted back to the main thread.
 */
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Velsara.Print.Droid;
using Java.IO;
using Android.Print;
using ralsaLio.Resources;
using Device = Xamarin.Forms.Device;

namespace ralsaLio.Droid
{
    [Activity(Label = "ralsaLio", Theme = "@style/MainTheme", MainLauncher = false)]
    public class PrintActivity : Activity
    {
        #region Data members
        private PrintJob printJob;
        #endregion

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // A missing PdfPath extra passes null to the File constructor.
            File file = new File(this.Intent.GetStringExtra("PdfPath"));

            PrintManager printManager = (PrintManager)GetSystemService(PrintService);

            this.printJob = printManager.Print(file.Name, new PdfPrintDocumentAdapter(file), null);

            this.SetContentView(Resource.Layout.print_wait_screen);

            this.CheckPrintJobState();
        }

        private void CheckPrintJobState()
        {
            Task.Run(() =>
            {
                // Polls once per second; a job that is queued also ends the wait, so the activity
                // can close before printing finishes.
                while (!this.printJob.IsCompleted && !this.printJob.IsCancelled && !this.printJob.IsFailed && !this.printJob.IsQueued)
                {
                    Task.Delay(1000).Wait();
                }

                // Finish must run on the UI thread, hence the hop back from Task.Run.
                Device.BeginInvokeOnMainThread(this.Finish);
            });
        }
    }
}
