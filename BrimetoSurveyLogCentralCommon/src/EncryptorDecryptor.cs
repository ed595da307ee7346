/*
 * Reversibly obscures strings: Encrypt turns text into UTF-16 bytes, Base64-encodes them, then
 * XORs each character with key; Decrypt applies the same XOR and decodes the Base64 back. XOR with
 * a fixed value is its own inverse, so one method serves both directions, and both sides must use
 * the same key value.
 */
using System;
using System.Text;

namespace Brimeto.Survey.LogCentral.Common
{
    public static class EncryptorDecryptor
    {
        /// <summary>
        ///  The key can be anything
        /// </summary>
        public static int key = 129;

        /// <summary>
        /// This is the method that Encrypt/Decrypt the string
        /// </summary>
        /// <param name="textToEncrypt"></param>
        /// <returns></returns>
        public static string EncryptDecrypt(string textToEncrypt)
        {
            StringBuilder inSb = new StringBuilder(textToEncrypt);
            StringBuilder outSb = new StringBuilder(textToEncrypt.Length);
            char c;
            for (int i = 0; i < textToEncrypt.Length; i++)
            {
                c = inSb[i];
                // Base64 characters are below 128, so XOR with 129 sets the high bit: 'A' (65)
                // becomes 192, and a second pass restores 65.
                c = (char)(c ^ key);
                outSb.Append(c);
            }
            return outSb.ToString();
        }

        public static string ToBase64(string s)
        {
            string sEncrypted = "";
            byte[] bytesToEncode = Encoding.Unicode.GetBytes(s);
            sEncrypted = Convert.ToBase64String(bytesToEncode);
            return sEncrypted;
        }

        public static string FromBase64(string base64)
        {
            string sOutDecoded="";
            // Throws FormatException when the input is not valid Base64, for example text Decrypt
            // receives that Encrypt did not produce with the same key.
            byte[] decodedBytes = Convert.FromBase64String(base64);
            sOutDecoded = Encoding.Unicode.GetString(decodedBytes);
            return sOutDecoded;
        }

        /// <summary>
        /// This method Encrypt s
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string Encrypt(string s)
        {
            string sEncrypted = ToBase64(s);
            string sEncryptedAndTrimled = EncryptDecrypt(sEncrypted);
            return sEncryptedAndTrimled;
        }

        /// <summary>
        /// This mehtod Decrypt s
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static string Decrypt(string s)
        {
            string sTrimmedAndDecrypted=EncryptDecrypt(s);
            string sDecoded = FromBase64(sTrimmedAndDecrypted);
            return sDecoded;
        }
    }
}
