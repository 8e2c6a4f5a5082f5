namespace BluetoothPairing
{
    public partial class BluetoothPairing
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pairButton = new System.Windows.Forms.Button();
            this.unpairButton = new System.Windows.Forms.Button();
            this.pairingInformation = new System.Windows.Forms.Label();
            this.sensorListView = new System.Windows.Forms.DataGridView();
            this.modelName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.serialNo = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pairingStatus = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.comPortName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.errorMessage = new System.Windows.Forms.Label();
            this.refreshButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)this.sensorListView).BeginInit();
            this.SuspendLayout();
            //
            // pairButton
            //
            this.pairButton.Enabled = false;
            this.pairButton.Font = new System.Drawing.Font("MS UI Gothic", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.pairButton.Location = new System.Drawing.Point(186, 12);
            this.pairButton.Name = "pairButton";
            this.pairButton.Size = new System.Drawing.Size(96, 36);
            this.pairButton.TabIndex = 1;
            this.pairButton.Text = "ペアリング開始";
            this.pairButton.UseVisualStyleBackColor = true;
            this.pairButton.Click += new System.EventHandler(this.PairButton_Click);
            //
            // unpairButton
            //
            this.unpairButton.Enabled = false;
            this.unpairButton.Font = new System.Drawing.Font("MS UI Gothic", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.unpairButton.Location = new System.Drawing.Point(288, 12);
            this.unpairButton.Name = "unpairButton";
            this.unpairButton.Size = new System.Drawing.Size(96, 36);
            this.unpairButton.TabIndex = 2;
            this.unpairButton.Text = "ペアリング解除";
            this.unpairButton.UseVisualStyleBackColor = true;
            this.unpairButton.Click += new System.EventHandler(this.UnpairButton_Click);
            //
            // pairingInformation
            //
            this.pairingInformation.AutoSize = true;
            this.pairingInformation.Font = new System.Drawing.Font("MS UI Gothic", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.pairingInformation.Location = new System.Drawing.Point(13, 60);
            this.pairingInformation.Name = "pairingInformation";
            this.pairingInformation.Size = new System.Drawing.Size(56, 14);
            this.pairingInformation.TabIndex = 3;
            this.pairingInformation.Text = "message";
            //
            // sensorListView
            //
            this.sensorListView.AllowUserToAddRows = false;
            this.sensorListView.AllowUserToDeleteRows = false;
            this.sensorListView.AllowUserToResizeColumns = false;
            this.sensorListView.AllowUserToResizeRows = false;
            this.sensorListView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.sensorListView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.sensorListView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[]
            {
                this.modelName,
                this.serialNo,
                this.pairingStatus,
                this.comPortName,
            });
            this.sensorListView.Location = new System.Drawing.Point(12, 115);
            this.sensorListView.MultiSelect = false;
            this.sensorListView.Name = "sensorListView";
            this.sensorListView.ReadOnly = true;
            this.sensorListView.RowHeadersVisible = false;
            this.sensorListView.RowTemplate.Height = 21;
            this.sensorListView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.sensorListView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.sensorListView.Size = new System.Drawing.Size(372, 323);
            this.sensorListView.TabIndex = 5;
            this.sensorListView.SelectionChanged += new System.EventHandler(this.SensorListView_SelectionChanged);
            //
            // modelName
            //
            this.modelName.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.modelName.Frozen = true;
            this.modelName.HeaderText = "機種名";
            this.modelName.Name = "modelName";
            this.modelName.ReadOnly = true;
            this.modelName.Width = 84;
            //
            // serialNo
            //
            this.serialNo.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.serialNo.Frozen = true;
            this.serialNo.HeaderText = "シリアル番号";
            this.serialNo.Name = "serialNo";
            this.serialNo.ReadOnly = true;
            this.serialNo.Width = 96;
            //
            // pairingStatus
            //
            this.pairingStatus.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.pairingStatus.Frozen = true;
            this.pairingStatus.HeaderText = "接続状態";
            this.pairingStatus.Name = "pairingStatus";
            this.pairingStatus.ReadOnly = true;
            this.pairingStatus.Width = 84;
            //
            // comPortName
            //
            this.comPortName.HeaderText = "COMポート番号";
            this.comPortName.Name = "comPortName";
            this.comPortName.ReadOnly = true;
            //
            // errorMessage
            //
            this.errorMessage.AutoSize = true;
            this.errorMessage.Font = new System.Drawing.Font("MS UI Gothic", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.errorMessage.Location = new System.Drawing.Point(13, 89);
            this.errorMessage.Name = "errorMessage";
            this.errorMessage.Size = new System.Drawing.Size(63, 14);
            this.errorMessage.TabIndex = 4;
            this.errorMessage.Text = "message2";
            //
            // refreshButton
            //
            this.refreshButton.Font = new System.Drawing.Font("MS UI Gothic", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 128);
            this.refreshButton.Location = new System.Drawing.Point(12, 12);
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Size = new System.Drawing.Size(103, 36);
            this.refreshButton.TabIndex = 0;
            this.refreshButton.Text = "センサ一覧更新";
            this.refreshButton.UseVisualStyleBackColor = true;
            this.refreshButton.Click += new System.EventHandler(this.RefreshButton_Click);
            //
            // BluetoothPairing
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(400, 450);
            this.Controls.Add(this.sensorListView);
            this.Controls.Add(this.errorMessage);
            this.Controls.Add(this.pairingInformation);
            this.Controls.Add(this.unpairButton);
            this.Controls.Add(this.refreshButton);
            this.Controls.Add(this.pairButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "BluetoothPairing";
            this.Text = "Bluetoothペアリングツール";
            this.Activated += new System.EventHandler(this.BluetoothPairing_Activated);
            this.Deactivate += new System.EventHandler(this.BluetoothPairing_Deactivate);
            ((System.ComponentModel.ISupportInitialize)this.sensorListView).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button pairButton;
        private System.Windows.Forms.Button unpairButton;
        private System.Windows.Forms.Label pairingInformation;
        private System.Windows.Forms.DataGridView sensorListView;
        private System.Windows.Forms.DataGridViewTextBoxColumn modelName;
        private System.Windows.Forms.DataGridViewTextBoxColumn serialNo;
        private System.Windows.Forms.DataGridViewTextBoxColumn pairingStatus;
        private System.Windows.Forms.DataGridViewTextBoxColumn comPortName;
        private System.Windows.Forms.Label errorMessage;
        private System.Windows.Forms.Button refreshButton;
    }
}
