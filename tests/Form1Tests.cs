using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using NUnit.Framework;

namespace WindowsFormsApplication1.Tests
{
    [TestFixture]
    public class Form1Tests
    {
        Form1 form;

        [SetUp]
        public void Start()
        {
            // As Program.Main does, less the message loop: the tests pump it themselves.
            form = new Form1();
            form.Show();
            Application.DoEvents();
        }

        [TearDown]
        public void Stop()
        {
            form.Dispose();
        }

        T Get<T>(string name) where T : Control
        {
            return (T)form.Controls[name];
        }

        string Log
        {
            get { return form.textBox1.Text; }
        }

        [Test]
        public void StartPlacesEveryControlAndWritesTheFirstLine()
        {
            var shown = form.Controls.Cast<Control>().Where(c => c.Visible).ToList();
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
            Assert.AreEqual(1, form.textBox1.Lines.Count(l => l.Length > 0));
            Assert.AreEqual(form.textBox1.Lines[0] + Environment.NewLine, Log);
        }
    }
}
