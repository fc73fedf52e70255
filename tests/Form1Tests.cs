using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using NUnit.Framework;

namespace WindowsFormsApplication1.Tests
{
    /// <summary>
    /// Tests share the static roms counter and create a new form in SetUp and dispose it in
    /// TearDown, so the tests depend on no run order.
    /// </summary>
    [TestFixture]
    public class Form1Tests
    {
        Form1 form;
        /// <summary>
        /// Stays null unless a test starts a device; TearDown stops it so the next test can bind
        /// port 80 again.
        /// </summary>
        Device device;
        static readonly string NL = Environment.NewLine;
        /// <summary>
        /// Static so temporary .rom names stay unique across every test in the run, not just within
        /// one.
        /// </summary>
        static int roms;
        /// <summary>
        /// Path of the most recent file written by Choose; the flash tests expect it to appear in
        /// the log.
        /// </summary>
        string rom;

        [SetUp]
        public void Start()
        {
            // As Windows does under a debugger: a task may touch no control's handle.
            Control.CheckForIllegalCrossThreadCalls = true;
            // As Program.Main does, less the message loop: the tests pump it themselves.
            form = new Form1();
            form.Show();
            Application.DoEvents();
        }

        [TearDown]
        public void Stop()
        {
            // Disposing the form ends each test, and switching the check off keeps later code that
            // runs in this process from failing.
            form.Dispose();
            Control.CheckForIllegalCrossThreadCalls = false;
            if (device != null)
                device.Dispose();
            device = null;
        }

        T Get<T>(string name) where T : Control
        {
            // Looks only at the form's direct children by name; a control of another type throws
            // an InvalidCastException here.
            return (T)form.Controls[name];
        }

        string Log
        {
            // The log box; assertions match its end, because each step appends a line followed by
            // NL.
            get { return form.textBox1.Text; }
        }

        /// <summary>Plays the device: accepts connections on 127.0.0.2, port 80, and keeps what each one sent.</summary>
        class Device : IDisposable
        {
            readonly TcpListener listener = new TcpListener(IPAddress.Parse("127.0.0.2"), 80);
            public readonly List<byte[]> Received = new List<byte[]>();

            public Device()
            {
                // Address reuse lets the next test rebind port 80 right after the previous
                // listener stops.
                listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                listener.Start();
                new Thread(Serve) { IsBackground = true }.Start();
            }

            void Serve()
            {
                try
                {
                    while (true)
                        using (var client = listener.AcceptTcpClient())
                        {
                            var data = new MemoryStream();
                            // CopyTo reads until the client closes. Each entry is therefore a
                            // whole connection, and a check that only connects and closes leaves a
                            // zero-length entry.
                            client.GetStream().CopyTo(data);
                            lock (Received)
                                Received.Add(data.ToArray());
                        }
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }

            public void Dispose()
            {
                // Stopping the listener makes the blocked AcceptTcpClient throw, and Serve catches
                // that to end its background thread.
                listener.Stop();
            }
        }

        string Say(string key)
        {
            // Reads the form's private ResourceManager so expected texts follow whatever the form
            // would write for a key.
            var texts = typeof(Form1).GetField("LocRM", BindingFlags.NonPublic | BindingFlags.Instance);
            return ((ResourceManager)texts.GetValue(form)).GetString(key);
        }

        void Call(string handler)
        {
            // Passes null for both sender and event args, so the handlers under test must not use
            // them.
            typeof(Form1).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, null });
        }

        int Romsize
        {
            get { return (int)typeof(Form1).GetField("romsize", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form); }
        }

