/*
 * Asks for a sync target address, prefilled with the last one. Ok or Enter commits only while
 * IsTargetValid accepts the text, copying it to TargetAddress before closing, and Cancel closes
 * without setting it.
 */
using System;
using System.Windows.Forms;
using System.Net;

namespace Sollavan
{
  public partial class SyncNetworkDestinationDialog : Form
  {
    public string TargetAddress
    {
      get { return _targetAddress; }
    }

    /// <summary>
    /// Empty unless CommitTarget runs, so callers see an empty string after Cancel.
    /// </summary>
    private string _targetAddress = "";

    public SyncNetworkDestinationDialog(string lastTarget)
    {
      InitializeComponent();
      if (!String.IsNullOrEmpty(lastTarget))
      {
        // Setting Text raises TextChanged, which enables the initially disabled Ok button if the
        // previous target is valid.
        TargetAddressInput.Text = lastTarget;
      }
    }

    private void CancelTargetButtonClick(object sender, EventArgs e)
    {
      Close();
    }

    private void OkButtonClick(object sender, EventArgs e)
    {
      CommitTarget();
    }

    private void CommitTarget()
    {
      _targetAddress = TargetAddressInput.Text;
      Close();
    }

    private void TargetAddressInputTextChanged(object sender, EventArgs e)
    {
      OkButton.Enabled = IsTargetValid(TargetAddressInput.Text);
    }

    static private bool IsTargetValid(string target)
    {
      if (target.Split('.').Length == 4)
      {
        IPAddress address;
        if (IPAddress.TryParse(target, out address))
        {
          switch (address.AddressFamily)
          {                   
            case System.Net.Sockets.AddressFamily.InterNetwork:                    
              return true;
            case System.Net.Sockets.AddressFamily.InterNetworkV6:              
              return true;
          }
        }
      }
      return false;
    }

    private void TargetAddressInputKeyPress(object sender, KeyPressEventArgs e)
    {
      if (e.KeyChar == '\r' && IsTargetValid(TargetAddressInput.Text))
        CommitTarget();
    }
  }
}
