/*
 * Runs the built Interface Manager as a separate mono process through InterfaceManagerProcess and
 * checks it from outside. The checks use its module ports, its X windows and its log file. Each
 * test disposes its InterfaceManagerProcess, which kills the process if it still runs and deletes
 * its folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The Interface Manager program started from its folder under an X display.
    /// </summary>
    public class InterfaceManagerTests
    {
        [Fact]
        public void StartsModulesAndEndsWhenTheWindowCloses()
        {
            using (var im = new InterfaceManagerProcess())
            {
                im.Start();
                Assert.True(im.WaitForWindow("Interface Manager"));
                // Send with no text returns an empty string once the WebSocket connects, and null
                // when it is refused, so each port's module server is listening.
                Assert.Equal(string.Empty, InterfaceManagerProcess.Send(im.OnityPort));
                Assert.Equal(string.Empty, InterfaceManagerProcess.Send(im.SaltoPort));
                Assert.Equal(string.Empty, InterfaceManagerProcess.Send(im.SonetPort));
                Assert.True(File.Exists(Path.Combine(im.Folder, "log", "application.log.htm")));

                // This sends WM_DELETE_WINDOW, the same request a window manager sends when the
                // user closes the window.
                im.CloseWindow("Interface Manager");

                // WaitForExit returns false after 20 seconds, so a process that hangs on closing
                // fails here instead of blocking the test.
                Assert.True(im.Process.WaitForExit(20000));
                Assert.Equal(0, im.Process.ExitCode);
                Assert.Contains("Ending application", im.ApplicationLog());
                // Null means the connection was refused or timed out, so Onity's server ended with
                // the program.
                Assert.Null(InterfaceManagerProcess.Send(im.OnityPort));
            }
        }

        [Fact]
        public void ContextMenuStopsAndStartsAModule()
        {
            using (var im = new InterfaceManagerProcess())
            {
                im.Start();
                Assert.True(im.WaitForWindow("Interface Manager"));
                Assert.Equal(string.Empty, InterfaceManagerProcess.Send(im.OnityPort));

                // entries: Sonet, Onity, Salto; Onity's: state, start (off while it runs), stop
                im.UseContextMenu(InterfaceManagerProcess.Down, InterfaceManagerProcess.Down, InterfaceManagerProcess.Right,
                    InterfaceManagerProcess.Down, InterfaceManagerProcess.Down, InterfaceManagerProcess.Return);
                // The Onity port is polled for up to 10 seconds until it refuses; Salto must still
                // answer, so only the chosen module stopped.
                Assert.True(SpinWait.SpinUntil(() => InterfaceManagerProcess.Send(im.OnityPort) == null, 10000));
                Assert.Equal(string.Empty, InterfaceManagerProcess.Send(im.SaltoPort));

                // Follows the same path with one Down fewer, and the test then expects Onity's
                // port to answer again.
                im.UseContextMenu(InterfaceManagerProcess.Down, InterfaceManagerProcess.Down, InterfaceManagerProcess.Right,
                    InterfaceManagerProcess.Down, InterfaceManagerProcess.Return);
                Assert.True(SpinWait.SpinUntil(() => InterfaceManagerProcess.Send(im.OnityPort) != null, 10000));
            }
        }

        [Fact]
        public void FailingModulesShowTheErrorWindow()
        {
            using (var im = new InterfaceManagerProcess())
            {
                // Salto's port is taken, so its server can't start
                var taken = new TcpListener(IPAddress.Loopback, im.SaltoPort);
                // The listener binds Salto's port before Start, so the module finds it taken when
                // the program starts.
                taken.Start();
                try
                {
                    im.Start();
                    Assert.True(im.WaitForWindow("Error - Salto"));
                    // Onity still answers, so one module failing does not stop the others.
                    Assert.Equal(string.Empty, InterfaceManagerProcess.Send(im.OnityPort));

                    // an error while serving a request, on the server's thread
                    Assert.Equal(IntPtr.Zero, InterfaceManagerProcess.FindWindow("Error - Sonet"));
                    // The answer is not checked; the request is sent only to cause the failure
                    // inside Sonet's request handling.
                    InterfaceManagerProcess.Send(im.SonetPort, "{\"Amount\":10,\"Currency\":\"XYZ\"}");
                    Assert.True(im.WaitForWindow("Error - Sonet"));
                }
                finally
                {
                    // The finally sits inside the using block, so the listener is freed before
                    // Dispose kills the process and deletes its folder.
                    taken.Stop();
                }
            }
        }
    }
}
