/*
 * A Windows Forms dialog that shows the license state of one product, identified by the index in
 * _prod, and lets the user import a license file for it. Load picks one of two status paths from
 * mIsInitialUse: serverCheckLicense when it is true, serverLicenseUpdate otherwise, and the
 * refresh button reruns the same path. Both paths fill the list view and text boxes, hand bad
 * states to checkLicenseError, and check the connection count through remainingConns and
 * showCheck. Importing opens a file picker on a separate STA thread, which returns its path
 * through the static thefile field. The path then goes to openFileDialogOwn_FileOk or
 * openFileDialog1_FileOk, which run an external program and on success replace the shared A.aj.pj
 * or A.aj.pk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Timers;
using System.Security.Cryptography;
using System.Threading;

using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Security;
using System.Security.Principal;

using IntelliLock.Licensing;
using A;

namespace LicenseManagement
{
    /// <summary>
    /// Per-instance state is the product index _prod and the handler _ev. The parameterless
    /// constructor leaves _prod at 0 and _ev null, so every lookup then targets product 0.
    /// </summary>
    [IntelliLock.DialogBox]
    public class RegisterDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Only Dispose reads this field, and its null check skips disposal while nothing has been
        /// assigned to it.
        /// </summary>
        private System.ComponentModel.Container components = null;
        private Panel panel1;
        private Label label1;
        private Label labelInfo;
        private Button button5;
        private ListView listView1;
        private Label label7;
        private Button buttonGetFileTrialKey;
        private Label label4;
        private TextBox textBox4;
        private Panel panel2;
        private Panel panel3;
        private Button buttonCheckRegistration;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private Button buttonContSupport;
        private Label label2;
        private TextBox textBoxTrialCalls;
        private Button buttonRefreshLic;
        private LinkLabel linkLabelExport;
        private bool mIsInitialUse = false;                     //Used to determine if the dialog has been called when the customer has never used the software
        private string myLicenseInformation = "";               //Stores the current licensed information

        private TextBox textBoxMaxCalls;
        private Label labelMax;
        private Label label5;
        private Label label6;
        private Button buttonManage;
        /// <summary>
        /// Set by both status paths and shown in textBox4; buttonManage passes whatever value the
        /// last path run left here.
        /// </summary>
        private string mMachHashFromPartner = "";
		/// <summary>
		/// Appended to every logged message and passed to each per-product lookup, so it must be
		/// set before the first such call in a constructor.
		/// </summary>
		private int _prod = 0;
		/// <summary>
		/// Only the internal constructor assigns this; checkLicenseError passes it on to both
		/// A.aj.pq overloads.
		/// </summary>
		private A.ak _ev;
		
		/// <summary>
		/// Logs three messages around A.aj.pq with _prod still 0, then builds the controls and only
		/// then sets labelInfo, because labelInfo is created inside InitializeComponent.
		/// </summary>
		public RegisterDialog()
        {
			A.j.ach.ed(A.m.fb(0x2ae1) + _prod, (A.g)1);
			A.aj.pq(_prod);
			A.j.ach.ed(A.m.fb(0x2b18) + _prod, (A.g)1);
			A.j.ach.ed(A.m.fb(0x2b4f) + _prod, (A.g)1);

            InitializeComponent();
            this.labelInfo.Text = getErrStr();
        }

        /// <summary>
        /// ev and prod are stored first so that the logging and A.aj.pq calls below already see
        /// this product; updating decides which status path Load runs.
        /// </summary>
        internal RegisterDialog(string name, int prod, A.ak ev, bool updating = false)
        {
			_ev = ev;
			_prod = prod;

            A.j.ach.ed(A.m.fb(0x1bde) + _prod, (A.g)1);
            A.aj.pq(prod);
            A.j.ach.ed(A.m.fb(0x1c19) + _prod, (A.g)1);

            mIsInitialUse = updating;

            A.j.ach.ed(A.m.fb(0x1c54) + _prod, (A.g)1);
            InitializeComponent();
            this.labelInfo.Text = getErrStr();
        }
        
        /// <summary>
        /// Static, so it is shared by every instance; it is reset to "" before each pick, and an
        /// empty value after the picker thread ends means the user cancelled.
        /// </summary>
        private static string thefile = "";

        #region Properties

        /// <summary>
        /// Used in the title, the file filters and the message box captions.
        /// </summary>
        private string prodName
        {
            get { return A.au.wv(_prod); }
        }

        #endregion Properties


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Control names and captions all come from A.m.fb lookups. buttonContSupport and
        /// buttonManage are flat 10-pixel buttons whose ForeColor matches the control colour, and
        /// the form itself is a fixed, topmost tool window of 434 by 388 client pixels.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegisterDialog));
            this.panel1 = new Panel();
            this.label1 = new Label();
            this.labelInfo = new Label();
            this.button5 = new Button();
            this.listView1 = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.label7 = new Label();
            this.buttonGetFileTrialKey = new Button();
            this.label4 = new Label();
            this.textBox4 = new TextBox();
            this.panel2 = new Panel();
            this.panel3 = new Panel();
            this.buttonCheckRegistration = new Button();
            this.linkLabelExport = new LinkLabel();
            this.buttonContSupport = new Button();
            this.label2 = new Label();
            this.textBoxTrialCalls = new TextBox();
            this.textBoxMaxCalls = new TextBox();
            this.labelMax = new Label();
            this.label5 = new Label();
            this.label6 = new Label();
            this.buttonRefreshLic = new Button();
            this.buttonManage = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.panel1.Controls.Add(this.label1);
            this.panel1.Location = new Point(105, 8);
            this.panel1.Name = A.m.fb(0x2481);
            this.panel1.Size = new Size(232, 32);
            this.panel1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.BackColor = Color.Silver;
            this.label1.Font = new Font(A.m.fb(0x248e), 9.75F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.label1.Location = new Point(8, 8);
            this.label1.Name = A.m.fb(0x24b7);
            this.label1.Size = new Size(216, 16);
            this.label1.TabIndex = 0;
            this.label1.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // labelInfo
            // 
            this.labelInfo.BackColor = Color.White;
            this.labelInfo.Font = new Font(A.m.fb(0x248e), 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(238)));
            this.labelInfo.Location = new Point(12, 53);
            this.labelInfo.Name = A.m.fb(0x24ce);
            this.labelInfo.Size = new Size(412, 90);
            this.labelInfo.TabIndex = 1;
            // 
            // button5
            // 
            this.button5.BackColor = SystemColors.Control;
            this.button5.Location = new Point(342, 359);
            this.button5.Name = A.m.fb(0x24dd);
            this.button5.Size = new Size(80, 23);
            this.button5.TabIndex = 2;
            this.button5.Text = A.m.fb(0x1ad8);
            this.button5.UseVisualStyleBackColor = false;
            this.button5.Click += new System.EventHandler(this.button5_Click);
            // 
            // listView1
            // 
            this.listView1.Anchor = ((AnchorStyles)(((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right)));
            this.listView1.BorderStyle = BorderStyle.FixedSingle;
            this.listView1.Columns.AddRange(new ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listView1.Location = new Point(85, 235);
            this.listView1.Name = A.m.fb(0x24e8);
            this.listView1.Size = new Size(339, 71);
            this.listView1.TabIndex = 21;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = A.m.fb(0x24fb);
            this.columnHeader1.Width = 102;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = A.m.fb(0x24fe);
            this.columnHeader2.Width = 91;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new Point(-1, 244);
            this.label7.Name = A.m.fb(0x2501);
            this.label7.Size = new Size(65, 13);
            this.label7.TabIndex = 20;
            this.label7.Text = A.m.fb(0x250e);
            // 
            // buttonGetFileTrialKey
            // 
            this.buttonGetFileTrialKey.Location = new Point(85, 207);
            this.buttonGetFileTrialKey.Name = A.m.fb(0x2527);
            this.buttonGetFileTrialKey.Size = new Size(112, 23);
            this.buttonGetFileTrialKey.TabIndex = 19;
            this.buttonGetFileTrialKey.Text = A.m.fb(0x1a8d);
            this.buttonGetFileTrialKey.UseVisualStyleBackColor = true;
            this.buttonGetFileTrialKey.Click += new System.EventHandler(this.buttonGetFileTrialKey_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(-1, 185);
            this.label4.Name = A.m.fb(0x12d3);
            this.label4.Size = new Size(70, 13);
            this.label4.TabIndex = 18;
            this.label4.Text = A.m.fb(0x2544);
            // 
            // textBox4
            // 
            this.textBox4.Location = new Point(85, 182);
            this.textBox4.Name = A.m.fb(0x255d);
            this.textBox4.ReadOnly = true;
            this.textBox4.Size = new Size(339, 20);
            this.textBox4.TabIndex = 17;
            // 
            // panel2
            // 
            this.panel2.Location = new Point(12, 160);
            this.panel2.Name = A.m.fb(0x2568);
            this.panel2.Size = new Size(10, 10);
            this.panel2.TabIndex = 3;
            // 
            // panel3
            // 
            this.panel3.Location = new Point(364, 160);
            this.panel3.Name = A.m.fb(0x257f);
            this.panel3.Size = new Size(10, 10);
            this.panel3.TabIndex = 4;
            // 
            // buttonCheckRegistration
            // 
            this.buttonCheckRegistration.Location = new Point(257, 359);
            this.buttonCheckRegistration.Name = A.m.fb(0x2596);
            this.buttonCheckRegistration.Size = new Size(80, 23);
            this.buttonCheckRegistration.TabIndex = 25;
            this.buttonCheckRegistration.Text = A.m.fb(0x1b7c);
            this.buttonCheckRegistration.UseVisualStyleBackColor = true;
            this.buttonCheckRegistration.Click += new System.EventHandler(this.buttonCheckRegistration_Click);
            // 
            // linkLabelExport
            // 
            this.linkLabelExport.AutoSize = true;
            this.linkLabelExport.Location = new Point(3, 365);
            this.linkLabelExport.Name = A.m.fb(0x25a9);
            this.linkLabelExport.Size = new Size(128, 13);
            this.linkLabelExport.TabIndex = 26;
            this.linkLabelExport.TabStop = true;
            this.linkLabelExport.Text = A.m.fb(0x25be);
            this.linkLabelExport.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabelExport_LinkClicked);
            // 
            // buttonContSupport
            // 
            this.buttonContSupport.FlatStyle = FlatStyle.Flat;
            this.buttonContSupport.ForeColor = SystemColors.Control;
            this.buttonContSupport.Location = new Point(412, 146);
            this.buttonContSupport.Name = A.m.fb(0x25e9);
            this.buttonContSupport.Size = new Size(10, 11);
            this.buttonContSupport.TabIndex = 27;
            this.buttonContSupport.UseVisualStyleBackColor = true;
            this.buttonContSupport.Click += new System.EventHandler(this.buttonContSupport_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(-1, 317);
            this.label2.Name = A.m.fb(0x14f3);
            this.label2.Size = new Size(125, 13);
            this.label2.TabIndex = 28;
            this.label2.Text = A.m.fb(0x2622);
            // 
            // textBoxTrialCalls
            // 
            this.textBoxTrialCalls.Location = new Point(149, 311);
            this.textBoxTrialCalls.Name = A.m.fb(0x2653);
            this.textBoxTrialCalls.ReadOnly = true;
            this.textBoxTrialCalls.Size = new Size(103, 20);
            this.textBoxTrialCalls.TabIndex = 29;
            // 
            // textBoxMaxCalls
            // 
            this.textBoxMaxCalls.ForeColor = Color.Black;
            this.textBoxMaxCalls.Location = new Point(149, 337);
            this.textBoxMaxCalls.Name = A.m.fb(0x2685);
            this.textBoxMaxCalls.ReadOnly = true;
            this.textBoxMaxCalls.Size = new Size(103, 20);
            this.textBoxMaxCalls.TabIndex = 37;
            // 
            // labelMax
            // 
            this.labelMax.AutoSize = true;
            this.labelMax.Location = new Point(-1, 337);
            this.labelMax.Name = A.m.fb(0x26aa);
            this.labelMax.Size = new Size(140, 13);
            this.labelMax.TabIndex = 36;
            this.labelMax.Text = A.m.fb(0x26b7);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new Point(380, 315);
            this.label5.Name = A.m.fb(0x26ec);
            this.label5.Size = new Size(40, 13);
            this.label5.TabIndex = 39;
            this.label5.Text = A.m.fb(0x2705);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new Point(329, 315);
            this.label6.Name = A.m.fb(0x2714);
            this.label6.Size = new Size(45, 13);
            this.label6.TabIndex = 38;
            this.label6.Text = A.m.fb(0x1aea);
            // 
            // buttonRefreshLic
            // 
            this.buttonRefreshLic.Location = new Point(312, 208);
            this.buttonRefreshLic.Name = A.m.fb(0x2666);
            this.buttonRefreshLic.Size = new Size(112, 23);
            this.buttonRefreshLic.TabIndex = 30;
            this.buttonRefreshLic.Text = A.m.fb(0x189b);
            this.buttonRefreshLic.UseVisualStyleBackColor = true;
            this.buttonRefreshLic.Click += new System.EventHandler(this.buttonRefreshLic_Click);
            // 
            // buttonManage
            // 
            this.buttonManage.FlatStyle = FlatStyle.Flat;
            this.buttonManage.ForeColor = SystemColors.Control;
            this.buttonManage.Location = new Point(12, 146);
            this.buttonManage.Name = A.m.fb(0x2721);
            this.buttonManage.Size = new Size(10, 10);
            this.buttonManage.TabIndex = 40;
            this.buttonManage.TabStop = false;
            this.buttonManage.UseVisualStyleBackColor = true;
            this.buttonManage.Click += new System.EventHandler(this.buttonManage_Click);
            // 
            // RegisterDialog
            // 
            this.AutoScaleBaseSize = new Size(5, 13);
            this.BackColor = SystemColors.Control;
            this.ClientSize = new Size(434, 388);
            this.Controls.Add(this.buttonManage);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.textBoxMaxCalls);
            this.Controls.Add(this.labelMax);
            this.Controls.Add(this.buttonRefreshLic);
            this.Controls.Add(this.textBoxTrialCalls);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.buttonContSupport);
            this.Controls.Add(this.linkLabelExport);
            this.Controls.Add(this.buttonCheckRegistration);
            this.Controls.Add(this.listView1);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.buttonGetFileTrialKey);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.textBox4);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.labelInfo);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(A.m.fb(0x2453))));
            this.MaximizeBox = false;
            this.Name = A.m.fb(0x273e);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = A.m.fb(0x275b);
            this.TopMost = true;
            this.Load += new System.EventHandler(this.RegisterDialog_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion

        // Buttons

        private void button5_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Appends one two-column row per field of A.aj.pk.aec(), skipping keys with the prefix
        /// from A.m.fb(0x153f). It never clears the list, so callers clear it first to avoid
        /// duplicate rows.
        /// </summary>
        private void add2ListView()
        {
            //Add detailed license information to the list view

            //Grab the fields to add
            Dictionary<string, string> licFields = A.aj.pk.aec();

            //Iterate through the collection adding it to the list view
            foreach (string key in licFields.Keys)
            {
                if (!key.StartsWith(A.m.fb(0x153f)))
                {
                    ListViewItem theItem = this.listView1.Items.Add(new ListViewItem(new string[] { key, licFields[key] }));
                }
            }
        }

        /// <summary>
        /// Builds the suffix appended to every labelInfo message from two flags. With aey and aex
        /// both true it returns text 0x2782; with aey true and aex false, 0x27d5; with aey false
        /// and aex true, 0x2816; with both false, "".
        /// </summary>
        private string getErrStr()
        {
            string theErrString = "";
            if (A.au.aey(_prod))
            {
                if (A.au.aex(_prod))
                {
                    theErrString = A.m.fb(0x2782);
                }
                else
                {
                    theErrString = A.m.fb(0x27d5);
                }
            }
            else
            {
                if (A.au.aex(_prod))
                    theErrString = A.m.fb(0x2816);
            }

            return theErrString;
        }

        /// <summary>
        /// Writes three rows from A.aj.pj unconditionally, then a row for nr only when it is true
        /// and a row for nq only when it is non-zero. A.aj.pj must be non-null when this runs.
        /// </summary>
        private void addFilePack2ListView()
        {
            this.listView1.Items.Add(new ListViewItem(new string[] { A.au.us, A.aj.pj.ni.ToString() }));
            ListViewItem net = this.listView1.Items.Add(new ListViewItem(new string[] { A.au.uq, A.aj.pj.nm }));
            ListViewItem proc = this.listView1.Items.Add(new ListViewItem(new string[] { A.au.ur, A.aj.pj.nn }));

            if (A.aj.pj.nr)
            {
                this.listView1.Items.Add(new ListViewItem(new string[] { A.au.uu, A.aj.pj.nr.ToString() }));
            }

            if (A.aj.pj.nq != 0)
            {
                ListViewItem extender = this.listView1.Items.Add(new ListViewItem(new string[] { A.au.ut, A.aj.pj.nq.ToString() }));
            }
        }

        /// <summary>
        /// 9999 in maxProducts marks success: it becomes 0, the trial box shows text 0x1560 and the
        /// max box stays black. Otherwise, for example with 3 and 5, the trial box shows "3" and,
        /// since 3 &lt; 5, "5" is drawn in red. With 0 and 2 the trial box shows text 0x1560 and
        /// "2" is red.
        /// </summary>
        private void showCheck(int maxProducts, int maxCalls)
        {
			// If this is was a successful connection, remove the remaining conns
			bool success = (maxProducts == 9999);
			if (success) { maxProducts = 0; }
			
			// This should be the connections remaining
			if (maxProducts > 0) this.textBoxTrialCalls.Text = maxProducts.ToString();
			else this.textBoxTrialCalls.Text = A.m.fb(0x1560);

            // Either way, if the remaining conns is < the max, show it...
            if ( (!success) && (maxProducts < maxCalls) )
            {
                this.textBoxMaxCalls.ForeColor = Color.Red;
            }
            else
            {
                this.textBoxMaxCalls.ForeColor = Color.Black;
            }
            this.textBoxMaxCalls.Text = maxCalls.ToString();
        }

		/// <summary>
		/// A limit of zero or less from A.aj.pq() skips the connection attempt, shows
		/// showCheck(limit, 0) and returns true. The method returns false only when the attempt
		/// fails and A.z.lq yields a non-empty message. callers must start showConnDlg as false,
		/// since only that failure branch assigns it.
		/// </summary>
		private bool remainingConns(ref bool showConnDlg)
        {
            // get the max calls & check it
			int prodMaxCons = A.aj.pq();
            int maxUsesRemaining = 0;
			if (prodMaxCons > 0)
			{   
				// The connection is keyed by the current process's session id, so each Windows
				// session is counted separately.
				A.ae connResult = A.z.lp(Process.GetCurrentProcess().SessionId.ToString(), prodMaxCons, _prod);
	            string mysMessage = "";
				// A failed result with an empty message from A.z.lq still falls through to the
				// success branch below.
				if (connResult.ol != A.z.bk.SUCCEEDED)
				{
					mysMessage = A.z.lq(connResult, prodMaxCons, _prod);
				}
				if (!string.IsNullOrEmpty(mysMessage))
				{
					this.labelInfo.ForeColor = Color.Red;
					this.labelInfo.Text = mysMessage + getErrStr();
					maxUsesRemaining = connResult.om;
					showCheck(prodMaxCons, maxUsesRemaining);
					
					// NOT_TRIED leaves showConnDlg false, so callers keep the fields filled; any
					// other failure makes them blank the form.
					showConnDlg = (connResult.ol != A.z.bk.NOT_TRIED);
						
					return false;
				}
				else
				{
					maxUsesRemaining = connResult.om;
				}
			}
			
			showCheck(prodMaxCons, maxUsesRemaining);

			return true;
        }

        /// <summary>
        /// Returns at once when A.au.aey is true, which is the case serverCheckLicense and
        /// serverLicenseUpdate already exit on. Otherwise it re-runs A.aj.pq and sets labelInfo
        /// from the status that call leaves in A.aj.po. Statuses with no case, such as
        /// LICENSE_VALID, keep the old text but in red.
        /// </summary>
        private void checkLicenseError(bool showErrorDlg)
        {
            if (A.au.aey(_prod))
            {
                // there's an underlying problem w/the license
                // so we're going to ignore it      
                return;
            }

            // Shown here so the user can retry; the LICENSE_INVALID_OR_EXPIRED case hides it
            // again.
            this.buttonRefreshLic.Visible = true;

            if (A.au.aex(_prod))
            {
                A.aj.pq(true, showErrorDlg, _ev);
            }
            else
            {
                A.aj.pq(true, showErrorDlg, _prod, _ev);
            }

            this.labelInfo.ForeColor = Color.Red;

            // A.aj.po must be read after the A.aj.pq call above, because the callers decide
            // whether to continue from this same value.
            switch (A.aj.po)
            {
                case A.ah.MACHINE_CODE_WAS_CHANGED:
                    // the machine code has been changed,
                    // throw incorrect computer info dialog
                    A.al.qz(A.au.wj(A.z.lu(_prod), _prod),
                            A.au.xm(_prod), MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
                    break;

                case A.ah.LICENSE_INVALID_OR_EXPIRED:
                    // the license has expired
                    this.buttonRefreshLic.Visible = false;
                    this.labelInfo.Text = A.au.xe(_prod) + getErrStr();
                    break;

                case A.ah.LICENSE_CORRUPT:
                    //  the license has been corrupted,
                    //  or has been tampered with
                    this.labelInfo.Text = A.au.xd(_prod) + getErrStr();

                    DialogResult result = A.al.qz( A.au.wy(_prod),
                        A.au.xl(_prod), MessageBoxButtons.OK,
                         MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);

                    break;

                // Both statuses share the same message.
                case A.ah.PRODUCT_CODE_INCORRECT:
                case A.ah.MACHINE_CODE_NOT_SET:
                    this.labelInfo.Text = A.au.xc(_prod) + getErrStr();
                    break;

                // These reuse the corrupt-license text 0x0xd, without the extra message box.
                case A.ah.BAD_COMMUNICATION:
                case A.ah.COMM_ERROR:
                    labelInfo.Text = A.au.xd(_prod) + getErrStr();
                    break;
            }
        }

        /// <summary>
        /// Status path used when mIsInitialUse is true. It fills the machine hash and file-pack
        /// rows before any check, so they stay visible even when a later step returns early. The
        /// checks run in this order: underlying problem, license error, connection count, key
        /// validation, then the final message.
        /// </summary>
        private void serverCheckLicense(bool showErrorDlg)
        {
            buttonCheckRegistration.Show();

            listView1.Items.Clear();

            label5.Text = A.aj.pn;

            bool panic = A.aj.aej();

            buttonRefreshLic.Visible = false;

            /* save the current license info */
            myLicenseInformation = getLicenseInfo();

            // The hash input is A.aj.pn with every occurrence of text 0x1152 removed.
            mMachHashFromPartner = A.z.lt(A.z.lq(), _prod,
                A.aj.pn.Replace(A.m.fb(0x1152), ""));

            textBox4.Text = mMachHashFromPartner;

            addFilePack2ListView();      

            // The first panic check exits only when aey is true; any other panic state continues
            // to checkLicenseError below.
            if (panic)
            {
                if (A.au.aey(_prod))
                {
                    // there's an underlying problem w/the license
                    // so we're going to ignore it      
                    this.labelInfo.ForeColor = Color.Red;
                    this.labelInfo.Text = A.m.fb(0x2855) + getErrStr();
                    return;
                }
            }

            if (panic)
            {
                checkLicenseError(showErrorDlg);
                // Only a valid license or a changed machine code lets the check continue; every
                // other status ends the path with the message checkLicenseError set.
                if ((A.aj.po != A.ah.LICENSE_VALID)
                     && (A.aj.po != A.ah.MACHINE_CODE_WAS_CHANGED))
                {
                    return;
                }
            }

            bool showConnDlg = false;
            if (!remainingConns(ref showConnDlg))
            {
                // On a real connection failure the form is blanked and the check and refresh
                // buttons disabled, so no stale counts remain.
                if (showConnDlg)
                {
                    buttonCheckRegistration.Enabled = false;
                    listView1.Items.Clear();
                    buttonRefreshLic.Enabled = false;

                    this.textBoxMaxCalls.Text = "";
                    this.textBox4.Text = "";
                    this.textBoxTrialCalls.Text = "";
                }

                return;
            }

            string txtMessage = "";
            int decCode = 0;

            // A non-zero ni requires a key pair. A null pair shows text xj, and a failed
            // validation shows the message that call returned; both stop here.
            if (A.aj.pj.ni != 0)
            {
                A.af myKeyPair = A.z.lp(_prod, "");
                if (myKeyPair == null)
                {
                    labelInfo.Text = A.au.xj(_prod) + getErrStr();
                    return;
                }

                if (!A.z.lp(myKeyPair, ref txtMessage, _prod, ref A.aj.pj, ref decCode))
                {
                    labelInfo.Text = txtMessage + getErrStr();
                    return;
                }
            }

            // When nl is set, labelInfo shows the message from the validation call. Otherwise the
            // license is treated as good: the label turns black, support is enabled, and the trial
            // key button stays visible only when nj is true.
            if (A.aj.pj.nl)
            {
                A.af myKeyPair = A.z.lp(_prod, "");
                if (myKeyPair == null)
                {
                    labelInfo.Text = A.au.xj(_prod) + getErrStr();
                    return;
                }
                bool ok = A.z.lp(myKeyPair, A.aj.pj, ref txtMessage,
                                _prod, ref decCode, true);
                labelInfo.Text = txtMessage + getErrStr();
            }
            else
            {
                labelInfo.ForeColor = System.Drawing.Color.Black;
                buttonContSupport.Enabled = true;
                labelInfo.Text = A.m.fb(0x2884) + getErrStr();
                if (!A.aj.pj.nj)
                {
					buttonGetFileTrialKey.Hide();
                }
                buttonCheckRegistration.Hide();
            }
        }

        /// <summary>
        /// Returns "" while A.aj.pk is null, so callers can store the result without a null check.
        /// </summary>
        private string getLicenseInfo()
        {
            if (A.aj.pk == null)
                return "";

            return A.aj.pk.mj;
        }

        /// <summary>
        /// Status path used when mIsInitialUse is false. Unlike serverCheckLicense it picks panic
        /// from aek or aej depending on aex, saves the license text only after the first early
        /// exit, and lists license fields instead of file-pack rows.
        /// </summary>
        private void serverLicenseUpdate(bool showErrorDlg)
        {
            buttonCheckRegistration.Show();

            listView1.Items.Clear();

            label5.Text = A.aj.pn;

            bool panic = false;

            if (A.au.aex(_prod))
            {
                panic = A.aj.aek();
            }
            else
            {
                panic = A.aj.aej();
            }

            if (panic)
            {
                if (A.au.aey(_prod))
                {
                    // there's an underlying problem w/the license
                    // so we're going to ignore it      
                    this.labelInfo.ForeColor = Color.Red;
                    this.labelInfo.Text = A.m.fb(0x2855) + getErrStr();
                    return;
                }
            }

            buttonRefreshLic.Visible = false;

            /* save the current license info */
            myLicenseInformation = getLicenseInfo();
            if (A.au.aex(_prod))
            {
                // Under aex the license text itself stands in for the hash, so buttonManage and
                // textBox4 get that text.
                mMachHashFromPartner = myLicenseInformation;
            }
            else
            {
                mMachHashFromPartner = A.z.lt(A.z.lq(), _prod, A.aj.pn.Replace(A.m.fb(0x1152), ""));
            }
            textBox4.Text = myLicenseInformation;

            add2ListView();

            if (panic)
            {
                checkLicenseError(showErrorDlg);
                if ((A.aj.po != A.ah.LICENSE_VALID)
                     && (A.aj.po != A.ah.MACHINE_CODE_WAS_CHANGED))
                {
                    return;
                }
            }

            this.labelInfo.ForeColor = Color.Red;

            bool showConnDlg = false;
            bool manual = false;
            // Logged only when a license is loaded, since the message reads mt, ms and nf() from
            // A.aj.pk.
            if (A.aj.pk != null)
            {
                string log2 = A.m.fb(0x1573);
                log2 += A.aj.pk.mt.ToString() + A.m.fb(0x15d8) + A.aj.pk.ms;
                log2 += A.m.fb(0x15ef) + A.aj.pk.nf();

                A.j.ach.ed(log2 + A.m.fb(0x161a) + _prod, (A.g)1);
            }

            if (!remainingConns(ref showConnDlg))
            {
                if (showConnDlg)
                {
                    buttonCheckRegistration.Enabled = false;
                    listView1.Items.Clear();
                    buttonRefreshLic.Enabled = false;

                    this.textBoxMaxCalls.Text = "";
                    this.textBox4.Text = "";
                    this.textBoxTrialCalls.Text = "";
                }
                else
                {
                    // For a NOT_TRIED or silent failure the license text is put back in textBox4
                    // after remainingConns has run.
                    this.textBox4.Text = myLicenseInformation;
                }
                return;
            }            

            manual = false;
            // nf sets manual through its ref argument; a true ng then overrides it, forcing manual
            // false and replacing the label text.
            this.labelInfo.Text = A.aj.pk.nf(_prod, ref manual) + getErrStr();

            if (A.aj.pk.ng())
            {
                manual = false;
                this.labelInfo.Text = A.m.fb(0x28bb) + getErrStr();
            }

            // manual true gives the good-license view and keeps the license text in textBox4;
            // otherwise textBox4 is switched to mMachHashFromPartner.
            if (manual)
            {
                this.textBox4.Text = myLicenseInformation;
                labelInfo.ForeColor = System.Drawing.Color.Black;
                buttonContSupport.Enabled = true;
                labelInfo.Text = A.m.fb(0x2884) + getErrStr();
                if (!A.aj.pk.mt)
                {
					buttonGetFileTrialKey.Hide();
                }
                buttonCheckRegistration.Hide();
            }
            else
            {
                this.textBox4.Text = mMachHashFromPartner;
            }
        }

        /// <summary>
        /// Both paths run with showErrorDlg false at load; only the refresh button passes true.
        /// </summary>
        private void RegisterDialog_Load(object sender, System.EventArgs e)
        {
            this.Text = prodName + A.m.fb(0x1635);

            this.textBoxMaxCalls.BackColor = this.textBoxMaxCalls.BackColor;

            if (mIsInitialUse)
            {
                serverCheckLicense(false);
            }
            else
            {
                serverLicenseUpdate(false);
            }
        }
        
        /// <summary>
        /// Loads the license from fname and picks a message by its type. Only FLOATING, or
        /// WEB_BASED with nd set, runs the copy program. Every path ends with one message box and
        /// then closes the dialog.
        /// </summary>
        private void openFileDialog1_FileOk(string app, string fname)
        {
            System.Diagnostics.Process proc;

            string msg = "";
            A.ab myLic = A.aj.aei(fname, _prod);
            if (myLic != null)
            {
                if (myLic.ng())
                {
                    msg = A.m.fb(0x28e6);
                }
                else if ((myLic.mx == A.aa.bm.bt.FLOATING) || ((myLic.mx == A.aa.bm.bt.WEB_BASED) && (myLic.nd)))
                {
                    // copy the file
                    proc = new System.Diagnostics.Process();

                    // WaitForExit blocks the UI thread until the copy finishes, and ExitCode is
                    // read only after that.
                    proc.StartInfo.Arguments = A.m.fb(0x1740) + fname + A.m.fb(0x1743) + prodName;
                    proc.StartInfo.FileName = app + A.m.fb(0x1758);
                    proc.Start();
                    proc.WaitForExit();
                    if (proc.ExitCode == 0)
                    {
                        // On success the loaded license replaces A.aj.pk and the file pack is
                        // dropped, the reverse of what openFileDialogOwn_FileOk does on its
                        // success.
                        A.aj.pk = myLic;
                        this.listView1.Items.Clear();
						add2ListView();
                        msg = string.Format(A.m.fb(0x290f), prodName);
						A.z.lo = false;
						A.aj.pj = null;
                    }
                }
                else if (myLic.mx == A.aa.bm.bt.SINGLE_NODELOCK)
                {
                    msg = A.au.wi(_prod, A.m.fb(0x297c));
                }
                else if (myLic.mx == A.aa.bm.bt.NODE_NODELOCK)
                {
                    msg = A.m.fb(0x29a1);
                }
                else if (myLic.mx == A.aa.bm.bt.SERVER_NODELOCK)
                {
                    msg = A.m.fb(0x29ca);
                }
                else if (myLic.mx == A.aa.bm.bt.TOTAL_USE)
                {
                    msg = A.m.fb(0x29f7);
                }
                else
                {
                    msg = A.m.fb(0x2a1e);
                }
            }
            else
            {
                msg = A.m.fb(0x2a43);
            }
            DialogResult d = A.al.qz( msg, prodName, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);

            this.Close();
        }

        /// <summary>
        /// Handles files whose extension matches text 0x1733. A parse error or an UNKNOWN pack
        /// shows an error and leaves the dialog open. FLOATING and WEB_BASED run the copy program
        /// and close the dialog whatever its exit code. Other kinds show the classifier's message
        /// or the text from A.z.lp(lticket). Any exception is shown as an error box.
        /// </summary>
        private void openFileDialogOwn_FileOk(string app, string fname)
        {
            try
            {
                string msg = "";
                Dictionary<string, string> rawDict = A.z.lp(fname, ref msg);
                if (!string.IsNullOrEmpty(msg))
                {
                    DialogResult d = A.al.qz(msg, prodName,
                        MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return;
                }
                A.ac filePack = A.z.adz(rawDict, ref msg);
                if (filePack.nv == A.ac.bn.UNKNOWN)
                {
                    DialogResult d = A.al.qz(msg, prodName,
                                            MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
                    return;
                }
                A.ac.bn lticket = A.z.adw(filePack, ref msg, _prod);
                if ((lticket == A.ac.bn.FLOATING) || (lticket == A.ac.bn.WEB_BASED))
                {
                    // copy file
                    System.Diagnostics.Process proc = new System.Diagnostics.Process();
                    // The arguments use separator text 0x1779 here rather than 0x1743, so this
                    // copy is invoked differently from the one in openFileDialog1_FileOk.
                    proc.StartInfo.Arguments = A.m.fb(0x1740) + fname + A.m.fb(0x1779) + prodName;
                    proc.StartInfo.FileName = app + A.m.fb(0x1758);
                    bool ok = proc.Start();

                    proc.WaitForExit();
                    if (proc.ExitCode == 0)
                    {
                        DialogResult d2 = A.al.qz(string.Format(A.m.fb(0x290f), prodName),
                           prodName, MessageBoxButtons.OK, MessageBoxIcon.None, MessageBoxDefaultButton.Button1);

                        this.listView1.Items.Clear();
                        // The new pack becomes A.aj.pj and A.z.lo is set to true, so later checks
                        // see the file pack rather than a license.
                        A.aj.pj = filePack;
                        addFilePack2ListView();
                        A.z.lo = true;
                    }

                    this.Close();
                    return;
                }

                if (string.IsNullOrEmpty(msg))
                {
                    msg = A.z.lp(lticket);
                }

                DialogResult d3 = A.al.qz(msg, prodName,
                    MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
            catch (Exception ex)
            {
                DialogResult dr5 = A.al.qz(ex.Message, prodName,
                                       MessageBoxButtons.OK,
                                       MessageBoxIcon.Error, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Runs on the worker thread started by importLicenseKey; it writes thefile only when the
        /// user confirms a file.
        /// </summary>
        private void getyLic(object handle)
        {
			A.au.ww(_prod);
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            string sp = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            openFileDialog1.InitialDirectory = sp;
            openFileDialog1.Filter = string.Format(A.m.fb(0x168d), prodName);
            // Wrapping the raw form handle lets the picker be owned by the form without touching
            // the Form object from this thread.
            WindowWrapper win = new WindowWrapper((IntPtr)(handle));
            if (openFileDialog1.ShowDialog(win) == DialogResult.OK)
            {
                thefile = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// Same as getyLic except for the filter text 0x16f0; refreshLicenseKey is its only caller.
        /// </summary>
        private void getTrialLic(object handle)
        {
            string app = A.au.ww(_prod);
            OpenFileDialog openFileDialog1 = new OpenFileDialog();
            string sp = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            openFileDialog1.InitialDirectory = sp;
            openFileDialog1.Filter = string.Format(A.m.fb(0x16f0), prodName);
            WindowWrapper win = new WindowWrapper((IntPtr)(handle));
            if (openFileDialog1.ShowDialog(win) == DialogResult.OK)
            {
                thefile = openFileDialog1.FileName;
            }
        }

        /// <summary>
        /// OpenFileDialog needs an STA thread, so it gets its own. The caller blocks in Join until
        /// the picker closes, so thefile holds its final value when it is read below.
        /// </summary>
        private void importLicenseKey()
        {
            thefile = "";
            Thread t = new Thread(new ParameterizedThreadStart(getyLic));
            t.SetApartmentState(ApartmentState.STA);
            t.Start(this.Handle);
            while (!t.IsAlive)
            {
                Thread.Sleep(100);
            }
            t.Join();

            string myapp = A.au.ww(_prod);
            if (!string.IsNullOrEmpty(thefile))
            {
                // The extension is upper-cased before the comparison, so case does not matter in
                // the file name.
                if (Path.GetExtension(thefile).ToUpper().Equals(A.m.fb(0x1733)))
                {
                    openFileDialogOwn_FileOk(myapp, thefile);
                    return;
                }

                openFileDialog1_FileOk(myapp, thefile);
            }
        }

        /// <summary>
        /// Like importLicenseKey, but it uses the trial filter and sends every chosen file to
        /// openFileDialog1_FileOk.
        /// </summary>
        private void refreshLicenseKey()
        {
            thefile = "";
            Thread t = new System.Threading.Thread(new ParameterizedThreadStart(getTrialLic));
            t.SetApartmentState(ApartmentState.STA);
            t.Start(this.Handle);
            while (!t.IsAlive)
            {
                Thread.Sleep(100);
            }
            t.Join();

            string myapp = A.au.ww(_prod);
            if (!string.IsNullOrEmpty(thefile))
            {
                openFileDialog1_FileOk(myapp, thefile);
            }
        }

        /// <summary>
        /// Under aex the trial picker is used; otherwise the general import, which can route by
        /// extension.
        /// </summary>
        private void buttonGetFileTrialKey_Click(object sender, System.EventArgs e)
        {
            if (A.au.aex(_prod))
            {
                refreshLicenseKey();
            }
            else
            {
                importLicenseKey();
            }
        }

        /// <summary>
        /// Process.Start runs on a new thread so the form stays responsive; emailLicenseBack
        /// ignores any failure.
        /// </summary>
        private void linkLabelExport_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            Thread newThread = new Thread(emailLicenseBack);
            newThread.Start();
        }

        private void buttonCheckRegistration_Click(object sender, System.EventArgs e)
        {
            Thread newThread = new Thread(viewUpdate);
            newThread.Start();
        }

        /// <summary>
        /// Opens the target from A.aj.aeh(_prod); any exception from Process.Start is swallowed, so
        /// nothing is shown if it fails.
        /// </summary>
        private void viewUpdate()
        {
            try
            {
                Process myProcess = Process.Start(A.aj.aeh(_prod));
            }
            catch (Exception)
            { }
        }

        private void emailLicenseBack()
        {
            try
            {
                Process myProcess = Process.Start(A.m.fb(0x178a));
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// When A.an.rl() is true it opens the A.y dialog modally for this product; otherwise it
        /// shows warning text 0x2a78.
        /// </summary>
        private void buttonContSupport_Click(object sender, System.EventArgs e)
        {
            if (A.an.rl())
            {
                A.y myUnique = new A.y(_prod, prodName);
                DialogResult result = myUnique.ShowDialog();
            }
            else
            {
                DialogResult d = A.al.qz(A.m.fb(0x2a78), prodName, MessageBoxButtons.OK,
                    MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Logs the mode, then reruns the Load path with showErrorDlg true, which checkLicenseError
        /// passes on to A.aj.pq.
        /// </summary>
        private void buttonRefreshLic_Click(object sender, System.EventArgs e)
        {
            A.j.ach.ed(A.m.fb(0x1650) + mIsInitialUse.ToString(), (A.g)1);
            if (mIsInitialUse)
            {
                serverCheckLicense(true);
            }
            else
            {
                serverLicenseUpdate(true);
            }
        }

        private void buttonManage_Click(object sender, System.EventArgs e)
        {
            // Does nothing under aex; otherwise it passes the hash and license text that the last
            // status path stored.
            if (!A.au.aex(_prod))
            {
                A.w myTerms = new A.w(mMachHashFromPartner, myLicenseInformation, _prod);
                DialogResult result = myTerms.ShowDialog();
            }
        }

        /// <summary>
        /// Minimal IWin32Window around a raw handle, so ShowDialog on the picker thread can name
        /// the form as owner.
        /// </summary>
        private class WindowWrapper : System.Windows.Forms.IWin32Window
        {
            private IntPtr handle;
            public WindowWrapper(IntPtr ip) { handle = ip; }
            public IntPtr Handle { get { return handle; } }
        }
    }
}
