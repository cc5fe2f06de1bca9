namespace evdaro.UserInterfaces
{
	public partial class CommunicationSettingsControl
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.lblLayer = new System.Windows.Forms.Label();
			this.tlpUdpReceive = new System.Windows.Forms.Panel();
			this.chkUdpReceiveAppendLineEndOnNewPacket = new System.Windows.Forms.CheckBox();
			this.txtUdpReceiveRemoteHost = new System.Windows.Forms.TextBox();
			this.lblUdpReceiveRemoteHost = new System.Windows.Forms.Label();
			this.txtUdpReceiveListeningPort = new System.Windows.Forms.TextBox();
			this.lblUdpReceiveListeningPort = new System.Windows.Forms.Label();
			this.lblTcpServerPort = new System.Windows.Forms.Label();
			this.txtTcpServerPort = new System.Windows.Forms.TextBox();
			this.txtTcpClientPort = new System.Windows.Forms.TextBox();
			this.lblTcpClientPort = new System.Windows.Forms.Label();
			this.txtUdpSendPort = new System.Windows.Forms.TextBox();
			this.tlpUdpSend = new System.Windows.Forms.Panel();
			this.lblUdpSendPort = new System.Windows.Forms.Label();
			this.txtUdpSendIP = new System.Windows.Forms.TextBox();
			this.lblUdpSendIP = new System.Windows.Forms.Label();
			this.tlpTcpServer = new System.Windows.Forms.Panel();
			this.lblTcpClientRemoteIP = new System.Windows.Forms.Label();
			this.comboBoxSerialPort = new System.Windows.Forms.ComboBox();
			this.comBoxLayer = new System.Windows.Forms.ComboBox();
			this.lblSerialPort = new System.Windows.Forms.Label();
			this.tlpSerial = new System.Windows.Forms.Panel();
			this.comboBoxHandshake = new System.Windows.Forms.ComboBox();
			this.lblHandshake = new System.Windows.Forms.Label();
			this.comboBoxBaudrate = new System.Windows.Forms.ComboBox();
			this.lblBaudrate = new System.Windows.Forms.Label();
			this.txtTcpClientRemoteIP = new System.Windows.Forms.TextBox();
			this.tlpTcpClient = new System.Windows.Forms.Panel();
			this.tlpBroadcastClient = new System.Windows.Forms.Panel();
			this.txtBroadcastClientReceiveSendPortUdp = new System.Windows.Forms.TextBox();
			this.lblBroadcastClientReceiveSendPortUdp = new System.Windows.Forms.Label();
			this.tlpBroadcastServer = new System.Windows.Forms.Panel();
			this.txtBroadcastServerSendPort = new System.Windows.Forms.TextBox();
			this.lblBroadcastServerSendPort = new System.Windows.Forms.Label();
			this.txtBroadcastServerSendPortUdp = new System.Windows.Forms.TextBox();
			this.lblBroadcastServerSendPortUdp = new System.Windows.Forms.Label();
			this.txtBroadcastServerPort = new System.Windows.Forms.TextBox();
			this.lblBroadcastServerPort = new System.Windows.Forms.Label();
			this.tlpUdpReceive.SuspendLayout();
			this.tlpUdpSend.SuspendLayout();
			this.tlpTcpServer.SuspendLayout();
			this.tlpSerial.SuspendLayout();
			this.tlpTcpClient.SuspendLayout();
			this.tlpBroadcastClient.SuspendLayout();
			this.tlpBroadcastServer.SuspendLayout();
			this.SuspendLayout();
			// 
			// lblLayer
			// 
			this.lblLayer.Location = new System.Drawing.Point(0, 0);
			this.lblLayer.Name = "lblLayer";
			this.lblLayer.Size = new System.Drawing.Size(100, 23);
			this.lblLayer.TabIndex = 28;
			this.lblLayer.Text = "Layer:";
			this.lblLayer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tlpUdpReceive
			// 
			this.tlpUdpReceive.Controls.Add(this.chkUdpReceiveAppendLineEndOnNewPacket);
			this.tlpUdpReceive.Controls.Add(this.txtUdpReceiveRemoteHost);
			this.tlpUdpReceive.Controls.Add(this.lblUdpReceiveRemoteHost);
			this.tlpUdpReceive.Controls.Add(this.txtUdpReceiveListeningPort);
			this.tlpUdpReceive.Controls.Add(this.lblUdpReceiveListeningPort);
			this.tlpUdpReceive.Location = new System.Drawing.Point(0, 24);
			this.tlpUdpReceive.Name = "tlpUdpReceive";
			this.tlpUdpReceive.Size = new System.Drawing.Size(240, 80);
			this.tlpUdpReceive.TabIndex = 36;
			// 
			// chkUdpReceiveAppendLineEndOnNewPacket
			// 
			this.chkUdpReceiveAppendLineEndOnNewPacket.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.chkUdpReceiveAppendLineEndOnNewPacket.Location = new System.Drawing.Point(-2, 55);
			this.chkUdpReceiveAppendLineEndOnNewPacket.Name = "chkUdpReceiveAppendLineEndOnNewPacket";
			this.chkUdpReceiveAppendLineEndOnNewPacket.Size = new System.Drawing.Size(240, 24);
			this.chkUdpReceiveAppendLineEndOnNewPacket.TabIndex = 27;
			this.chkUdpReceiveAppendLineEndOnNewPacket.Text = "Append line end on new packet";
			this.chkUdpReceiveAppendLineEndOnNewPacket.UseVisualStyleBackColor = true;
			this.chkUdpReceiveAppendLineEndOnNewPacket.CheckedChanged += new System.EventHandler(this.chkUdpReceiveAppendLineEndOnNewPacket_CheckedChanged);
			// 
			// txtUdpReceiveRemoteHost
			// 
			this.txtUdpReceiveRemoteHost.Location = new System.Drawing.Point(107, 32);
			this.txtUdpReceiveRemoteHost.Name = "txtUdpReceiveRemoteHost";
			this.txtUdpReceiveRemoteHost.Size = new System.Drawing.Size(132, 20);
			this.txtUdpReceiveRemoteHost.TabIndex = 34;
			this.txtUdpReceiveRemoteHost.Leave += new System.EventHandler(this.txtUdpReceiveRemoteHost_Leave);
			// 
			// lblUdpReceiveRemoteHost
			// 
			this.lblUdpReceiveRemoteHost.Location = new System.Drawing.Point(0, 32);
			this.lblUdpReceiveRemoteHost.Name = "lblUdpReceiveRemoteHost";
			this.lblUdpReceiveRemoteHost.Size = new System.Drawing.Size(100, 23);
			this.lblUdpReceiveRemoteHost.TabIndex = 33;
			this.lblUdpReceiveRemoteHost.Text = "Remote host only:";
			this.lblUdpReceiveRemoteHost.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtUdpReceiveListeningPort
			// 
			this.txtUdpReceiveListeningPort.Location = new System.Drawing.Point(179, 0);
			this.txtUdpReceiveListeningPort.Name = "txtUdpReceiveListeningPort";
			this.txtUdpReceiveListeningPort.Size = new System.Drawing.Size(60, 20);
			this.txtUdpReceiveListeningPort.TabIndex = 32;
			this.txtUdpReceiveListeningPort.Leave += new System.EventHandler(this.txtUdpReceiveListeningPort_Leave);
			// 
			// lblUdpReceiveListeningPort
			// 
			this.lblUdpReceiveListeningPort.Location = new System.Drawing.Point(0, 0);
			this.lblUdpReceiveListeningPort.Name = "lblUdpReceiveListeningPort";
			this.lblUdpReceiveListeningPort.Size = new System.Drawing.Size(100, 23);
			this.lblUdpReceiveListeningPort.TabIndex = 31;
			this.lblUdpReceiveListeningPort.Text = "Local port:";
			this.lblUdpReceiveListeningPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblTcpServerPort
			// 
			this.lblTcpServerPort.Location = new System.Drawing.Point(0, 0);
			this.lblTcpServerPort.Name = "lblTcpServerPort";
			this.lblTcpServerPort.Size = new System.Drawing.Size(100, 23);
			this.lblTcpServerPort.TabIndex = 31;
			this.lblTcpServerPort.Text = "Local port:";
			this.lblTcpServerPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtTcpServerPort
			// 
			this.txtTcpServerPort.Location = new System.Drawing.Point(171, 0);
			this.txtTcpServerPort.Name = "txtTcpServerPort";
			this.txtTcpServerPort.Size = new System.Drawing.Size(68, 20);
			this.txtTcpServerPort.TabIndex = 32;
			this.txtTcpServerPort.Leave += new System.EventHandler(this.txtTcpServerPort_Leave);
			// 
			// txtTcpClientPort
			// 
			this.txtTcpClientPort.Location = new System.Drawing.Point(179, 24);
			this.txtTcpClientPort.Name = "txtTcpClientPort";
			this.txtTcpClientPort.Size = new System.Drawing.Size(60, 20);
			this.txtTcpClientPort.TabIndex = 34;
			this.txtTcpClientPort.Leave += new System.EventHandler(this.txtTcpClientPort_Leave);
			// 
			// lblTcpClientPort
			// 
			this.lblTcpClientPort.Location = new System.Drawing.Point(0, 24);
			this.lblTcpClientPort.Name = "lblTcpClientPort";
			this.lblTcpClientPort.Size = new System.Drawing.Size(100, 23);
			this.lblTcpClientPort.TabIndex = 33;
			this.lblTcpClientPort.Text = "Port:";
			this.lblTcpClientPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtUdpSendPort
			// 
			this.txtUdpSendPort.Location = new System.Drawing.Point(99, 24);
			this.txtUdpSendPort.Name = "txtUdpSendPort";
			this.txtUdpSendPort.Size = new System.Drawing.Size(140, 20);
			this.txtUdpSendPort.TabIndex = 30;
			this.txtUdpSendPort.Leave += new System.EventHandler(this.txtUdpSendPort_Leave);
			// 
			// tlpUdpSend
			// 
			this.tlpUdpSend.Controls.Add(this.txtUdpSendPort);
			this.tlpUdpSend.Controls.Add(this.lblUdpSendPort);
			this.tlpUdpSend.Controls.Add(this.txtUdpSendIP);
			this.tlpUdpSend.Controls.Add(this.lblUdpSendIP);
			this.tlpUdpSend.Location = new System.Drawing.Point(0, 24);
			this.tlpUdpSend.Name = "tlpUdpSend";
			this.tlpUdpSend.Size = new System.Drawing.Size(240, 80);
			this.tlpUdpSend.TabIndex = 37;
			// 
			// lblUdpSendPort
			// 
			this.lblUdpSendPort.Location = new System.Drawing.Point(0, 24);
			this.lblUdpSendPort.Name = "lblUdpSendPort";
			this.lblUdpSendPort.Size = new System.Drawing.Size(100, 23);
			this.lblUdpSendPort.TabIndex = 29;
			this.lblUdpSendPort.Text = "Port:";
			this.lblUdpSendPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtUdpSendIP
			// 
			this.txtUdpSendIP.Location = new System.Drawing.Point(99, 0);
			this.txtUdpSendIP.Name = "txtUdpSendIP";
			this.txtUdpSendIP.Size = new System.Drawing.Size(140, 20);
			this.txtUdpSendIP.TabIndex = 28;
			this.txtUdpSendIP.Leave += new System.EventHandler(this.txtUdpSendIP_Leave);
			// 
			// lblUdpSendIP
			// 
			this.lblUdpSendIP.Location = new System.Drawing.Point(0, 0);
			this.lblUdpSendIP.Name = "lblUdpSendIP";
			this.lblUdpSendIP.Size = new System.Drawing.Size(100, 23);
			this.lblUdpSendIP.TabIndex = 27;
			this.lblUdpSendIP.Text = "Remote host:";
			this.lblUdpSendIP.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tlpTcpServer
			// 
			this.tlpTcpServer.Controls.Add(this.txtTcpServerPort);
			this.tlpTcpServer.Controls.Add(this.lblTcpServerPort);
			this.tlpTcpServer.Location = new System.Drawing.Point(0, 24);
			this.tlpTcpServer.Name = "tlpTcpServer";
			this.tlpTcpServer.Size = new System.Drawing.Size(240, 80);
			this.tlpTcpServer.TabIndex = 35;
			// 
			// lblTcpClientRemoteIP
			// 
			this.lblTcpClientRemoteIP.Location = new System.Drawing.Point(0, 0);
			this.lblTcpClientRemoteIP.Name = "lblTcpClientRemoteIP";
			this.lblTcpClientRemoteIP.Size = new System.Drawing.Size(100, 23);
			this.lblTcpClientRemoteIP.TabIndex = 31;
			this.lblTcpClientRemoteIP.Text = "Remote host:";
			this.lblTcpClientRemoteIP.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBoxSerialPort
			// 
			this.comboBoxSerialPort.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSerialPort.FormattingEnabled = true;
			this.comboBoxSerialPort.Location = new System.Drawing.Point(160, 0);
			this.comboBoxSerialPort.Name = "comboBoxSerialPort";
			this.comboBoxSerialPort.Size = new System.Drawing.Size(80, 21);
			this.comboBoxSerialPort.TabIndex = 22;
			this.comboBoxSerialPort.SelectedIndexChanged += new System.EventHandler(this.comboBoxSerialPort_SelectedIndexChanged);
			// 
			// comBoxLayer
			// 
			this.comBoxLayer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comBoxLayer.FormattingEnabled = true;
			this.comBoxLayer.Items.AddRange(new object[] {
			"Serial",
			"TCP Client",
			"TCP Server",
			"UDP Send",
			"UDP Receive",
			"Broadcast Server",
			"Broadcast Client"});
			this.comBoxLayer.Location = new System.Drawing.Point(56, 0);
			this.comBoxLayer.Name = "comBoxLayer";
			this.comBoxLayer.Size = new System.Drawing.Size(184, 21);
			this.comBoxLayer.TabIndex = 30;
			this.comBoxLayer.SelectedIndexChanged += new System.EventHandler(this.comBoxLayer_SelectedIndexChanged);
			// 
			// lblSerialPort
			// 
			this.lblSerialPort.Location = new System.Drawing.Point(0, 0);
			this.lblSerialPort.Name = "lblSerialPort";
			this.lblSerialPort.Size = new System.Drawing.Size(100, 23);
			this.lblSerialPort.TabIndex = 21;
			this.lblSerialPort.Text = "COM port:";
			this.lblSerialPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tlpSerial
			// 
			this.tlpSerial.Controls.Add(this.comboBoxSerialPort);
			this.tlpSerial.Controls.Add(this.lblSerialPort);
			this.tlpSerial.Controls.Add(this.comboBoxHandshake);
			this.tlpSerial.Controls.Add(this.lblHandshake);
			this.tlpSerial.Controls.Add(this.comboBoxBaudrate);
			this.tlpSerial.Controls.Add(this.lblBaudrate);
			this.tlpSerial.Location = new System.Drawing.Point(0, 24);
			this.tlpSerial.Name = "tlpSerial";
			this.tlpSerial.Size = new System.Drawing.Size(240, 80);
			this.tlpSerial.TabIndex = 32;
			// 
			// comboBoxHandshake
			// 
			this.comboBoxHandshake.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxHandshake.FormattingEnabled = true;
			this.comboBoxHandshake.Items.AddRange(new object[] {
			"None",
			"XOnXOff",
			"RequestToSend",
			"RequestToSendXOnXOff"});
			this.comboBoxHandshake.Location = new System.Drawing.Point(144, 56);
			this.comboBoxHandshake.Name = "comboBoxHandshake";
			this.comboBoxHandshake.Size = new System.Drawing.Size(96, 21);
			this.comboBoxHandshake.TabIndex = 20;
			this.comboBoxHandshake.SelectedIndexChanged += new System.EventHandler(this.comboBoxHandshake_SelectedIndexChanged);
			// 
			// lblHandshake
			// 
			this.lblHandshake.Location = new System.Drawing.Point(0, 56);
			this.lblHandshake.Name = "lblHandshake";
			this.lblHandshake.Size = new System.Drawing.Size(100, 23);
			this.lblHandshake.TabIndex = 19;
			this.lblHandshake.Text = "Handshake:";
			this.lblHandshake.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// comboBoxBaudrate
			// 
			this.comboBoxBaudrate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxBaudrate.FormattingEnabled = true;
			this.comboBoxBaudrate.Items.AddRange(new object[] {
			"2400",
			"4800",
			"9600",
			"19200",
			"38400"});
			this.comboBoxBaudrate.Location = new System.Drawing.Point(160, 24);
			this.comboBoxBaudrate.Name = "comboBoxBaudrate";
			this.comboBoxBaudrate.Size = new System.Drawing.Size(80, 21);
			this.comboBoxBaudrate.TabIndex = 18;
			this.comboBoxBaudrate.SelectedIndexChanged += new System.EventHandler(this.comboBoxBaudrate_SelectedIndexChanged);
			// 
			// lblBaudrate
			// 
			this.lblBaudrate.Location = new System.Drawing.Point(0, 24);
			this.lblBaudrate.Name = "lblBaudrate";
			this.lblBaudrate.Size = new System.Drawing.Size(100, 23);
			this.lblBaudrate.TabIndex = 18;
			this.lblBaudrate.Text = "Baudrate:";
			this.lblBaudrate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtTcpClientRemoteIP
			// 
			this.txtTcpClientRemoteIP.Location = new System.Drawing.Point(99, 0);
			this.txtTcpClientRemoteIP.Name = "txtTcpClientRemoteIP";
			this.txtTcpClientRemoteIP.Size = new System.Drawing.Size(140, 20);
			this.txtTcpClientRemoteIP.TabIndex = 32;
			this.txtTcpClientRemoteIP.Leave += new System.EventHandler(this.txtTcpClientRemoteIP_Leave);
			// 
			// tlpTcpClient
			// 
			this.tlpTcpClient.Controls.Add(this.txtTcpClientPort);
			this.tlpTcpClient.Controls.Add(this.lblTcpClientPort);
			this.tlpTcpClient.Controls.Add(this.txtTcpClientRemoteIP);
			this.tlpTcpClient.Controls.Add(this.lblTcpClientRemoteIP);
			this.tlpTcpClient.Location = new System.Drawing.Point(0, 24);
			this.tlpTcpClient.Name = "tlpTcpClient";
			this.tlpTcpClient.Size = new System.Drawing.Size(240, 80);
			this.tlpTcpClient.TabIndex = 34;
			// 
			// tlpBroadcastClient
			// 
			this.tlpBroadcastClient.Controls.Add(this.txtBroadcastClientReceiveSendPortUdp);
			this.tlpBroadcastClient.Controls.Add(this.lblBroadcastClientReceiveSendPortUdp);
			this.tlpBroadcastClient.Location = new System.Drawing.Point(0, 24);
			this.tlpBroadcastClient.Name = "tlpBroadcastClient";
			this.tlpBroadcastClient.Size = new System.Drawing.Size(240, 80);
			this.tlpBroadcastClient.TabIndex = 38;
			// 
			// txtBroadcastClientReceiveSendPortUdp
			// 
			this.txtBroadcastClientReceiveSendPortUdp.Location = new System.Drawing.Point(179, 0);
			this.txtBroadcastClientReceiveSendPortUdp.Name = "txtBroadcastClientReceiveSendPortUdp";
			this.txtBroadcastClientReceiveSendPortUdp.Size = new System.Drawing.Size(60, 20);
			this.txtBroadcastClientReceiveSendPortUdp.TabIndex = 34;
			this.txtBroadcastClientReceiveSendPortUdp.Leave += new System.EventHandler(this.txtBroadcastClientReceiveSendPortUdp_Leave);
			// 
			// lblBroadcastClientReceiveSendPortUdp
			// 
			this.lblBroadcastClientReceiveSendPortUdp.Location = new System.Drawing.Point(0, 0);
			this.lblBroadcastClientReceiveSendPortUdp.Name = "lblBroadcastClientReceiveSendPortUdp";
			this.lblBroadcastClientReceiveSendPortUdp.Size = new System.Drawing.Size(152, 23);
			this.lblBroadcastClientReceiveSendPortUdp.TabIndex = 33;
			this.lblBroadcastClientReceiveSendPortUdp.Text = "Broadcast UDP port:";
			this.lblBroadcastClientReceiveSendPortUdp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tlpBroadcastServer
			// 
			this.tlpBroadcastServer.Controls.Add(this.txtBroadcastServerSendPort);
			this.tlpBroadcastServer.Controls.Add(this.lblBroadcastServerSendPort);
			this.tlpBroadcastServer.Controls.Add(this.txtBroadcastServerSendPortUdp);
			this.tlpBroadcastServer.Controls.Add(this.lblBroadcastServerSendPortUdp);
			this.tlpBroadcastServer.Controls.Add(this.txtBroadcastServerPort);
			this.tlpBroadcastServer.Controls.Add(this.lblBroadcastServerPort);
			this.tlpBroadcastServer.Location = new System.Drawing.Point(0, 24);
			this.tlpBroadcastServer.Name = "tlpBroadcastServer";
			this.tlpBroadcastServer.Size = new System.Drawing.Size(240, 80);
			this.tlpBroadcastServer.TabIndex = 39;
			// 
			// txtBroadcastServerSendPort
			// 
			this.txtBroadcastServerSendPort.Location = new System.Drawing.Point(120, 24);
			this.txtBroadcastServerSendPort.Name = "txtBroadcastServerSendPort";
			this.txtBroadcastServerSendPort.Size = new System.Drawing.Size(120, 20);
			this.txtBroadcastServerSendPort.TabIndex = 36;
			this.txtBroadcastServerSendPort.Leave += new System.EventHandler(this.txtBroadcastServerSendPort_Leave);
			// 
			// lblBroadcastServerSendPort
			// 
			this.lblBroadcastServerSendPort.Location = new System.Drawing.Point(1, 24);
			this.lblBroadcastServerSendPort.Name = "lblBroadcastServerSendPort";
			this.lblBroadcastServerSendPort.Size = new System.Drawing.Size(100, 23);
			this.lblBroadcastServerSendPort.TabIndex = 35;
			this.lblBroadcastServerSendPort.Text = "Broadcast host:";
			this.lblBroadcastServerSendPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtBroadcastServerSendPortUdp
			// 
			this.txtBroadcastServerSendPortUdp.Location = new System.Drawing.Point(171, 48);
			this.txtBroadcastServerSendPortUdp.Name = "txtBroadcastServerSendPortUdp";
			this.txtBroadcastServerSendPortUdp.Size = new System.Drawing.Size(68, 20);
			this.txtBroadcastServerSendPortUdp.TabIndex = 34;
			this.txtBroadcastServerSendPortUdp.Leave += new System.EventHandler(this.txtBroadcastServerSendPortUdp_Leave);
			// 
			// lblBroadcastServerSendPortUdp
			// 
			this.lblBroadcastServerSendPortUdp.Location = new System.Drawing.Point(0, 48);
			this.lblBroadcastServerSendPortUdp.Name = "lblBroadcastServerSendPortUdp";
			this.lblBroadcastServerSendPortUdp.Size = new System.Drawing.Size(100, 23);
			this.lblBroadcastServerSendPortUdp.TabIndex = 33;
			this.lblBroadcastServerSendPortUdp.Text = "UDP port:";
			this.lblBroadcastServerSendPortUdp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// txtBroadcastServerPort
			// 
			this.txtBroadcastServerPort.Location = new System.Drawing.Point(171, 0);
			this.txtBroadcastServerPort.Name = "txtBroadcastServerPort";
			this.txtBroadcastServerPort.Size = new System.Drawing.Size(68, 20);
			this.txtBroadcastServerPort.TabIndex = 32;
			this.txtBroadcastServerPort.Leave += new System.EventHandler(this.txtBroadcastServerPort_Leave);
			// 
			// lblBroadcastServerPort
			// 
			this.lblBroadcastServerPort.Location = new System.Drawing.Point(0, 0);
			this.lblBroadcastServerPort.Name = "lblBroadcastServerPort";
			this.lblBroadcastServerPort.Size = new System.Drawing.Size(100, 23);
			this.lblBroadcastServerPort.TabIndex = 31;
			this.lblBroadcastServerPort.Text = "Local port:";
			this.lblBroadcastServerPort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// CommunicationSettingsControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.comBoxLayer);
			this.Controls.Add(this.lblLayer);
			this.Controls.Add(this.tlpBroadcastClient);
			this.Controls.Add(this.tlpTcpClient);
			this.Controls.Add(this.tlpUdpReceive);
			this.Controls.Add(this.tlpUdpSend);
			this.Controls.Add(this.tlpBroadcastServer);
			this.Controls.Add(this.tlpTcpServer);
			this.Controls.Add(this.tlpSerial);
			this.Name = "CommunicationSettingsControl";
			this.Size = new System.Drawing.Size(246, 142);
			this.tlpUdpReceive.ResumeLayout(false);
			this.tlpUdpReceive.PerformLayout();
			this.tlpUdpSend.ResumeLayout(false);
			this.tlpUdpSend.PerformLayout();
			this.tlpTcpServer.ResumeLayout(false);
			this.tlpTcpServer.PerformLayout();
			this.tlpSerial.ResumeLayout(false);
			this.tlpTcpClient.ResumeLayout(false);
			this.tlpTcpClient.PerformLayout();
			this.tlpBroadcastClient.ResumeLayout(false);
			this.tlpBroadcastClient.PerformLayout();
			this.tlpBroadcastServer.ResumeLayout(false);
			this.tlpBroadcastServer.PerformLayout();
			this.ResumeLayout(false);
		}

		private System.Windows.Forms.Label lblLayer;
		private System.Windows.Forms.Panel tlpUdpReceive;
		private System.Windows.Forms.CheckBox chkUdpReceiveAppendLineEndOnNewPacket;
		private System.Windows.Forms.TextBox txtUdpReceiveRemoteHost;
		private System.Windows.Forms.Label lblUdpReceiveRemoteHost;
		private System.Windows.Forms.TextBox txtUdpReceiveListeningPort;
		private System.Windows.Forms.Label lblUdpReceiveListeningPort;
		private System.Windows.Forms.Label lblTcpServerPort;
		private System.Windows.Forms.TextBox txtTcpServerPort;
		private System.Windows.Forms.TextBox txtTcpClientPort;
		private System.Windows.Forms.Label lblTcpClientPort;
		private System.Windows.Forms.TextBox txtUdpSendPort;
		private System.Windows.Forms.Panel tlpUdpSend;
		private System.Windows.Forms.Label lblUdpSendPort;
		private System.Windows.Forms.TextBox txtUdpSendIP;
		private System.Windows.Forms.Label lblUdpSendIP;
		private System.Windows.Forms.Panel tlpTcpServer;
		private System.Windows.Forms.Label lblTcpClientRemoteIP;
		private System.Windows.Forms.ComboBox comboBoxSerialPort;
		private System.Windows.Forms.ComboBox comBoxLayer;
		private System.Windows.Forms.Label lblSerialPort;
		private System.Windows.Forms.Panel tlpSerial;
		private System.Windows.Forms.ComboBox comboBoxHandshake;
		private System.Windows.Forms.Label lblHandshake;
		private System.Windows.Forms.ComboBox comboBoxBaudrate;
		private System.Windows.Forms.Label lblBaudrate;
		private System.Windows.Forms.TextBox txtTcpClientRemoteIP;
		private System.Windows.Forms.Panel tlpTcpClient;
		private System.Windows.Forms.Panel tlpBroadcastClient;
		private System.Windows.Forms.TextBox txtBroadcastClientReceiveSendPortUdp;
		private System.Windows.Forms.Label lblBroadcastClientReceiveSendPortUdp;
		private System.Windows.Forms.Panel tlpBroadcastServer;
		private System.Windows.Forms.TextBox txtBroadcastServerSendPortUdp;
		private System.Windows.Forms.Label lblBroadcastServerSendPortUdp;
		private System.Windows.Forms.TextBox txtBroadcastServerPort;
		private System.Windows.Forms.Label lblBroadcastServerPort;
		private System.Windows.Forms.TextBox txtBroadcastServerSendPort;
		private System.Windows.Forms.Label lblBroadcastServerSendPort;
	}
}
