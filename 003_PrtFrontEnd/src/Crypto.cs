using System;
using System.Text;

namespace PrtFrontEnd
{
    public class Crypto
    {
        /// <summary>
        /// Encrypting input string using XOR algorithms based on givening numeric key
        /// </summary>
        /// <param name="input">Plain string</param>
        /// <param name="key">An integer number</param>
        /// <returns>Encripted string</returns>
        public static string XOR_Cript(string input, int key)
        {
            byte[] _Input = Encoding.ASCII.GetBytes(input);
            byte[] _Output = new byte[_Input.Length];
            int _Key = key;
            // Keys above 100 are cut to 99, but 100 itself stays. The key then rises by one per
            // byte, so with key 99 the byte at index 157 meets key 256. XOR then gives 256 or more
            // and Convert.ToByte throws, which limits such input to 157 characters.
            _Key = (_Key > 100) ? 99 : _Key;

            for (int i = 0; i < _Input.Length; i++)
            {
                // 'A' (65) with key 1 gives 64 ('@'). XOR undoes itself, so running the output
                // again with the same key restores the input when every output byte is below 128.
                _Output[i] = Convert.ToByte(_Input[i] ^ _Key);
                _Key++;
            }

            return Encoding.ASCII.GetString(_Output);

        }

        /// <summary>
        /// Hashing input string using MD5 algorithms
        /// </summary>
        /// <param name="pass">Plain string</param>
        /// <returns>Hashed string</returns>
        public static string Md5Hash(string pass)
        {

            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] hash = md5.ComputeHash(Encoding.Default.GetBytes(pass));
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
                sb.AppendFormat("{0:x2}", hash[i]);

            return sb.ToString();

        }

        /// <summary>
        /// Encoding string to base64
        /// </summary>
        /// <param name="data">Input string</param>
        /// <returns></returns>
        public static string ToBase64(string data)
        {
            byte[] _byData = System.Text.Encoding.ASCII.GetBytes(data);
            string _return = Convert.ToBase64String(_byData);
            return _return;
        }

        /// <summary>
        /// Decoding string from base64
        /// </summary>
        /// <param name="data">Input string</param>
        /// <returns></returns>
        public static string FromBase64(string data)
        {
            byte[] _byData = Convert.FromBase64String(data);
            string _return = Encoding.ASCII.GetString(_byData);
            return _return;
        }
    }
}
