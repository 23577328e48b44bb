/*
 * Starts the program by showing Form1 and running its message loop.
 */
using System;
using System.Windows.Forms;

namespace RF_ID_Demo_Net
{
    static class Program
    {
        [MTAThread]
        static void Main()
        {
            // Blocks until Form1 closes, after which Main returns and the program exits.
            Application.Run(new Form1());
        }
    }
}
