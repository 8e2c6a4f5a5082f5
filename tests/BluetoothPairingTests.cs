/*
 * These tests drive the form through FormDriver and check what its controls show. Button presses,
 * watcher events and pairing results all reach the UI through the form's message loop, so tests
 * pump it until a condition holds. One test checks the initial layout. One checks listing after a
 * repeated refresh. One checks pairing and unpairing, including a refresh while unpairing is
 * awaited. One checks a pairing that fails.
 */
namespace BluetoothPairing.Tests
{
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using Xunit;

    public class BluetoothPairingTests
    {
        [Fact]
        public void OpensWithFourColumnsAndPairingButtonsDisabled()
        {
            FormDriver.Run(form =>
            {
                DataGridView grid = FormDriver.Find<DataGridView>(form, "sensorListView");
                Assert.Equal(new[] { "機種名", "シリアル番号", "接続状態", "COMポート番号" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                Assert.True(FormDriver.Find<Button>(form, "refreshButton").Enabled);
                // No row is selected yet, so neither pairing action is offered.
                Assert.False(FormDriver.Find<Button>(form, "pairButton").Enabled);
                Assert.False(FormDriver.Find<Button>(form, "unpairButton").Enabled);
            });
        }

        [Fact]
        public void RefreshListsEachSensorOnceWithModelSerialAndStatus()
        {
            FormDriver.Run(form =>
            {
                // Events of the watcher stopped by the second press must not list a sensor twice.
                FormDriver.Click(form, "refreshButton");
                DataGridView grid = FormDriver.Refresh(form);
                // Pumps for about 300 ms more, so late Added callbacks of the stopped watcher get
                // their chance to run. They must be dropped rather than appended.
                for (int i = 0; i < 30; i++)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }

                string[][] expected =
                {
                    new[] { "TSND151", "AP09123456", "接続済み" },
                    new[] { "AMWS020", "0A1B2C", "接続準備完了" },
                    new[] { "AB-1", "23", "接続準備完了" },
                    new[] { "TSND121", "AP08654321", "接続準備完了" },
                };
                // Compares the first three columns of every row, in listing order, with the
                // expected rows.
                Assert.Equal(expected, Enumerable.Range(0, grid.RowCount).Select(row => Enumerable.Range(0, 3).Select(column => FormDriver.Cell(grid, row, column)).ToArray()));
                Assert.Equal("センサ一覧の更新が完了しました", FormDriver.Find<Label>(form, "pairingInformation").Text);
            });
        }

        [Fact]
        public void PairsThenUnpairsTheSelectedSensor()
        {
            FormDriver.Run(form =>
            {
                DataGridView grid = FormDriver.Refresh(form);
                Label message = FormDriver.Find<Label>(form, "pairingInformation");
                Button pairButton = FormDriver.Find<Button>(form, "pairButton");
                Button unpairButton = FormDriver.Find<Button>(form, "unpairButton");
                // Selecting an unpaired row enables only the pair button.
                grid.CurrentCell = grid.Rows[1].Cells[0];
                Assert.True(pairButton.Enabled);
                Assert.False(unpairButton.Enabled);

                pairButton.PerformClick();
                // The message and the status cell change through separate posted callbacks, so the
                // test waits for both.
                FormDriver.PumpUntil(() => message.Text.EndsWith("しました") && FormDriver.Cell(grid, 1, 2) == "接続済み");
                Assert.Equal("AMWS020 (0A1B2C) とのペアリングが完了しました", message.Text);
                Assert.False(pairButton.Enabled);
                Assert.True(unpairButton.Enabled);

                unpairButton.PerformClick();
                FormDriver.PumpUntil(() => message.Text.EndsWith("解除しました") && FormDriver.Cell(grid, 1, 2) == "接続準備完了");
                Assert.Equal("AMWS020 (0A1B2C) とのペアリングを解除しました", message.Text);
                // Once unpaired, the COM port column reads empty.
                Assert.Equal("", FormDriver.Cell(grid, 1, 3));
                Assert.True(pairButton.Enabled);
                Assert.False(unpairButton.Enabled);

                // The list is rebuilt while unpairing is awaited.
                pairButton.PerformClick();
                FormDriver.PumpUntil(() => message.Text.EndsWith("しました") && unpairButton.Enabled);
                unpairButton.PerformClick();
                // UnpairAsync waits about 500 ms before it finishes, so this refresh rebuilds the
                // list while the unpairing is still pending.
                FormDriver.Click(form, "refreshButton");
                FormDriver.PumpUntil(() => message.Text.EndsWith("解除しました") && grid.RowCount == 4);
                Assert.Equal("AMWS020 (0A1B2C) とのペアリングを解除しました", message.Text);
                // The grid must be usable again after the rebuild and the unpairing both finish.
                Assert.True(grid.Enabled);
            });
        }

        [Fact]
        public void PairingASensorThatNeedsAPinFails()
        {
            FormDriver.Run(form =>
            {
                DataGridView grid = FormDriver.Refresh(form);
                Label message = FormDriver.Find<Label>(form, "pairingInformation");
                grid.CurrentCell = grid.Rows[3].Cells[0];

                FormDriver.Click(form, "pairButton");
                FormDriver.PumpUntil(() => message.Text.EndsWith("しました"));
                Assert.Equal("TSND121 (AP08654321) とのペアリングに失敗しました", message.Text);
                // PairAsync returns NoSupportedPairingKind when the device accepts none of the
                // pairing kinds offered, and the form shows that status name.
                Assert.Equal("Error: NoSupportedPairingKind", FormDriver.Find<Label>(form, "errorMessage").Text);
                // A failed pairing leaves the row's status unchanged.
                Assert.Equal("接続準備完了", FormDriver.Cell(grid, 3, 2));
                Assert.True(FormDriver.Find<Button>(form, "pairButton").Enabled);
            });
        }
    }
}
