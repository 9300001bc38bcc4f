/*
 * Runs each clipboard access on a new single-threaded-apartment thread and blocks the caller until
 * that thread ends, because the Windows Forms clipboard only works from an STA thread.
 * InnerHandler carries the text into that thread and back out of it.
 */
using System.Windows.Forms;
using System.Threading;

namespace Bririnia.Gimbal
{
    public static class ClipboardHandler
    {
        // necessary because xna's xbox game pad thing seems to
        // create a task pool thread on the main thread
        internal class InnerHandler
        {
            /// <summary>
            /// Holds the text on the way in for SetText and on the way out for GetText, since a
            /// ThreadStart delegate can neither take arguments nor return a value.
            /// </summary>
            public string text;
            public void SetText()
            {
                // Clipboard.SetText rejects null or empty text with an ArgumentException subtype,
                // so such input leaves the clipboard unchanged and raises no error.
                try { Clipboard.SetText(text); }
                catch (System.ArgumentException) { }
                catch (System.Runtime.InteropServices.ExternalException) { }
            }
            public void GetText()
            {
                try { text = Clipboard.GetText(); }
                catch (System.Runtime.InteropServices.ExternalException) { text = string.Empty; }
            }
        }

        // our public members
        public static void SetText(string text)
        {
            InnerHandler i = new InnerHandler();
            i.text = text;
            Thread t = new Thread(new ThreadStart(i.SetText));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            // The caller blocks here, so when SetText returns, the write has already happened.
            t.Join();
        }

        public static string GetText()
        {
            InnerHandler i = new InnerHandler();
            Thread t = new Thread(new ThreadStart(i.GetText));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
            // Read only after Join, so the worker thread has already stored the text, or stored an
            // empty string on failure.
            return i.text;
        }

        public static void Clear()
        {
            Thread t = new Thread(new ThreadStart(Clipboard.Clear));
            t.SetApartmentState(ApartmentState.STA);
            t.Start();
            t.Join();
        }
    }
}
