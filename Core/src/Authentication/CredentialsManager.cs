/*
 * Keeps an in-memory wallet of credentials keyed by wallet key, with username and password held
 * encrypted under a fixed phrase and persisted through a DataAccessManager. Initialise must run
 * first to attach the data manager and load the saved wallet; until then the wallet starts empty
 * and changes are not saved. GetCredentials hands out a decrypted clone, while UpdateCredentials
 * and RemoveCredentials change the wallet and save it straight away. A separate static table
 * supplies a display label and description per key.
 */
using APICommon;
using APICommon.Common;
using System.Collections.Generic;

namespace Core.Authentication
{
    internal static class CredentialsManager
    {
        #region Fields
        private static readonly log4net.ILog LogWriter = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private static DataAccessManager _dataAccessManager = null;

        /// <summary>
        /// Display text keyed by wallet key, independent of which credentials are stored; it holds
        /// a single entry.
        /// </summary>
        private static Dictionary<string, WalletInfo> _walletInfo = new Dictionary<string, WalletInfo> 
        {
            { 
                "SoundeoWeb", 
                new WalletInfo(
                    "Soundeo Website", 
                    "Some tracks on the Soundeo Website are only available when logged in. Optionally, you can use your credentials to gain access to them all. You may need to wait a few minutes after a failed authentication attempt even when the credentials have been corrected.")
            }
        };
        #endregion

        #region Initialisation
        internal static void Initialise(DataAccessManager dataAccessManager)
        {
            _dataAccessManager = dataAccessManager;

            // Replaces the wallet field with the loaded one, so entries added before Initialise
            // are discarded.
            LoadWallet();
        }
        #endregion


        internal static CredentialsModel GetCredentials(string walletKey)
        {
            if (_wallet.ContainsKey(walletKey))
            {
                // Cloning keeps the decryption below from overwriting the encrypted values still
                // held in _wallet.
                CredentialsModel credentialsModel = (CredentialsModel)ObjectCopier.Clone<CredentialsModel>(_wallet[walletKey]);
                
                // Decrypt
                credentialsModel.Username = EncryptionHelper.Decrypt(credentialsModel.Username, phrase);
                credentialsModel.Password = EncryptionHelper.Decrypt(credentialsModel.Password, phrase);

                return credentialsModel;
            }

            // An unknown key yields null, so callers must check before use.
            return null;
        }

        internal static void UpdateCredentials(string walletKey, string username, string password)
        {
            // If any argument is null or empty, nothing changes and nothing is saved; an entry can
            // be deleted only through RemoveCredentials.
            if (!string.IsNullOrEmpty(walletKey) && !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                string encryptedUsername = EncryptionHelper.Encrypt(username, phrase);
                string encryptedPassword = EncryptionHelper.Encrypt(password, phrase);

                if (!_wallet.ContainsKey(walletKey))
                {
                    _wallet.Add(walletKey, new CredentialsModel() { Username = encryptedUsername, Password = encryptedPassword });
                }
                else
                {
                    // A fresh model replaces the old entry, so any WalletLabel it carried is not
                    // kept.
                    _wallet[walletKey] = new CredentialsModel() { Username = encryptedUsername, Password = encryptedPassword };
                }
                                
                SaveWallet();
            }
        }

        /// <summary>
        /// Saves only when an entry was actually removed.
        /// </summary>
        internal static void RemoveCredentials(string walletKey)
        {
            if (!string.IsNullOrEmpty(walletKey) && _wallet.ContainsKey(walletKey))
            {
                _wallet.Remove(walletKey);

                SaveWallet();
            }
        }

        private static void LoadWallet()
        {
            // Without a data manager, the wallet stays in memory only.
            if (_dataAccessManager != null)
            {
                _wallet = _dataAccessManager.LoadCredentialsWallett();
            }
        }

        private static void SaveWallet()
        {
            if (_dataAccessManager != null)
            {
                _dataAccessManager.SaveCredentialsWallett(_wallet);
            }
        }

        internal static WalletInfo GetWalletInfo(string walletKey)
        {
            if (_walletInfo.ContainsKey(walletKey))
            {
                return _walletInfo[walletKey];
            }

            return null;
        }

        #region Fields
        /// <summary>
        /// Holds usernames and passwords in encrypted form; GetCredentials decrypts copies of them
        /// using phrase.
        /// </summary>
        private static SerializableDictionary<string, CredentialsModel> _wallet = new SerializableDictionary<string, CredentialsModel>();
        private static readonly string phrase = "__ENCRYPTION_PHRASE__";
        #endregion
    }

    /// <summary>
    /// Read-only display text for one wallet key; the internal constructor means instances are
    /// created only inside this assembly.
    /// </summary>
    public class WalletInfo
    {
        public readonly string Label;
        public readonly string Description;

        internal WalletInfo(string label, string description)
        {
            Label = label;
            Description = description;
        }
    }
}
