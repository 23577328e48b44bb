/*
 * Runs the demo Form1 on an MTA thread until it closes.
 */
using System;
using System.Windows.Forms;

namespace WWANLibNetDemo
{
    static class Program
    {
        [MTAThread]
        static void Main()
        {
            Application.Run(new Form1());
        }
    }
}
