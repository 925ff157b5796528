/*
 * Shared test setup. The static constructor runs once, before any Ui member is first used. It
 * finds a free loopback port, starts the servers from StandInServers on a background thread, and
 * waits until that port accepts connections. It then points the program's service URLs at that
 * port and starts a single STA thread that runs queued actions in order. Run queues a test body on
 * that thread and blocks until it ends. WaitFor and Pump keep the message loop turning while a
 * test waits, Field and Call reach private members by reflection, and Dialogs answers modal forms
 * from a timer on the same thread.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Service.Mapping.Forms;
using Service.Mapping.Lib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Service.Mapping.Tests
{
    /// <summary>
    /// Runs every test body on one UI thread, with the stand-in servers started in this process and
    /// the service addresses and Mono's browser engine pointed at the stand-ins, as the README's
    /// start commands do.
    /// </summary>
    public static class Ui
    {
        public const string MapUrl = "http://127.0.0.1/map";
        /// <summary>
        /// The queue is drained only by the one UI thread, so test bodies never overlap.
        /// </summary>
        private static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();
        public static readonly string ServerUrl;

        static Ui()
        {
            Environment.SetEnvironmentVariable("MONO_BROWSER_ENGINE", "webkit");
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.GetCultureInfo("en-US");
            int port;
            // Port 0 lets the operating system pick a free port; the listener only finds that port
            // and is stopped right away.
            TcpListener probe = new TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            ServerUrl = "http://127.0.0.1:" + port;
            new Thread(() => StandInServers.Program.Main(new[] { port.ToString() })) { IsBackground = true }.Start();
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                // This retries every 50 ms until a connection succeeds. After 10 seconds it
                // rethrows the SocketException, which fails the type initializer and with it every
                // test that uses Ui.
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) { if (watch.ElapsedMilliseconds > 10000) throw; Thread.Sleep(50); }
            }
            // These are set after the server answers and before any test body runs.
            Environment.SetEnvironmentVariable("SERVICE_MAPPING_GEOCODE_URL", ServerUrl + "/REST/v1/Locations/");
            Environment.SetEnvironmentVariable("SERVICE_MAPPING_ELEVATION_URL", ServerUrl + "/Elevation_Service.asmx");
            Environment.SetEnvironmentVariable("SERVICE_MAPPING_AUTHORIZE_URL", ServerUrl + "/Service.asmx");
            // GetConsumingEnumerable blocks while the queue is empty, then runs each action in the
            // order it was added.
            Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
            thread.CurrentCulture = CultureInfo.GetCultureInfo("en-US");
            // The apartment state must be set before Start. Windows Forms and its dialogs need an
            // STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action action)
        {
            Exception error = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                // The wrapper stores any exception and, even after a failure, disposes every open
                // form so the next test starts with none. It then releases the waiting caller.
                work.Add(() =>
                {
                    try { action(); }
                    catch (Exception e) { error = e; }
                    finally
                    {
                        // ToList takes a copy first, because disposing a form changes OpenForms
                        // while it is being enumerated.
                        foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                            form.Dispose();
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
                ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>
        /// This must run on the UI thread, because DoEvents handles that thread's messages. A
        /// condition that is already true returns at once.
        /// </summary>
        public static void WaitFor(Func<bool> condition, int milliseconds = 10000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > milliseconds)
                    throw new TimeoutException("The condition was not met in time.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Unlike WaitFor, this always waits the full time, even if nothing is pending.
        /// </summary>
        public static void Pump(int milliseconds = 300)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// A fresh copy of the sample report (stubs/SampleReport) in a folder of its own.
        /// </summary>
        public static string CopySampleReport()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            // This walks up from the output folder to the first parent that contains
            // stubs/SampleReport. If none has it, GetDirectoryName ends at null and Path.Combine
            // throws.
            while (!Directory.Exists(Path.Combine(root, "stubs", "SampleReport")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            string source = Path.Combine(root, "stubs", "SampleReport");
            // Each call gets its own folder, so no test sees another test's writes; the folder is
            // not deleted here.
            string target = Path.Combine(Path.GetTempPath(), "service-mapping-" + Guid.NewGuid().ToString("N"));
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Cutting off the source path and its separator keeps the relative path, so
                // source/a/b.xml is copied to target/a/b.xml.
                string copy = Path.Combine(target, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            return Path.Combine(target, "report.xml");
        }

        /// <summary>
        /// A private field of the object, looked up through its base classes.
        /// </summary>
        public static T Field<T>(object target, string name)
        {
            // Each base type is searched in turn, because GetField on a derived type does not
            // return private fields declared in a base class. A field of the wrong type makes the
            // cast throw.
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                    return (T)field.GetValue(target);
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        public static object Call(object target, string name, params object[] args)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                // DeclaredOnly checks each level once, and the most derived match wins. Two
                // overloads with this name on the same type make GetMethod throw.
                MethodInfo method = type.GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
                if (method != null)
                {
                    try { return method.Invoke(target, args); }
                    catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
                }
            }
            throw new MissingMethodException(target.GetType().Name, name);
        }

        /// <summary>
        /// Opens the test program's main form as its start does and waits for the map to be ready.
        /// </summary>
        public static MainForm OpenMap(SettingsProvider settings = null, string mapState = null, string key = "test-key")
        {
            // The test settings provider is used when none is given. The form also needs
            // InitializeMap and Show before the map control can report that it is ready.
            MainForm form = new MainForm(settings ?? new TestSettingsProvider(), MapUrl, key, mapState);
            form.InitializeMap();
            form.Show();
            BingMapControl map = Field<BingMapControl>(form, "mapLayout");
            WaitFor(() => map.IsReadyInitialized);
            Pump();
            return form;
        }
    }

    /// <summary>
    /// Answers the dialogs that open while it is alive: each open form is handed to the answer,
    /// and the text of each message box is kept.
    /// </summary>
    public sealed class Dialogs : IDisposable
    {
        /// <summary>
        /// A Forms timer ticks on the thread that created it, and only while that thread pumps
        /// messages, through DoEvents or a modal loop.
        /// </summary>
        private readonly System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
        /// <summary>
        /// Each answered form is kept here so it is handled only once; it is removed again when it
        /// is hidden.
        /// </summary>
        private readonly HashSet<Form> seen = new HashSet<Form>();
        public readonly List<string> Messages = new List<string>();

        public Dialogs(Func<Form, bool> answer = null)
        {
            timer.Tick += (sender, e) =>
            {
                seen.RemoveWhere(form => !form.Visible);
                // Only the topmost dialog is answered; the ones below it are disabled.
                Form top = Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Visible && form.Modal);
                if (top == null || seen.Contains(top))
                    return;
                // The message box form is matched by type name and its text read from a private
                // field, so this relies on the internals of that message box.
                if (top.GetType().Name == "MessageBoxForm")
                {
                    seen.Add(top);
                    Messages.Add(Ui.Field<string>(top, "msgbox_text"));
                    // Setting DialogResult on a modal form closes it, so the message box returns
                    // OK.
                    top.DialogResult = DialogResult.OK;
                }
                else if (answer != null && answer(top))
                {
                    seen.Add(top);
                }
            };
            timer.Start();
        }

        public void Dispose()
        {
            // Disposing the timer stops any further answers; Messages can still be read
            // afterwards.
            timer.Dispose();
        }
    }
}
