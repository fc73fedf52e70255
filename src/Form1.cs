/*
 * Uploads firmware to a device over TCP port 80 from a single form. The user accepts the
 * agreement, enters four address octets that button3_Click validates before monster_checking tests
 * a connection on a task, and picks a .rom file that button4_Click counts and header-checks. Each
 * step records its outcome as a label colour (label6, label1, label2), and button2 is enabled only
 * when all three are green, with orange also accepted for label2. button2 then starts
 * monster_flashing on a task, which streams the file as 140-byte packets. Code running on tasks
 * touches controls only through the Invoke-based helpers.
 */
using System;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Resources;
using System.Threading.Tasks;

namespace WindowsFormsApplication1
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Path of the chosen .rom file; button4_Click sets it, and monster_flashing sets it again
        /// from dialog.FileName before opening the file.
        /// </summary>
        private string filename;
        /// <summary>
        /// Number of data lines to send: button4_Click counts every line of the file, then
        /// subtracts one for the trailing header line, always when checkBox2 is checked and only on
        /// a header match otherwise. monster_flashing reads at most this many lines.
        /// </summary>
        private int romsize;
        
        /// <summary>
        /// Off the form thread the string is appended to textBox1 through Invoke; on the form
        /// thread it replaces the whole text instead.
        /// </summary>
        void SetTextSafe(string newText)
        {
            if (textBox1.InvokeRequired)
            {
                textBox1.Invoke(new Action<string>(s => textBox1.Text += s), newText);
            }
            else
            {
                this.textBox1.Text = newText;
            }
        }
        
        /// <summary>
        /// Hold the tasks started by button2_Click and button3_Click; each click overwrites its
        /// field.
        /// </summary>
        private Task _task_flashing;
        private Task _task_checking;

        /// <summary>
        /// The _ctrl helpers let monster_flashing and monster_checking, which run on pool threads,
        /// set Enabled by marshalling the assignment to the control's thread with a blocking
        /// Invoke; on the form thread they assign directly.
        /// </summary>
        void button2_ctrl(bool state)
        {
            if (button2.InvokeRequired)
            {
                button2.Invoke(new Action<bool>(s => button2.Enabled = s), state);
            }
            else
            { this.button2.Enabled = state; }
        }

        void button3_ctrl(bool state)
        {
            if (button3.InvokeRequired)
            {
                button3.Invoke(new Action<bool>(s => button3.Enabled = s), state);
            }
            else
            { this.button3.Enabled = state; }
        }

        void button4_ctrl(bool state)
        {
            if (button4.InvokeRequired)
            {
                button4.Invoke(new Action<bool>(s => button4.Enabled = s), state);
            }
            else
            { this.button4.Enabled = state; }
        }

        void cb2_ctrl(bool state)
        {
            if (checkBox2.InvokeRequired)
            {
                checkBox2.Invoke(new Action<bool>(s => checkBox2.Enabled = s), state);
            }
            else
            { this.checkBox2.Enabled = state; }
        }

        void cb3_ctrl(bool state)
        {
            if (checkBox3.InvokeRequired)
            {
                checkBox3.Invoke(new Action<bool>(s => checkBox3.Enabled = s), state);
            }
            else
            { this.checkBox3.Enabled = state; }
        }

        void link_ctrl(bool state)
        {
            if (linkLabel1.InvokeRequired)
            {
                linkLabel1.Invoke(new Action<bool>(s => linkLabel1.Enabled = s), state);
            }
            else
            { this.linkLabel1.Enabled = state; }
        }

        /// <summary>
        /// Marshals label1's colour the same way, so monster_checking can report the connection
        /// result from its task.
        /// </summary>
        void label1_color(Color color)
        {
            if (label1.InvokeRequired)
            {
                label1.Invoke(new Action<Color>(s => label1.ForeColor = s), color);
            }
            else
            { this.label1.ForeColor = color; }
        }

        /// <summary>
        /// Declared here rather than in the designer file, and public so Program.doit can reach it;
        /// InitializeComponent still creates it.
        /// </summary>
        public volatile TextBox textBox1;

        /// <summary>
        /// Always appends, so messages build up a log; the tasks write every message, and each line
        /// break, through this helper.
        /// </summary>
        void tb1_settext(string newText)
        {
           if (textBox1.InvokeRequired)
            {
               textBox1.Invoke(new Action<string>(s => textBox1.Text += s), newText);
            } 
            else 
            {
               this.textBox1.Text += newText;
            }
        }

        /// <summary>
        /// The pb_ helpers test and invoke on button2, which belongs to the same form thread:
        /// progressBar1 starts hidden, with no handle to invoke on, and must not get one on a task.
        /// </summary>
        void pb_visible(bool state)
        {
            if (button2.InvokeRequired)
            {
                button2.Invoke(new Action<bool>(s => progressBar1.Visible = s), state);
            }
            else
            { this.progressBar1.Visible = state; }
        }

        /// <summary>
        /// Set to the block count before the send loop, so pb_value(i) after the last block fills
        /// the bar: 3 blocks give Maximum 3 and values 1, 2, 3.
        /// </summary>
        void pb_max(int max)
        {
            if (button2.InvokeRequired)
            {
                button2.Invoke(new Action<int>(s => progressBar1.Maximum = s), max);
            }
            else
            { this.progressBar1.Maximum = max; }
        }

    void pb_value(int value)
        {
            if (button2.InvokeRequired)
            {
                button2.Invoke(new Action<int>(s => progressBar1.Value = s), value);
            }
            else
            { this.progressBar1.Value = value; }
        }

        public Form1()
        {
            InitializeComponent();
            // Set after InitializeComponent, which creates textBox1, and replaces whatever text
            // the resources gave it.
            this.textBox1.Text = "Mini-Monster Flasher 1.2" + Environment.NewLine;
        }

        /// <summary>
        /// Last line read from the file by monster_flashing; button4_Click uses its own local of
        /// the same name instead.
        /// </summary>
        private string line = "";
        /// <summary>
        /// One packet reused for every block: byte 0 is 102, bytes 1 to 7 the mode bytes chosen by
        /// checkBox3, bytes 8 and 9 the block index high byte first, bytes 10 to 137 sixty-four
        /// two-byte words, and bytes 138 and 139 the checksum.
        /// </summary>
        private byte[] packet = new byte[140];

        /// <summary>
        /// Kept for the form's lifetime so monster_flashing can reread the FileName that
        /// button4_Click chose.
        /// </summary>
        OpenFileDialog dialog = new OpenFileDialog();
        /// <summary>
        /// Dotted address built by button3_Click; both tasks parse it again with IPAddress.Parse.
        /// </summary>
        string monster_ip = "";
        
        /// <summary>
        /// Every user-facing message is looked up by key from the texts resources, so wording and
        /// language live there.
        /// </summary>
        System.Resources.ResourceManager LocRM = new System.Resources.ResourceManager("WindowsFormsApplication1.texts", typeof(Form1).Assembly);

        /// <summary>
        /// Runs on a pool thread. It only opens and closes a TCP connection to port 80; nothing is
        /// sent.
        /// </summary>
        private void monster_checking()
        {
            Socket sender;
            // monster_ip has already passed IPAddress.TryParse in button3_Click before this task
            // starts.
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(monster_ip), 80);
            sender = new Socket(endPoint.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            tb1_settext(LocRM.GetString("checkip"));
            tb1_settext(Environment.NewLine);

            try
            {
                sender.Connect(endPoint);
            }

            catch (FormatException)
            {
                tb1_settext(LocRM.GetString("wrongip"));
                tb1_settext(Environment.NewLine);
                // label1's colour is the device-reachable flag that the enable check reads. It is
                // set on the form thread, which owns the label.
                label1_color(Color.Red);
                button3_ctrl(true);
                return;
            }
            catch (SocketException)
            {
                tb1_settext(LocRM.GetString("notfound"));
                tb1_settext(Environment.NewLine);
                sender.Close();
                label1_color(Color.Red);
                button3_ctrl(true);
                return;
            }
            label1_color(Color.Green);
            tb1_settext(LocRM.GetString("connected"));
            tb1_settext(Environment.NewLine);
            // Close(1) allows up to one second for queued data before the socket closes.
            sender.Close(1);
            // Enable rule shared with button4_Click and linkLabel1_LinkClicked: agreement
            // (label6), device (label1) and file (label2, where orange also counts).
            if (label1.ForeColor == Color.Green && (label2.ForeColor == Color.Green || label2.ForeColor == Color.Orange) && label6.ForeColor == Color.Green)
            {
                button2_ctrl(true);
            }
            else
                button2_ctrl(false);
            // button3_Click disabled button3 so a second check can't start meanwhile; it comes
            // back here and in each catch path.
            button3_ctrl(true);
        }

        

        
        /// <summary>
        /// Runs on a pool thread started by button2_Click. It disables the six input controls,
        /// opens the file and a TCP connection, sends one packet per 64 lines and then an end
        /// packet. Each failure path closes what is open, hides the bar and re-enables the same six
        /// controls.
        /// </summary>
        private void monster_flashing()
        {
            // i is the block index sent in bytes 8 and 9 and the progress value; j and k are write
            // positions into packet; wordsleft counts down the lines still to read.
            int i = 0;
            int j = 8;
            int k = 10;
            byte b = 1;
            int checksum = 0;
            int wordsleft = romsize;
            int blocks = romsize;
            int q = 0;
            
            button2_ctrl(false);
            button3_ctrl(false);
            button4_ctrl(false);
            cb2_ctrl(false);
            cb3_ctrl(false);
            link_ctrl(false);

            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(monster_ip), 80);
            Socket sender;
            sender = new Socket(endPoint.Address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);

            // Taken from the shared dialog, so it is whatever file the dialog last held.
            filename = dialog.FileName;
            StreamReader srom;
            try
            {
                srom = new StreamReader(filename);
            }
            catch (Exception)
            {
                tb1_settext(filename);
                tb1_settext(LocRM.GetString("rerror"));
                tb1_settext(Environment.NewLine);
                sender.Close();
                button2_ctrl(true);
                button3_ctrl(true);
                button4_ctrl(true);
                cb2_ctrl(true);
                cb3_ctrl(true);
                link_ctrl(true);
                return;
            }
            tb1_settext(LocRM.GetString("flash"));
            tb1_settext(filename);
            tb1_settext(Environment.NewLine);
            // Bytes 0 to 7 are the same for every block, so they are filled once; the block loop
            // only rewrites from byte 8 on.
            packet[0] = 102;
            while (b < 8)
            {
                // checkBox3 selects which of two fill values goes into bytes 1 to 7.
                if (!checkBox3.Checked)
                {
                    packet[b] = 119;
                }
                else
                {
                     packet[b] = 115;
                }
                b++;
            }
            // Rewinds the stream; DiscardBufferedData drops anything the reader had buffered, so
            // the next ReadLine starts at the first line.
            srom.BaseStream.Position = 0;
            srom.DiscardBufferedData();
            tb1_settext(LocRM.GetString("connecting"));
            tb1_settext(Environment.NewLine);
            // The connection is made only after the file has opened, so a file that can't be
            // opened never reaches the device.
            try
            {

            sender.Connect(endPoint);

            }

            catch (SocketException)
            {
                tb1_settext(LocRM.GetString("cerror"));
                tb1_settext(Environment.NewLine);
                sender.Close();
                srom.Close();
                pb_visible(false);
                button2_ctrl(true);
                button3_ctrl(true);
                button4_ctrl(true);
                cb2_ctrl(true);
                cb3_ctrl(true);
                link_ctrl(true);
                return;
            }

            tb1_settext(LocRM.GetString("finit"));
            tb1_settext(Environment.NewLine);

            pb_visible(true);

            // Round up to whole 64-line blocks: romsize 130 gives 130 % 64 = 2, so 130 / 64 + 1 =
            // 3 blocks, the last one carrying 2 words.
            if (blocks % 64 > 0)
            {
                blocks = blocks / 64 + 1;
            }
            else
            {
                blocks = blocks / 64;
            }
            pb_max(blocks);

            tb1_settext(LocRM.GetString("flashing"));
            tb1_settext(Environment.NewLine);
            while (blocks > 0)
            {

                // Refill bytes 8 to 139 with 255 so a short final block is padded with 0xFF; in
                // the 130-line example the third block holds 2 words and then 62 words of 0xFF.
                while (j < packet.Length)
                {
                    packet[j] = 255;
                    j++;
                }
                j = 8;
                line = "";
                // k starts at 10 and advances by 2 per line, so at most 64 lines fit before it
                // reaches 138. wordsleft stops reading at romsize even if the file holds more
                // lines, such as a trailing header. A line too short or not hex stops the
                // transfer.
                try
                {
                while ((k < 138) && !srom.EndOfStream && (wordsleft > 0))
                {
                    line = srom.ReadLine();
                    // Drops the first seven characters of the line; the next four are read as one
                    // 16-bit hex word.
                    line = (line.Remove(0, 7));
                    // Low byte first: a remainder of ABCD gives Remove(0,2) = CD into packet[k]
                    // and Remove(2,2) = AB into packet[k+1].
                    packet[k] = Convert.ToByte(line.Remove(0, 2), 16);
                    k++;
                    packet[k] = Convert.ToByte(line.Remove(2, 2), 16);
                    k++;
                    wordsleft--;
                }
                }
                catch (Exception)
                {
                    tb1_settext(filename);
                    tb1_settext(LocRM.GetString("rerror"));
                    tb1_settext(Environment.NewLine);
                    sender.Close();
                    srom.Close();
                    pb_visible(false);
                    button2_ctrl(true);
                    button3_ctrl(true);
                    button4_ctrl(true);
                    cb2_ctrl(true);
                    cb3_ctrl(true);
                    link_ctrl(true);
                    return;
                }
                
                // Reset for the next block; j was already reset before the read.
                k = 10;

                // Block index high byte first: block 300 gives 0x01 then 0x2C.
                packet[8] = (byte)(i >> 8);
                packet[9] = (byte)(i);
                // Sums bytes 8 to 137, index and data together, and stores the low 16 bits high
                // byte first: if those 130 bytes were all 0xFF the sum would be 130 × 255 = 33150
                // = 0x817E, giving 0x81 and 0x7E. checksum is cleared after each block.
                for (q = 8; q < 138; q++)
                {
                    checksum += packet[q];
                }
                q = 0;
                packet[138] = (byte)(checksum >> 8);
                packet[139] = (byte)(checksum);
                try
                {
                    sender.Send(packet, 0, packet.Length, SocketFlags.None);
                }
                catch (SocketException)
                {
                    tb1_settext(LocRM.GetString("cerror"));
                    tb1_settext(Environment.NewLine);
                    sender.Close();
                    srom.Close();
                    pb_visible(false);
                    button2_ctrl(true);
                    button3_ctrl(true);
                    button4_ctrl(true);
                    cb2_ctrl(true);
                    cb3_ctrl(true);
                    link_ctrl(true);
                    
                    return;
                }
                blocks--;
                i++;
                checksum = 0;
                // i already counts the block just sent, so after the last one the value equals the
                // Maximum set by pb_max.
                pb_value(i);
                // Waits a fixed 50 ms after each packet before building the next.
                Thread.Sleep(50);
            }
            // End packet: bytes 8 to 139 become 100, then the index bytes are set to 255, 255,
            // giving an index of 0xFFFF. The checksum bytes stay at 100 and are not recomputed.
            j = 8;
            while (j < packet.Length)
            {
                packet[j] = 100;
                j++;
            }
            packet[8] = 255;
            packet[9] = 255;

                try
                {
                    sender.Send(packet, 0, packet.Length, SocketFlags.None);
                }
                catch (SocketException)
                {
                    tb1_settext(LocRM.GetString("cerror"));
                    tb1_settext(Environment.NewLine);
                    sender.Shutdown(SocketShutdown.Both);
                    sender.Close();
                    srom.Close();
                    pb_visible(false);
                    button2_ctrl(true);
                    button3_ctrl(true);
                    button4_ctrl(true);
                    cb2_ctrl(true);
                    cb3_ctrl(true);
                    link_ctrl(true);
                    return;
                }
            // A short wait after the end packet before both directions are shut down and the
            // socket closes.
            Thread.Sleep(40);
            sender.Shutdown(SocketShutdown.Both);
            sender.Close();
            tb1_settext(LocRM.GetString("ready"));
            tb1_settext(Environment.NewLine);
            srom.Close();
            pb_visible(false);
            button2_ctrl(true);
            button3_ctrl(true);
            button4_ctrl(true);
            cb2_ctrl(true);
            cb3_ctrl(true);
            link_ctrl(true);
        }

        private void Form1_Load(object sender, EventArgs e)
        {
        }

        private void button2_Click(object sender, EventArgs e)
        {
            // A previous run leaves the bar at its Maximum; resetting it here on the form thread
            // clears it before the task shows it again.
            progressBar1.Value = 0;
            // Not awaited: the handler returns at once, and the task reports back only through the
            // log and the controls it re-enables.
            _task_flashing = Task.Factory.StartNew(() => monster_flashing());
        }

        private void label1_Click(object sender, EventArgs e)
        {
        }

        private void label2_Click(object sender, EventArgs e)
        {
        }

        
        /// <summary>
        /// Runs on the form thread, so it sets controls directly. It reads the whole file once to
        /// count its lines into romsize, keeping the last line, then grades the file in label2 as
        /// green, orange or red.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            string line = "";
            string header = "";
            dialog.RestoreDirectory = false;
            dialog.Filter = "MiMo Firmware (*.rom)|*.rom";
            // Reset before each count.
            romsize = 0;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                filename = dialog.FileName;
                FileInfo info = new FileInfo(filename);
                StreamReader srom;
                try
                {
                    srom = new StreamReader(filename);
                }
                catch (Exception)
                {
                    textBox1.Text += filename;
                    textBox1.Text += LocRM.GetString("rerror");
                    textBox1.Text += Environment.NewLine;
                    label2.ForeColor = Color.Red;
                    return;
                }
                textBox6.Text = Path.GetFileName(dialog.FileName);
                textBox1.Text += filename;
                // Marked green as soon as the file opens; the header and size checks below may
                // change it.
                label2.ForeColor = Color.Green;
                srom.BaseStream.Position = 0;
                try
                {
                    // Counts every line, the last one included; line ends up holding that last
                    // line, which is where the header is expected.
                    while (!srom.EndOfStream)
                    {
                        romsize++;
                        line = srom.ReadLine();
                    }
                }
                catch (ObjectDisposedException)
                {
                    textBox1.Text += LocRM.GetString("rerror");
                    textBox1.Text += Environment.NewLine;
                    label2.ForeColor = Color.Red;
                    return;
                }
                catch (IOException)
                {
                    textBox1.Text += LocRM.GetString("ioerror");
                    textBox1.Text += Environment.NewLine;
                    label2.ForeColor = Color.Red;
                    return;
                }
                finally
                {
                    srom.Close();
                }
                
                // Strict mode: the last line must start with the 12 characters Mini_Monster, and
                // the version text is taken from index 13 on.
                if (checkBox2.Checked)
                {
                    try
                    {
                    // Remove(12) throws if the last line is 12 characters or shorter. An empty
                    // file leaves line empty, so it is reported as not firmware.
                    header = line.Remove(12);
                    } 
                    catch (ArgumentOutOfRangeException)
                    {
                    textBox1.Text += LocRM.GetString("notflash");
                    textBox1.Text += Environment.NewLine;
                    label2.ForeColor = Color.Red;
                    return;
                    }

                    if (header == "Mini_Monster")
                    {
                        textBox1.Text += LocRM.GetString("loaded");
                        textBox1.Text += Environment.NewLine;
                        textBox1.Text += LocRM.GetString("version");
                        textBox1.Text += line.Remove(0, 13);
                        textBox1.Text += Environment.NewLine;
                        label2.ForeColor = Color.Green;
                    }
                    else
                    {
                        textBox1.Text += LocRM.GetString("notflash");
                        textBox1.Text += Environment.NewLine;
                        label2.ForeColor = Color.Red;
                    }
                    // The last line is treated as the header and not sent, whether or not it
                    // matched.
                    romsize--;
                }
                else
                {
                    // Lenient mode: a missing or short header only gives an orange warning, a
                    // matching header is dropped from the count, and the file turns red only when
                    // it exceeds 15973 lines or 207656 bytes.
                    try
                    {
                        header = line.Remove(12);
                    }
                    catch (ArgumentOutOfRangeException)
                    {
                        // header stays empty here, so the match test below fails and romsize keeps
                        // counting the last line.
                        textBox1.Text += LocRM.GetString("notchecked");
                        textBox1.Text += Environment.NewLine;
                        label2.ForeColor = Color.Orange;
                    }
                    if (header == "Mini_Monster")
                    {
                        textBox1.Text += LocRM.GetString("notchecked2");
                        textBox1.Text += Environment.NewLine;
                        textBox1.Text += LocRM.GetString("version");
                        textBox1.Text += line.Remove(0, 13);
                        textBox1.Text += Environment.NewLine;
                        label2.ForeColor = Color.Green;
                        romsize--;
                    }
                    // Checked after the header adjustment, so a 15974-line file whose last line is
                    // the header passes with romsize 15973.
                    if (romsize > 15973 || info.Length > 207656)
                    {
                        textBox1.Text += LocRM.GetString("toolrage");
                        textBox1.Text += Environment.NewLine;
                        label2.ForeColor = Color.Red;
                    }
                }
                // Recomputes button2 with the same rule, now that label2 has changed.
                if (label1.ForeColor == Color.Green && (label2.ForeColor == Color.Green || label2.ForeColor == Color.Orange) && label6.ForeColor == Color.Green)
                {
                    button2.Enabled = true;
                }
                else
                    button2.Enabled = false; 
                
            }
        }

        /// <summary>
        /// Validates the four octet boxes on the form thread, builds monster_ip, then starts
        /// monster_checking on a task; each rejection logs the wipf message, turns label1 red and
        /// re-enables button3.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            button3.Enabled = false;
            monster_ip = "";
            ipbox1.Text = ipbox1.Text.Trim();
            ipbox2.Text = ipbox2.Text.Trim();
            ipbox3.Text = ipbox3.Text.Trim();
            ipbox4.Text = ipbox4.Text.Trim();
            // Trimming first means a box holding only spaces counts as empty.
            if (ipbox1.TextLength == 0 || ipbox2.TextLength == 0 || ipbox3.TextLength == 0 || ipbox4.TextLength == 0)
            {
                textBox1.Text += LocRM.GetString("wipf");
                textBox1.Text += Environment.NewLine;
                label1.ForeColor = Color.Red;
                button3_ctrl(true);
                
                return;
            }

            try
            {
                // Only the first and fourth octets are range-checked, to 1 through 254;
                // non-numbers and values beyond Int32 are caught below. Example: 192, 168, 1 and
                // 10 build 192.168.1.10.
                if (Convert.ToInt32(ipbox1.Text) != 0 && Convert.ToInt32(ipbox1.Text) < 255)
                {
                    monster_ip += ipbox1.Text;
                }
                else
                {
                    textBox1.Text += LocRM.GetString("wipf");
                    textBox1.Text += Environment.NewLine;
                    label1.ForeColor = Color.Red;
                    button3_ctrl(true);
                    return;
                }
            }

            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                textBox1.Text += LocRM.GetString("wipf");
                textBox1.Text += Environment.NewLine;
                label1.ForeColor = Color.Red;
                button3_ctrl(true);
                return;
            }

            // Octets two and three are appended without a numeric check; IPAddress.TryParse below
            // is their only test.
            monster_ip = monster_ip + '.';
            monster_ip += ipbox2.Text;
            monster_ip = monster_ip + '.';
            monster_ip += ipbox3.Text;
            monster_ip = monster_ip + '.';

            try
            {
                if (Convert.ToInt32(ipbox4.Text) != 0 && Convert.ToInt32(ipbox4.Text) < 255)
                {
                    monster_ip += ipbox4.Text;
                }
                else
                {
                    textBox1.Text += LocRM.GetString("wipf");
                    textBox1.Text += Environment.NewLine;
                    label1.ForeColor = Color.Red;
                    button3_ctrl(true);
                    return;
                }
            }

            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                textBox1.Text += LocRM.GetString("wipf");
                textBox1.Text += Environment.NewLine;
                label1.ForeColor = Color.Red;
                button3_ctrl(true);
                return;
            }
            // Only success matters here; the parsed address is discarded, and monster_checking
            // parses the string again.
            if (IPAddress.TryParse(monster_ip, out _))
            {
            }
            else
            {
                textBox1.Text += LocRM.GetString("wipf");
                textBox1.Text += Environment.NewLine;
                label1.ForeColor = Color.Red;
                button3_ctrl(true);
                return;
            }
            // button3 stays disabled until monster_checking re-enables it in its catch paths or at
            // its end.
            _task_checking = Task.Factory.StartNew(() => monster_checking());
        }

        /// <summary>
        /// Keeps the log scrolled to the newest text by moving the caret to the end after every
        /// change, including the appends made through Invoke.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            this.textBox1.SelectionStart = this.textBox1.Text.Length;
            this.textBox1.ScrollToCaret();
        }

        /// <summary>
        /// Gates the form on the agreement: Yes turns label5 and label6 green and enables the file,
        /// address and option controls; No only turns the labels red and leaves the controls as
        /// they were.
        /// </summary>
        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            DialogResult dialogResult = MessageBox.Show(LocRM.GetString("agreement"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
            if (dialogResult == DialogResult.Yes)
            {
                label5.ForeColor = Color.Green;
                label6.ForeColor = Color.Green;
                checkBox2.Enabled = true;
                checkBox3.Enabled = true;
                button3.Enabled = true;
                button4.Enabled = true;
            }
            else
            {
                label5.ForeColor = Color.Red;
                label6.ForeColor = Color.Red;
            }
            // label6 is part of the rule, so answering No disables button2 even when a device and
            // file were already accepted.
            if (label1.ForeColor == Color.Green && (label2.ForeColor == Color.Green || label2.ForeColor == Color.Orange) && label6.ForeColor == Color.Green)
            {
                 button2.Enabled = true;
            }
            else
                button2.Enabled = false;

        }

        

        

        /// <summary>
        /// Unchecking asks for confirmation. Answering No sets Checked back to true, which raises
        /// this handler again, so the reset below and its log line then run twice.
        /// </summary>
        private void checkBox2_CheckedChanged(object sender, EventArgs e)
        {
            if (!checkBox2.Checked)
            {
                DialogResult dialogResult = MessageBox.Show(LocRM.GetString("checkfile"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dialogResult == DialogResult.Yes)
                {
                    checkBox2.Checked = false;
                }
                else
                {
                    checkBox2.Checked = true;
                }
            }
            
            // Any change in either direction invalidates the loaded file: the name box clears,
            // label2 goes black and button2 is disabled, so the file must be chosen again under
            // the new mode.
            textBox6.Text = "";
            button2.Enabled = false;
            label2.ForeColor = System.Drawing.Color.Black;
            dialog.Dispose();
            textBox1.Text += LocRM.GetString("fileexposed");
            textBox1.Text += Environment.NewLine;
        }

        /// <summary>
        /// Checking asks for confirmation; No unchecks it, which raises this handler again with
        /// Checked false, where it does nothing more. monster_flashing reads this box when it fills
        /// bytes 1 to 7.
        /// </summary>
        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            if (checkBox3.Checked)
            {
                DialogResult dialogResult = MessageBox.Show(LocRM.GetString("changestd"), "", MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                if (dialogResult == DialogResult.Yes)
                {
                    checkBox3.Checked = true;
                }
                else
                {
                    checkBox3.Checked = false;
                }
            }
        }
    }
}
