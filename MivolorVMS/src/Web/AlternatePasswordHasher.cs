/*
 * Reversibly encrypts a password with TripleDES under a key derived from a built-in constant. The
 * result is prefixed with '$' so that IsAlternatePassword can tell these values from plain
 * passwords. EncryptPassword and DecryptPassword build the key and ECB mode separately, so they
 * stay compatible only while both derive the key the same way.
 */
namespace Mivolor.VMS.Web
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Alternate password hasher
    /// </summary>
    [Serializable]
    public static class AlternatePasswordHasher
    {
        #region Constants

        /// <summary>
        /// Key by specification.
        /// </summary>
        private const string SECRET_KEY = "SECRET_KEY_PLACEHOLDER";

        /// <summary>
        /// Special symbol which indicates an alternate hasher password.
        /// </summary>
        private const char STARTER_CHAR = '$';

        #endregion

        #region Public Methods

        public static string EncryptPassword(string password)
        {
            if (password == null)
            {
                throw new ArgumentNullException();
            }

            using (TripleDESCryptoServiceProvider cryptoDes = new TripleDESCryptoServiceProvider())
            using (MD5CryptoServiceProvider cryptoMd5 = new MD5CryptoServiceProvider())
            {
                // MD5 of the constant gives 16 bytes, a key length TripleDES accepts. ECB needs no
                // IV, so DecryptPassword needs nothing beyond the ciphertext to rebuild the
                // transform.
                cryptoDes.Key = cryptoMd5.ComputeHash(Encoding.UTF8.GetBytes(SECRET_KEY));
                cryptoDes.Mode = CipherMode.ECB;

                using (ICryptoTransform encryptor = cryptoDes.CreateEncryptor())
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(password);
                    // The default padding fills the last 8-byte block. A 5-byte password becomes 8
                    // bytes, which base64 turns into 12 characters, so the result is 13 characters
                    // with the marker.
                    byte[] hash = encryptor.TransformFinalBlock(bytes, 0, bytes.Length);

                    return string.Format("{0}{1}", STARTER_CHAR, Convert.ToBase64String(hash));
                }
            }
        }

        public static string DecryptPassword(string passwordHash)
        {
            if (passwordHash == null)
            {
                throw new ArgumentNullException();
            }

            // TrimStart removes every leading '$', and base64 text never contains '$', so only the
            // marker goes. Malformed base64 throws FormatException, and data produced under
            // another key can fail padding and throw CryptographicException.
            byte[] bytes = Convert.FromBase64String(passwordHash.TrimStart(STARTER_CHAR));
            using (TripleDESCryptoServiceProvider cryptoDes = new TripleDESCryptoServiceProvider())
            using (MD5CryptoServiceProvider cryptoMd5 = new MD5CryptoServiceProvider())
            {
                cryptoDes.Key = cryptoMd5.ComputeHash(Encoding.UTF8.GetBytes(SECRET_KEY));
                cryptoDes.Mode = CipherMode.ECB;

                using (ICryptoTransform decryptor = cryptoDes.CreateDecryptor())
                {
                    byte[] hash = decryptor.TransformFinalBlock(bytes, 0, bytes.Length);

                    return Encoding.UTF8.GetString(hash);
                }
            }
        }

        /// <summary>
        /// Only the first character is checked, so null or empty returns false and any string that
        /// starts with '$' returns true.
        /// </summary>
        public static bool IsAlternatePassword(string password)
        {
            return !string.IsNullOrEmpty(password) && (password[0] == STARTER_CHAR);
        }
        #endregion
    }
}
