// The simulated radio is shared in the process, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BluetoothPairing.Tests
{
    using System;
    using System.Collections.Concurrent;
    using System.IO;
    using System.Runtime.ExceptionServices;
    using System.Threading;
    using System.Windows.Forms;
    using Xunit;

    // Opens the program's form on a thread of its own, with a Windows Forms message loop, and
    // drives it as a user would.
    internal static class FormDriver
    {
        // Mono's Windows Forms hands posted work to the first thread that used it, so every form
        // is opened on this one thread.
        private static readonly BlockingCollection<Action> UiThreadWork = new BlockingCollection<Action>();

        static FormDriver()
        {
            Environment.SetEnvironmentVariable("BLUETOOTH_DEVICES", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.tsv"));
            Thread thread = new Thread(() =>
            {
                SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
                foreach (Action work in UiThreadWork.GetConsumingEnumerable())
                {
                    work();
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void Run(Action<BluetoothPairing> test)
        {
            ExceptionDispatchInfo failure = null;
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                UiThreadWork.Add(() =>
                {
                    try
                    {
                        using (BluetoothPairing form = new BluetoothPairing())
                        {
                            form.Show();
                            test(form);
                        }
                    }
                    catch (Exception e)
                    {
                        failure = ExceptionDispatchInfo.Capture(e);
                    }

                    done.Set();
                });
                done.Wait();
            }

            failure?.Throw();
        }

        public static T Find<T>(Form form, string name)
            where T : Control
        {
            return (T)form.Controls[name];
        }

        public static void Click(Form form, string buttonName)
        {
            Find<Button>(form, buttonName).PerformClick();
        }

        public static void PumpUntil(Func<bool> condition)
        {
            DateTime deadline = DateTime.Now.AddSeconds(10);
            while (!condition())
            {
                Assert.True(DateTime.Now < deadline, "timed out");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // Presses the refresh button and waits until every device of the devices file is listed.
        public static DataGridView Refresh(Form form)
        {
            DataGridView grid = Find<DataGridView>(form, "sensorListView");
            Click(form, "refreshButton");
            PumpUntil(() => grid.RowCount == 4);
            return grid;
        }

        public static string Cell(DataGridView grid, int row, int column)
        {
            return (string)grid.Rows[row].Cells[column].Value;
        }
    }
}
