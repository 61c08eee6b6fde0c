/*
 * CredentialsModel is the serializable username and password pair that CredentialsManager stores
 * encrypted and returns decrypted. PublicCredentialModel pairs a wallet key and its WalletInfo
 * with a username only.
 */
using System;

namespace Core.Authentication
{

    /// <summary>
    /// Login credentials in plain text
    /// </summary>
    [Serializable]
    public class CredentialsModel
    {
        #region Methods
        /// <summary>
        /// True only when both Username and Password are non-null and non-empty.
        /// </summary>
        public bool HasCredentials()
        {
            return !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password);
        }
        #endregion

        #region Properties
        public String Username { get; set; }
        public String Password { get; set; }
        public string WalletLabel { get; set; }
        #endregion
    }

    public class PublicCredentialModel
    {
        public readonly string WalletKey;
        public readonly WalletInfo WalletInfo;

        public string Username { get; set; }

        public PublicCredentialModel(string walletKey, WalletInfo walletInfo, string username)
        {
            Username = username;
            WalletKey = walletKey;
            WalletInfo = walletInfo;
        }
    }
}
