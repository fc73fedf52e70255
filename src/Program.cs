/*
 * Starts the application: Main runs Form1 as the message loop on a single-threaded apartment
 * thread.
 */
using System;
using System.Windows.Forms;

namespace WindowsFormsApplication1
{
    public class Program
    {
        /// <summary>
        /// Builds a Form1 that is never shown and sets its public textBox1 directly.
        /// </summary>
        public void doit()
        {
            var form = new Form1();
            form.textBox1.Text = "123";
            Console.WriteLine("Функция doit запущена");
        }

        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
