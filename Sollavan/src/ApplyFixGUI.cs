/*
 * Runs the dialog in which the user types a fix code and hands it to ApplicationLogic.ApplyFix,
 * then follows the fix through the controller's FixActionEvent. Apply is enabled only while
 * CommonHelper accepts the code. A Started event locks the inputs and sets _fixing, which blocks
 * closing. A Finished event turns Apply into "Done", whose next click closes the form. Events may
 * arrive on any thread, so every control change goes through Invoke-based helpers. Closing while
 * idle resets both flags and the text boxes, so the next showing starts clean.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using APICommon.Common;
using Core;

namespace Sollavan
{
  [SuppressMessage("ReSharper", "RedundantNameQualifier")]
  [SuppressMessage("ReSharper", "RedundantDelegateCreation")]
  public class ApplyFixGUI : Form
  {

    /// <summary>
    /// Each delegate matches the signature of its helper, so the helper can pass itself to Invoke.
    /// </summary>
    private delegate void UpdateApplyButtonStateCallback(bool enabled, string text);
    private delegate void UpdateCancelButtonStateCallback(bool enabled, string text);
    private delegate void UpdateFixCodeTextboxStateCallback(bool enabled);
    private delegate void AddMessageToConsoleCallback(string message);

    private readonly ApplicationLogic _applicationController;
    /// <summary>
    /// Set by Finished and cleared only by SetupUI; while it is set, Apply and Cancel both close
    /// the form.
    /// </summary>
    private bool _fixDone;
    /// <summary>
    /// True from Started until Finished; while it is set, FormClosing cancels every close.
    /// </summary>
    private bool _fixing;

    public ApplyFixGUI( ApplicationLogic applicationController )
    {
      _applicationController = applicationController;

      InitializeComponent();

      _applicationController.FixActionEvent += HandleFixActionEvent;
    }

    private void ApplyFixGUIFormClosing( object sender, FormClosingEventArgs e )
    {
      // This blocks every close, including the title-bar button, while a fix is running.
      e.Cancel = _fixing;

      if (!_fixing)
      {
        // The reset runs only when the close goes ahead, so a cancelled close keeps the fix's
        // progress on screen.
        SetupUI();
      }
    }

    private void SetupUI()
    {
      _fixDone = false;
      _fixing = false;

      // "Apply" replaces a "Fixing.." or "Done" caption left by the last fix. Apply starts
      // disabled until a valid code is typed.
      UpdateApplyButtonState(false, "Apply");
      // A null text leaves the caption as it is, because the helpers only assign non-empty text.
      UpdateCancelButtonState(true, null);
      UpdateFixCodeTextboxState(true);

      FixCodeTextBox.Clear();
      ProgressTextBox.Clear();
      FixCodeTextBox.Focus();
    }

    private void CancelButtonClick( object sender, EventArgs e )
    {
      if (!_fixing || _fixDone)
      {
        Close();
      }
      else
      {
        GUIHelper.ShowMessage("Fixing", "Please wait for the fix to finish", MessageType.Information, MessageButtons.Ok);
      }
    }

    private void ApplyButtonClick( object sender, EventArgs e )
    {
      // Apply has two roles: it starts a fix when idle, and it closes the form once the fix is
      // done and the button reads "Done".
      if (!_fixing && !_fixDone)
      {
        _applicationController.ApplyFix(FixCodeTextBox.Text);
      }
      else
      {
        Close();
      }
    }

    private void FixCodeTextBoxTextChanged( object sender, EventArgs e )
    {
      // Each edit re-checks the code, so Apply is enabled only while the current text passes
      // CommonHelper's check.
      ApplyButton.Enabled = CommonHelper.ApplicationFixCodeValid(FixCodeTextBox.Text);
    }

    private void FixCodeTextBoxKeyPress( object sender, KeyPressEventArgs e )
    {
      // Enter ('\r') acts like clicking Apply, but only for a valid code. The null sender and args
      // are fine because ApplyButtonClick does not read them.
      if (e.KeyChar.Equals('\r') && CommonHelper.ApplicationFixCodeValid(FixCodeTextBox.Text))
      {
        ApplyButtonClick(null, null);
      }
    }

    /// <summary>
    /// This may be raised off the UI thread, so every control change goes through the Invoke-based
    /// helpers. Codes other than Started and Finished only append their message.
    /// </summary>
    private void HandleFixActionEvent( FixActionCode code, string message )
    {
      if (code.Equals(FixActionCode.Started))
      {
        UpdateApplyButtonState(false, "Fixing..");
        UpdateCancelButtonState(false, null);
        UpdateFixCodeTextboxState(false);

        _fixing = true;
      }

      // Apply is re-enabled as "Done", but the code box stays disabled until SetupUI runs on
      // close.
      if (code.Equals(FixActionCode.Finished))
      {
        UpdateApplyButtonState(true, "Done");

        _fixDone = true;
        _fixing = false;
      }

      // Every code's message is appended, including Started and Finished.
      AddMessageToConsole(message);
    }

    private void UpdateApplyButtonState( bool enabled, string text )
    {
      // When called off the UI thread, Invoke runs this same method synchronously on the UI thread
      // and takes the else branch.
      if (InvokeRequired)
      {
        var d = new UpdateApplyButtonStateCallback(UpdateApplyButtonState);
        Invoke(d, enabled, text);
      }
      else
      {
        if (!string.IsNullOrEmpty(text))
        {
          ApplyButton.Text = text;
        }
        ApplyButton.Enabled = enabled;
      }
    }

    private void UpdateCancelButtonState( bool enabled, string text )
    {
      if (InvokeRequired)
      {
        var d = new UpdateCancelButtonStateCallback(UpdateCancelButtonState);
        Invoke(d, enabled, text);
      }
      else
      {
        if (!string.IsNullOrEmpty(text))
        {
          CancelFixButton.Text = text;
        }
        CancelFixButton.Enabled = enabled;
      }
    }

    private void UpdateFixCodeTextboxState( bool enabled )
    {
      if (InvokeRequired)
      {
        var d = new UpdateFixCodeTextboxStateCallback(UpdateFixCodeTextboxState);
        Invoke(d, enabled);
      }
      else
      {
        FixCodeTextBox.Enabled = enabled;
      }
    }

    private void AddMessageToConsole( string message )
    {
      if (InvokeRequired)
      {
        var d = new AddMessageToConsoleCallback(AddMessageToConsole);
        Invoke(d, message);
      }
      else
      {
        // Empty messages are skipped. AppendText adds no separator, so each message has to carry
        // its own line breaks.
        if (!string.IsNullOrEmpty(message))
        {
          ProgressTextBox.AppendText(message);
        }
      }
    }

    protected override void Dispose( bool disposing )
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    private IContainer components;
    private TableLayoutPanel tableLayoutPanel1;
    private Button ApplyButton;
    private Button CancelFixButton;
    private Label label1;
    private TextBox FixCodeTextBox;
    private TextBox ProgressTextBox;

    private void InitializeComponent()
    {
      this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
      this.ApplyButton = new System.Windows.Forms.Button();
      this.CancelFixButton = new System.Windows.Forms.Button();
      this.label1 = new System.Windows.Forms.Label();
      this.FixCodeTextBox = new System.Windows.Forms.TextBox();
      this.ProgressTextBox = new System.Windows.Forms.TextBox();
      this.tableLayoutPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // tableLayoutPanel1
      // 
      this.tableLayoutPanel1.ColumnCount = 2;
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 100F));
      this.tableLayoutPanel1.Controls.Add(this.ApplyButton, 1, 4);
      this.tableLayoutPanel1.Controls.Add(this.CancelFixButton, 0, 4);
      this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
      this.tableLayoutPanel1.Controls.Add(this.FixCodeTextBox, 0, 1);
      this.tableLayoutPanel1.Controls.Add(this.ProgressTextBox, 0, 3);
      this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
      this.tableLayoutPanel1.Name = "tableLayoutPanel1";
      this.tableLayoutPanel1.RowCount = 5;
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 50F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
      this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 30F));
      this.tableLayoutPanel1.Size = new System.Drawing.Size(284, 262);
      this.tableLayoutPanel1.TabIndex = 0;
      // 
      // ApplyButton
      // 
      this.ApplyButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.ApplyButton.Enabled = false;
      this.ApplyButton.Location = new System.Drawing.Point(206, 235);
      this.ApplyButton.Name = "ApplyButton";
      this.ApplyButton.Size = new System.Drawing.Size(75, 23);
      this.ApplyButton.TabIndex = 0;
      this.ApplyButton.Text = "Apply";
      this.ApplyButton.UseVisualStyleBackColor = true;
      this.ApplyButton.Click += new System.EventHandler(this.ApplyButtonClick);
      // 
      // CancelFixButton
      // 
      this.CancelFixButton.Anchor = System.Windows.Forms.AnchorStyles.Right;
      this.CancelFixButton.Location = new System.Drawing.Point(106, 235);
      this.CancelFixButton.Name = "CancelFixButton";
      this.CancelFixButton.Size = new System.Drawing.Size(75, 23);
      this.CancelFixButton.TabIndex = 1;
      this.CancelFixButton.Text = "Cancel";
      this.CancelFixButton.UseVisualStyleBackColor = true;
      this.CancelFixButton.Click += new System.EventHandler(this.CancelButtonClick);
      // 
      // label1
      // 
      this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label1.AutoSize = true;
      this.label1.Location = new System.Drawing.Point(3, 17);
      this.label1.Name = "label1";
      this.label1.Size = new System.Drawing.Size(32, 13);
      this.label1.TabIndex = 2;
      this.label1.Text = "Code";
      // 
      // FixCodeTextBox
      // 
      this.FixCodeTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
      this.tableLayoutPanel1.SetColumnSpan(this.FixCodeTextBox, 2);
      this.FixCodeTextBox.Location = new System.Drawing.Point(3, 45);
      this.FixCodeTextBox.Name = "FixCodeTextBox";
      this.FixCodeTextBox.Size = new System.Drawing.Size(278, 20);
      this.FixCodeTextBox.TabIndex = 4;
      this.FixCodeTextBox.TextChanged += new System.EventHandler(this.FixCodeTextBoxTextChanged);
      this.FixCodeTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.FixCodeTextBoxKeyPress);
      // 
      // ProgressTextBox
      // 
      this.ProgressTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
      this.tableLayoutPanel1.SetColumnSpan(this.ProgressTextBox, 2);
      this.ProgressTextBox.Cursor = System.Windows.Forms.Cursors.Default;
      this.ProgressTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
      this.ProgressTextBox.Location = new System.Drawing.Point(3, 93);
      this.ProgressTextBox.Multiline = true;
      this.ProgressTextBox.Name = "ProgressTextBox";
      this.ProgressTextBox.ReadOnly = true;
      this.ProgressTextBox.Size = new System.Drawing.Size(278, 136);
      this.ProgressTextBox.TabIndex = 5;
      // 
      // ApplyFixGUI
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(284, 262);
      this.Controls.Add(this.tableLayoutPanel1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.Name = "ApplyFixGUI";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "Apply Fix";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ApplyFixGUIFormClosing);
      this.tableLayoutPanel1.ResumeLayout(false);
      this.tableLayoutPanel1.PerformLayout();
      this.ResumeLayout(false);
    }

    #endregion
  }
}
