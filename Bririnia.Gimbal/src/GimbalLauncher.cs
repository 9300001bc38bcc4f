/*
 * Entry point for the game. It first deletes any leftover Patch folder, then loads client and
 * server options into GimbalGameManager's static fields; HandleError reads these later for the
 * upload address, timeout and serial number, so they must be loaded before anything can fail.
 * Command-line values then override the resolution, the game is created, given its graphics
 * settings and run. An exception escaping the game goes to HandleError, which shows a dialog,
 * writes a local error file and can upload a crash report. After the game returns,
 * UpdateGimbal.exe is started if the screen manager asked for an update.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.ServiceModel;

namespace Bririnia.Gimbal {
    public static class GimbalLauncher {
        public static DateTime StartTime;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        public static void Main(string[] args) {
            // Taken first so UpTimeInSeconds, which is sent with crash reports, counts from
            // process launch.
            StartTime = DateTime.Now;

            int xRes = 1280;
            int yRes = 800;
            bool fullscreen = false;
            bool vsync = false;
            bool noCatchExceptions = false;


            //! Update !//
            FinishUpdate();
            //! Update !//

            #region reading options

            GimbalGameManager.ClientOptions = ClientOptions.Load();
            GimbalGameManager.ServerOptions = ServerOptions.Load();

            xRes = GimbalGameManager.ClientOptions.XResolution;
            yRes = GimbalGameManager.ClientOptions.YResolution;
            fullscreen = GimbalGameManager.ClientOptions.Fullscreen;
            vsync = GimbalGameManager.ClientOptions.VSync;

            #endregion

            // Only width, height and the exception switch come from the command line; fullscreen
            // and vsync come only from the saved options.
            ArgumentParser parser = new ArgumentParser(args);
            if (parser.ReadArgBool("nocatchexceptions")) {
                noCatchExceptions = true;
            }

            int tempIntValue = 0;

            if (parser.ReadArgInt("w", out tempIntValue)) {
                xRes = tempIntValue;
            }

            if (parser.ReadArgInt("h", out tempIntValue)) {
                yRes = tempIntValue;
            }

            try {
                using (Game game = new GimbalGameManager()) {
                    // These are set after the manager is constructed and before Run, so the values
                    // are in place when Run brings up the game.
                    GimbalGameManager.GraphicsManager.PreferredBackBufferWidth = xRes;
                    GimbalGameManager.GraphicsManager.PreferredBackBufferHeight = yRes;
                    GimbalGameManager.GraphicsManager.IsFullScreen = fullscreen;
                    GimbalGameManager.GraphicsManager.SynchronizeWithVerticalRetrace = vsync;

                    // The shader check only warns; the game still runs after the box is closed.
                    if (!PassesShaderRequirements()) {
                        MessageBox.Show("Graphics Card Error" + System.Environment.NewLine + System.Environment.NewLine + "Gimbal requires graphics card support for Shader Model 2.0 or higher", "Gimbal", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }

                    game.Run();
                }

            } catch (Exception e) {
                // With nocatchexceptions the original exception is rethrown, so nothing is logged
                // or uploaded.
                if (noCatchExceptions) throw;
                HandleError(e, false);
            }

            // Checked only after Run has returned and the game has been disposed.
            if (GimbalGameManager.ScreenManager.UpdateRequested) {
                Process.Start("UpdateGimbal.exe");
            }
        }

        /// <summary>
        /// Removes the Patch folder and all its contents; any failure is ignored so startup goes
        /// on.
        /// </summary>
        private static void FinishUpdate() {
            string patchDirName = "Patch";
            try {
                if (Directory.Exists(patchDirName)) {
                    Directory.Delete(patchDirName, true);
                }
            } catch (Exception) {

            }
        }

        /// <summary>
        /// Returns true at the first adapter whose hardware device reports pixel shader 2.0 or
        /// higher; an adapter whose query throws is skipped, and false means none qualified.
        /// </summary>
        private static bool PassesShaderRequirements() {
            foreach (GraphicsAdapter adapter in GraphicsAdapter.Adapters) {
                GraphicsDeviceCapabilities cap;

                try {
                    cap = adapter.GetCapabilities(DeviceType.Hardware);
                    if (cap.MaxPixelShaderProfile >= ShaderProfile.PS_2_0) {
                        return true;
                    }
                } catch { }
            }
            return false;
        }


        /// <summary>
        /// Truncated to whole seconds, so 90.7 seconds since StartTime reports 90.
        /// </summary>
        public static int UpTimeInSeconds {
            get {
                TimeSpan span = DateTime.Now.Subtract(StartTime);
                return (int)span.TotalSeconds;
            }
        }

        /// <summary>
        /// With silent true no dialog is shown and res stays Yes, so the error is written and
        /// uploaded without asking and no thank-you box appears. With silent false, choosing No
        /// keeps only the local file.
        /// </summary>
        public static void HandleError(Exception ex, bool silent) {
            bool devError = false;

            //output the error box
            Cursor.Show();
            DialogResult res = DialogResult.Yes;
            if (!silent) {
                if (devError) {
                    MessageBox.Show("GIMBAL DONE GOOFED\r\n\r\n\r\nThe error has been logged to:\n" + Directory.GetCurrentDirectory() + "\\errors", "Gimbal", MessageBoxButtons.OK, MessageBoxIcon.Error);
                } else {
                    res = MessageBox.Show("GIMBAL DONE GOOFED\r\n\r\n\r\nThe error has been logged to:\n" + Directory.GetCurrentDirectory() + "\\errors \n\nWould you like to submit a crash report?", "Gimbal", MessageBoxButtons.YesNo, MessageBoxIcon.Error);
                }
            }

            //Save the error file to the local errors folder
            Utility.DirExistsElseCreate("Errors");
            try {
                // Named from the machine name and the local date and time fields, unpadded, such
                // as y2_m3 style parts; two errors in the same second produce the same name and
                // the later write replaces the earlier file.
                TextWriter errOut = new StreamWriter("Errors/" + Environment.MachineName + "_y" + DateTime.Now.Year + "_m" + DateTime.Now.Month + "_d" + DateTime.Now.Day + "_h" + DateTime.Now.Hour + "_m" + DateTime.Now.Minute + "_s" + DateTime.Now.Second + ".txt");
                errOut.WriteLine(DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
                errOut.WriteLine(ex.ToString());
                errOut.Close();
            } catch (Exception) { }

            //Upload the error file if the user agreed
            if (res == System.Windows.Forms.DialogResult.Yes || devError) {
                try {
                    // Sent over basic HTTP to the address in ClientOptions, with the call timeout
                    // taken from TcpTimeoutInSeconds; any failure while building the client or
                    // reporting is swallowed.
                    ErrKeeperServiceClient client = new ErrKeeperServiceClient(
                        new System.ServiceModel.BasicHttpBinding(), 
                        new System.ServiceModel.EndpointAddress(GimbalGameManager.ClientOptions.ErrKeeperUri));
                    client.InnerChannel.OperationTimeout = Utility.GetTimeSpanInSeconds(GimbalGameManager.ClientOptions.TcpTimeoutInSeconds);

                    client.ReportError(
                        GimbalGameManager.ClientOptions.SerialNumber,
                        "",
                        GimbalGameManager.GameVersion,
                        ex.ToString(),
                        UpTimeInSeconds,
                        string.Empty, "");
                } catch (Exception) { }

                if (!devError && !silent) {
                    MessageBox.Show("Thank you!\n\nLove, Gimbal Team", "Gimbal", MessageBoxButtons.OK, MessageBoxIcon.None);
                }
            }
        }
    }
}