        static void Until(Func<bool> done)
        {
            // Twenty seconds from now; past that the Assert fails the test with "timed out".
            var end = DateTime.Now.AddSeconds(20);
            while (!done())
            {
                Assert.Less(DateTime.Now, end, "timed out");
                // Pumping here lets posted updates, timers and dialog answers run while the test
                // waits.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Answers the next modal dialog that <paramref name="answer"/> takes, from the modal loop.</summary>
        static void Answer(Func<Form, bool> answer)
        {
            // A Windows Forms timer ticks on the UI thread, including inside a dialog's own modal
            // loop, which is where the answer has to come from.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // The open forms are copied to a list first, because answering may close a form
                // while they are being enumerated. The timer is disposed after the first form that
                // answer accepts, so it answers once.
                if (Application.OpenForms.Cast<Form>().ToList().Any(answer))
                    timer.Dispose();
            };
            timer.Start();
        }

        static void Reply(DialogResult result)
        {
            Answer(f =>
            {
                // A message box is recognized by its form type's name. Setting DialogResult on a
                // modal form closes it with that result.
                if (f.GetType().Name != "MessageBoxForm")
                    return false;
                f.DialogResult = result;
                return true;
            });
        }

        static IEnumerable<Control> All(Control parent)
        {
            // Depth-first over every descendant, leaving out the parent itself.
            return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
        }

        void Accept(DialogResult result = DialogResult.Yes)
        {
            // Armed first, because the link handler shows its warning and blocks until the box is
            // answered.
            Reply(result);
            Call("linkLabel1_LinkClicked");
        }

        void Check(params string[] octets)
        {
            for (int i = 0; i < 4; i++)
                Get<TextBox>("ipbox" + (i + 1)).Text = octets[i];
            Call("button3_Click");
            // The test treats button3 being enabled again as the end of the check.
            Until(() => Get<Button>("button3").Enabled);
        }

        void CheckDevice()
        {
            device = new Device();
            Check("127", "0", "0", "2");
        }

        /// <summary>The header's literal: the program's name as the constructor's line spells it, with '_' for '-'.</summary>
        string Header
        {
            // The first 12 characters of the first log line, with '-' turned into '_', so a file's
            // header can be made to match.
            get { return form.textBox1.Lines[0].Substring(0, 12).Replace('-', '_'); }
        }

        static int Word(int n)
        {
            // A cheap spread of 16-bit values: n=0 gives 0x1234 and n=1 gives 0x133B, each masked
            // to four hex digits.
            return (n * 0x0107 + 0x1234) & 0xFFFF;
        }

        /// <summary>Writes a .rom of <paramref name="words"/> data lines, then <paramref name="last"/>, and chooses it.</summary>
        string Choose(int words, string last)
        {
            var path = rom = Path.Combine(Path.GetTempPath(), "test" + ++roms + ".rom");
            // Data lines look like "000001:133B", a six-digit hex address, a colon and the word;
            // last is appended only when it is not null.
            File.WriteAllLines(path, Enumerable.Range(0, words).Select(n => string.Format("{0:X6}:{1:X4}", n, Word(n)))
                .Concat(last == null ? new string[0] : new[] { last }));
            Pick(path);
            return path;
        }

        void Pick(string path)
        {
            Answer(f =>
            {
                // Finds the file dialog titled "Open" by its controls: the combo box whose text is
                // not the "*.rom" filter, and the button labelled "Open".
                var name = All(f).OfType<ComboBox>().FirstOrDefault(c => !c.Text.Contains("*.rom"));
                var open = All(f).OfType<Button>().FirstOrDefault(b => b.Text == "Open");
                if (f.Text != "Open" || name == null || open == null)
                    return false;
                name.Text = path;
                open.PerformClick();
                return true;
            });
            // Armed before this call, because button4's handler opens the file dialog and waits on
            // it.
            Call("button4_Click");
        }

        void Flash()
        {
            Call("button2_Click");
            // Waits for whichever outcome line comes last, success or one of the two errors, and
            // then for the controls to unlock.
            Until(() => new[] { "ready", "cerror", "rerror" }.Any(key => Log.EndsWith(Say(key) + NL)));
            Until(() => form.Controls["linkLabel1"].Enabled);
        }

        /// <summary>Checks the device, chooses a file with a header, flashes it and returns what the device got.</summary>
        byte[] Flashed(int words)
        {
            // The check makes connection 0 with no data, so the flash is connection 1, the entry
            // that is returned.
            CheckDevice();
            Choose(words, Header + " 2.5");
            Flash();
            Until(() => device.Received.Count == 2);
            return device.Received[1];
        }

        /// <summary>The packets the device must receive for a file of <paramref name="words"/> words.</summary>
        static byte[] Packets(int words, byte marker)
        {
            var all = new List<byte>();
            // Rounds up to whole 64-word blocks: 65 words give 2 data blocks, and with the end
            // packet that makes 3 packets of 140 bytes.
            int blocks = (words + 63) / 64;
            for (int block = 0; block <= blocks; block++)
            {
                var p = new byte[140];
                p[0] = 102;
                for (int i = 1; i < 8; i++)
                    p[i] = marker;
                // Index big-endian in bytes 8-9; the end packet uses 0xFFFF.
                int index = block == blocks ? 0xFFFF : block;
                p[8] = (byte)(index >> 8);
                p[9] = (byte)index;
                for (int w = 0; w < 64; w++)
                {
                    // Words go little-endian from byte 10. Slots past the file's last word are
                    // padded with 0xFFFF, and every word of the end packet is 0x6464.
                    int n = block * 64 + w, value = block == blocks ? 0x6464 : n < words ? Word(n) : 0xFFFF;
                    p[10 + 2 * w] = (byte)value;
                    p[11 + 2 * w] = (byte)(value >> 8);
                }
                // The checksum adds the 130 bytes 8-137 and is written big-endian; at most 130 ×
                // 255 = 33150, so it fits in 16 bits. The end packet carries 0x6464 instead.
                int sum = block == blocks ? 0x6464 : p.Skip(8).Take(130).Sum(b => b);
                p[138] = (byte)(sum >> 8);
                p[139] = (byte)sum;
                all.AddRange(p);
            }
            return all.ToArray();
        }

        [Test]
        public void StartPlacesEveryControlAndWritesTheFirstLine()
        {
            var shown = form.Controls.Cast<Control>().Where(c => c.Visible).ToList();
            // Counts top-level visible controls only; 18 is the expected number.
            Assert.AreEqual(18, shown.Count, "all but the hidden progress bar");
            foreach (var c in shown)
            {
                Assert.IsFalse(c.Bounds.IsEmpty, c.Name);
                Assert.IsTrue(form.ClientRectangle.Contains(c.Bounds), c.Name);
                if (!(c is TextBox))
                    Assert.IsNotEmpty(c.Text, c.Name);
                foreach (var other in shown)
                    Assert.IsTrue(c == other || !c.Bounds.IntersectsWith(other.Bounds), c.Name + " overlaps " + other.Name);
            }
            Assert.IsTrue(form.textBox1.Multiline);
            // The log starts with exactly one non-empty line, which ends with NL.
            Assert.AreEqual(1, form.textBox1.Lines.Count(l => l.Length > 0));
            Assert.AreEqual(form.textBox1.Lines[0] + NL, Log);
        }

        [Test]
        public void AcceptingTheWarningUnlocksAndDecliningTurnsItRed()
        {
            Accept();
            Assert.AreEqual(Color.Green, Get<Label>("label5").ForeColor);
            Assert.AreEqual(Color.Green, Get<Label>("label6").ForeColor);
            foreach (var name in new[] { "checkBox2", "checkBox3", "button3", "button4" })
                Assert.IsTrue(form.Controls[name].Enabled, name);
            Assert.IsFalse(Get<Button>("button2").Enabled, "no device checked yet");
            // Declining the warning after accepting turns both labels back to red.
            Accept(DialogResult.No);
            Assert.AreEqual(Color.Red, Get<Label>("label5").ForeColor);
            Assert.AreEqual(Color.Red, Get<Label>("label6").ForeColor);
        }

        [Test]
        public void CheckingTrimsTheAddressAndConnectsToTheDevice()
        {
            device = new Device();
            // Spaces around the first and last octets must be trimmed and written back to the
            // boxes.
            Check(" 127", "0", "0", "2 ");
            Assert.AreEqual("127", Get<TextBox>("ipbox1").Text);
            Assert.AreEqual("2", Get<TextBox>("ipbox4").Text);
            StringAssert.EndsWith(Say("checkip") + NL + Say("connected") + NL, Log);
            Assert.AreEqual(Color.Green, Get<Label>("label1").ForeColor);
            Until(() => device.Received.Count == 1);
            Assert.AreEqual(0, device.Received[0].Length, "a check sends nothing");
        }

        [Test]
        public void WrongAddressesAreRefusedBeforeConnecting()
        {
            // In order: an empty octet, a leading 0, a last octet of 255, a non-digit, and a value
            // beyond the Int32 range.
            var wrong = new[]
            {
                new[] { "127", "", "0", "2" },
                new[] { "0", "0", "0", "2" },
                new[] { "127", "0", "0", "255" },
                new[] { "127", "a", "0", "2" },
                new[] { "3000000000", "0", "0", "2" },
            };
            foreach (var octets in wrong)
            {
                // Reset to green, so red afterwards proves that this address was refused.
                Get<Label>("label1").ForeColor = Color.Green;
                Check(octets);
                var address = string.Join(".", octets);
                StringAssert.EndsWith(Say("wipf") + NL, Log, address);
                Assert.AreEqual(Color.Red, Get<Label>("label1").ForeColor, address);
            }
            // Not one of the wrong addresses got as far as the connecting step.
            StringAssert.DoesNotContain(Say("checkip"), Log);
        }

        [Test]
        public void CheckingAnAddressWhereNothingListensGivesNotFound()
        {
            Check("127", "0", "0", "3");
            StringAssert.EndsWith(Say("checkip") + NL + Say("notfound") + NL, Log);
            Assert.AreEqual(Color.Red, Get<Label>("label1").ForeColor);
        }

        [Test]
        public void ChoosingAFileWithAHeaderLoadsIt()
        {
            Accept();
            var path = Choose(3, Header + " 2.5");
            Assert.AreEqual(Path.GetFileName(path), Get<TextBox>("textBox6").Text);
            StringAssert.EndsWith(path + Say("loaded") + NL + Say("version") + "2.5" + NL, Log);
            Assert.AreEqual(Color.Green, Get<Label>("label2").ForeColor);
            // Three data lines; the header line is left out of the count.
            Assert.AreEqual(3, Romsize, "the header line is not counted");
            // FileShare.None holds the file open during Pick, so the form's read of it fails.
            using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                Pick(path);
            StringAssert.EndsWith(path + Say("rerror") + NL, Log, "a file that another program holds");
            Assert.AreEqual(Color.Red, Get<Label>("label2").ForeColor);
        }

        [Test]
        public void HeaderRulesInBothModes()
        {
            Accept();
            // With checkBox2 on, a file must end in a matching header; here it has none, and then
            // one whose text differs.
            Choose(3, null);
            StringAssert.EndsWith(Say("notflash") + NL, Log, "last line too short for a header");
            Assert.AreEqual(Color.Red, Get<Label>("label2").ForeColor);
            Choose(3, "Not a header 2.5");
            StringAssert.EndsWith(Say("notflash") + NL, Log, "another header");
            Assert.AreEqual(Color.Red, Get<Label>("label2").ForeColor);

            // Unchecking checkBox2 asks first; Yes lets the change go through.
            Reply(DialogResult.Yes);
            Get<CheckBox>("checkBox2").Checked = false;
            Choose(3, Header + " 2.5");
            StringAssert.EndsWith(Say("notchecked2") + NL + Say("version") + "2.5" + NL, Log);
            Assert.AreEqual(Color.Green, Get<Label>("label2").ForeColor);
            Assert.AreEqual(3, Romsize);
            // With no header, every line counts as data; 15974 lines are refused under the
            // "toolrage" key, yet romsize still holds them all.
            Choose(15974, null);
            StringAssert.EndsWith(Say("notchecked") + NL + Say("toolrage") + NL, Log);
            Assert.AreEqual(Color.Red, Get<Label>("label2").ForeColor);
            Assert.AreEqual(15974, Romsize, "with no header the last line is data");
        }

        [Test]
        public void FlashingSendsEveryBlockThenTheEndPacket()
        {
            Accept();
            var received = Flashed(65);
            CollectionAssert.AreEqual(Packets(65, 119), received);
            StringAssert.EndsWith(Say("flash") + rom + NL + Say("connecting") + NL
                + Say("finit") + NL + Say("flashing") + NL + Say("ready") + NL, Log);
            var bar = Get<ProgressBar>("progressBar1");
            // The bar's Maximum equals the 2 data blocks of a 65-word file.
            Assert.AreEqual(2, bar.Maximum);
            Assert.IsFalse(bar.Visible);
            Assert.IsTrue(All(form).All(c => c.Enabled), "every control unlocked");
        }

        [Test]
        public void AFailedFlashUnlocksEveryControl()
        {
            Accept();
            CheckDevice();
            Reply(DialogResult.Yes);
            Get<CheckBox>("checkBox2").Checked = false;
            // With the header check off, "12" is read as a data line and is too short to be a
            // word.
            Choose(3, "12");
            Flash();
            StringAssert.EndsWith(Say("flashing") + NL + rom + Say("rerror") + NL, Log, "a line too short for a word");
            Assert.IsTrue(All(form).All(c => c.Enabled), "unlocked after a bad line");
            Until(() => device.Received.Count == 2);
            // The connection is opened and then closed with nothing sent once the bad line is
            // found.
            Assert.AreEqual(0, device.Received[1].Length, "the connection is closed");

            Choose(3, null);
            File.Delete(rom);
            Flash();
            StringAssert.EndsWith(Say("notchecked") + NL + rom + Say("rerror") + NL, Log, "the file is gone");
            Assert.IsTrue(All(form).All(c => c.Enabled), "unlocked after a file that cannot be opened");

            Choose(3, null);
            // With the listener stopped, the connection is refused and the log ends with "cerror".
            device.Dispose();
            Flash();
            StringAssert.EndsWith(Say("connecting") + NL + Say("cerror") + NL, Log);
            Assert.IsTrue(All(form).All(c => c.Enabled), "unlocked after a refused connection");
        }

        [Test]
        public void FlashButtonFollowsDeviceFileAndWarning()
        {
            Accept();
            CheckDevice();
            Reply(DialogResult.Yes);
            Get<CheckBox>("checkBox2").Checked = false;
            Choose(3, null);
            // A file loaded without the header check is shown orange and may still be flashed.
            Assert.AreEqual(Color.Orange, Get<Label>("label2").ForeColor);
            Assert.IsTrue(Get<Button>("button2").Enabled, "an unchecked file may be flashed");
            Accept(DialogResult.No);
            Assert.IsFalse(Get<Button>("button2").Enabled, "the warning is declined");
        }

        [Test]
        public void TogglingTheHeaderCheckAsksAndDropsTheFile()
        {
            Accept();
            Choose(3, Header + " 2.5");
            var check = Get<CheckBox>("checkBox2");
            Reply(DialogResult.No);
            // Setting Checked raises the handler at once. Even when the answer is No, the loaded
            // file is dropped and "fileexposed" is logged.
            check.Checked = false;
            Assert.IsTrue(check.Checked, "No keeps the check");
            Assert.AreEqual("", Get<TextBox>("textBox6").Text);
            Assert.IsFalse(Get<Button>("button2").Enabled);
            Assert.AreEqual(Color.Black, Get<Label>("label2").ForeColor);
            StringAssert.EndsWith(Say("fileexposed") + NL, Log);
            Reply(DialogResult.Yes);
            check.Checked = false;
            Assert.IsFalse(check.Checked);
        }

        [Test]
        public void TheAlternateMarkerIsAskedForAndSent()
        {
            Accept();
            var alternate = Get<CheckBox>("checkBox3");
            Reply(DialogResult.No);
            // Switching to the alternate marker asks first; No leaves the box unchecked.
            alternate.Checked = true;
            Assert.IsFalse(alternate.Checked, "No keeps the standard marker");
            Reply(DialogResult.Yes);
            alternate.Checked = true;
            Assert.IsTrue(alternate.Checked);
            // With the alternate marker, bytes 1-7 of every packet carry 115 in place of 119.
            CollectionAssert.AreEqual(Packets(1, 115), Flashed(1));
        }

        [Test]
        public void DoitWritesItsLine()
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                new Program().doit();
            }
            finally
            {
                // Restored in finally, so a throwing doit does not leave the console captured for
                // later tests.
                Console.SetOut(console);
            }
            // Exactly one non-empty line is written.
            Assert.AreEqual(1, output.ToString().Split(new[] { NL }, StringSplitOptions.RemoveEmptyEntries).Length);
        }
    }
}
