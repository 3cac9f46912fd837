/*
 * Starts the Windows Forms application by running MainForm on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace FileInspection
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
