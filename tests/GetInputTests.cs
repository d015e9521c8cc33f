/*
 * xUnit tests that call MyCommands.GetInput and MyMessageFilter directly, checking how long
 * GetInput blocks and what is left in the keyPress Lisp variable. Each GetInput run shows a real
 * Form, and when a key is given it starts xdotool to focus that window by its title and press the
 * key. The tests therefore need a display with xdotool and must run one at a time. The doc field
 * is the stub's single active document, so a keyPress value that one test sets stays visible to
 * the others.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Xunit;

// Real keys go to one window at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ACAD_Test.Tests
{
    public class GetInputTests
    {
        private static readonly Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

        // Runs GetInput with the limit while xdotool, a moment later, presses the key (if any) in a shown window
        // and holds it for 100 ms, as a hand does; returns the elapsed ms.
        private static long GetInput(object limit, string key = null)
        {
            // The title must match the name xdotool searches for, or no key arrives and the keyed
            // tests miss their time bounds.
            using (Form window = new Form { Text = "GetInputTests" })
            {
                window.Show();
                if (key != null)
                {
                    // The process is not awaited; its 0.5 s sleep lets GetInput start blocking
                    // first, and that delay falls inside the measured time.
                    Process.Start("xdotool", "sleep 0.5 search --sync --name GetInputTests windowfocus --sync key --delay 200 " + key);
                }
                Stopwatch sw = Stopwatch.StartNew();
                MyCommands.GetInput(new ResultBuffer(new TypedValue(0, limit)));
                return sw.ElapsedMilliseconds;
            }
        }

        private static object KeyPress()
        {
            // This throws when keyPress was never set, because the stub returns null and null
            // cannot unbox to TypedValue.
            return ((TypedValue)doc.GetLispSymbol("keyPress")).Value;
        }

        [Fact]
        public void PressedKeyIsStoredInKeyPress()
        {
            // xdotool presses lowercase a, but the stored value is expected in upper case, as in
            // the Keys name.
            Assert.InRange(GetInput(3000.0, "a"), 0, 2500);
            Assert.Equal("A", KeyPress());
        }

        [Fact]
        public void FilterTakesKeyDownsAndClearsKeyOnOtherMessages()
        {
            MyMessageFilter filter = new MyMessageFilter();
            Message m = Message.Create(IntPtr.Zero, MyMessageFilter.WM_KEYDOWN, (IntPtr)Keys.W, IntPtr.Zero);
            Assert.True(filter.PreFilterMessage(ref m));
            Assert.Equal("W", filter.key);
            Assert.False(filter.bCanceled);
            // 0x101 is WM_KEYUP, which the filter should pass on while emptying key.
            m = Message.Create(IntPtr.Zero, 0x101, (IntPtr)Keys.W, IntPtr.Zero);
            Assert.False(filter.PreFilterMessage(ref m));
            Assert.Equal("", filter.key);
            m = Message.Create(IntPtr.Zero, MyMessageFilter.WM_KEYDOWN, (IntPtr)Keys.Escape, IntPtr.Zero);
            Assert.True(filter.PreFilterMessage(ref m));
            Assert.True(filter.bCanceled);
        }

        [Fact]
        public void WaitEndsAtLimitFiveSecondsOrAnyKeyAndKeepsKeyPress()
        {
            doc.SetLispSymbol("keyPress", new TypedValue((int)LispDataType.Text, "S"));
            // With no key, a 500 ms limit should be waited out, while an 8000 ms limit should end
            // near five seconds.
            Assert.InRange(GetInput(500.0), 450, 2500);
            Assert.InRange(GetInput(8000.0), 4900, 7000);
            // A key still ends the wait early, yet keyPress is expected to keep S.
            Assert.InRange(GetInput(3000.0, "x"), 0, 2500);
            Assert.Equal("S", KeyPress());
        }

        [Fact]
        public void IntegerLimitShowsAlertAtOnce()
        {
            // Output is captured because the stub's alert writes to the console; an int limit
            // should return within a second with that message.
            StringWriter console = new StringWriter();
            Console.SetOut(console);
            Assert.InRange(GetInput(3000), 0, 1000);
            Assert.StartsWith("System exception:", console.ToString());
        }
    }
}
