/*
 * Hashes strings to lowercase hex and encrypts or decrypts byte arrays with keys derived from a
 * seed. getMD5UserId wraps its input in two fixed strings before hashing, while getMD5Str hashes
 * the input as given. For data, createSeed joins a fixed seed, a file name and a user id.
 * getEncryptBytes and getDecryptBytes turn that seed into a 16-character key through Hash_SHA_256
 * and getHashStr, and pair it with a fixed IV. Data only decrypts with the same seed that
 * encrypted it.
 */
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace EvsaNia.Utils
{
    class AESUtils
    {
        public static string getMD5UserId(string strText)
        {
            // With the fixed prefix and suffix, the same input gives a different digest here than
            // in getMD5Str.
            strText = MD5_CYLANEX + strText + MD5_SYSTEM;
            // Use input string to calculate MD5 hash
            MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(strText);
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            // Convert the byte array to hexadecimal string
            StringBuilder sb = new StringBuilder(16);
            for (int i = 0; i < hashBytes.Length; i++)
            {
                // Each byte becomes two lowercase hex digits, so the 16 MD5 bytes give 32
                // characters, and the builder grows past its initial capacity of 16.
                sb.Append(hashBytes[i].ToString("x2"));
            }
            return sb.ToString().ToLower();
        }

        public static string getMD5Str(string strText)
        {
            // Use input string to calculate MD5 hash
            MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(strText);
            byte[] hashBytes = md5.ComputeHash(inputBytes);

            // Convert the byte array to hexadecimal string
            StringBuilder sb = new StringBuilder(16);
            for (int i = 0; i < hashBytes.Length; i++)
            {
                sb.Append(hashBytes[i].ToString("x2"));
            }
            return sb.ToString().ToLower();
        }
        private static readonly string RADOM_SEED = "YOUR_RANDOM_SEED";

        private static readonly string IV_KEY = "YOUR_IV_16_BYTES";

        private static readonly string MD5_CYLANEX = "cylanex";
        private static readonly string MD5_SYSTEM = "system";

        /// <summary>
        /// The parts are joined with no separator in the order seed, file name, user id, so
        /// swapping the arguments changes the key.
        /// </summary>
        public static string createSeed(string userid, string filename)
        {
            return RADOM_SEED + filename + userid;
        }

        public static string getHashStr(string seed)
        {

            try
            {
                // Keeps the first 16 of the 64 hex characters, and UTF-8 encodes these to 16
                // bytes, an AES-128 key. Any exception, such as from a null seed, makes this
                // return null instead of throwing.
                string hash = Hash_SHA_256(seed).Substring(0, 16);
                return hash;
            }
            catch (System.Exception)
            {
                return null;
            }
        }


        public static string Hash_SHA_256(string word)
        {
            try
            {
                SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider();

                byte[] dataByte = System.Text.Encoding.UTF8.GetBytes(word);

                byte[] resultByte = sha256.ComputeHash(dataByte);
                sha256.Clear();

                string outputString = "";
                string grabString = "";

                for (int i = 0; i < resultByte.Count(); i++)
                {
                    // The high nibble comes first, then the low one, and each maps to '0'-'9'
                    // (48+) or 'A'-'F' (65+). Byte 175 gives 175/16 = 10 -> 'A' and 175%16 = 15 ->
                    // 'F', so "AF", which becomes "af" after ToLower.
                    long val = resultByte[i] / 16;
                    if (val > 9)
                    {
                        grabString = ((char)(val - 10 + 65)).ToString();
                    }
                    else
                    {
                        grabString = ((char)(val + 48)).ToString();
                    }

                    val = (long)(resultByte[i] % 16);
                    if (val > 9)
                    {
                        grabString += ((char)(val - 10 + 65)).ToString();
                    }
                    else
                    {
                        grabString += ((char)(val + 48)).ToString();
                    }

                    outputString += grabString;
                }

                return outputString.ToLower();
            }
            catch (System.Exception Exp)
            {

                // The rethrow keeps only the message, so callers see a plain Exception without the
                // original type or stack.
                throw new System.Exception(Exp.Message);
            }
        }

        public static byte[] getDecryptBytes(string seed, byte[] inputdata)
        {
            byte[] iv = Encoding.UTF8.GetBytes(IV_KEY);
            // Builds the same key and IV as getEncryptBytes, so output from getEncryptBytes with
            // an equal seed round-trips here.
            byte[] rawkey = Encoding.UTF8.GetBytes(getHashStr(seed));
            return AESDecrypt(inputdata, rawkey, iv);
        }


        public static byte[] getEncryptBytes(string seed, byte[] inputdata)
        {
            byte[] iv = Encoding.UTF8.GetBytes(IV_KEY);
            byte[] rawkey = Encoding.UTF8.GetBytes(getHashStr(seed));
            return AESEncrypt(inputdata, rawkey, iv);
        }

        /// <summary>
        /// Rijndael.Create defaults to a 128-bit block, CBC mode and PKCS7 padding. The output is
        /// the input rounded up to the next multiple of 16, always adding at least one byte: 20
        /// bytes give 32, and 16 bytes also give 32.
        /// </summary>
        public static byte[] AESEncrypt(byte[] inputdata, byte[] rawkey, byte[] iv)
        {
            SymmetricAlgorithm algorithm = Rijndael.Create();
            byte[] encryptBytes = inputdata;
            algorithm.Key = rawkey;
            algorithm.IV = iv;
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                using (CryptoStream cryptoStream = new CryptoStream(msEncrypt, algorithm.CreateEncryptor(), CryptoStreamMode.Write))
                {
                    cryptoStream.Write(encryptBytes, 0, encryptBytes.Length);
                    // FlushFinalBlock writes the padded last block, and the stream is read only
                    // after it, so ToArray holds the complete cipher text.
                    cryptoStream.FlushFinalBlock();
                    byte[] tom = msEncrypt.ToArray();
                    cryptoStream.Close();
                    msEncrypt.Close();
                    return tom;
                }
            }
        }

        public static byte[] AESDecrypt(byte[] inputdata, byte[] rawkey, byte[] iv)
        {
            SymmetricAlgorithm algorithm = Rijndael.Create();
            algorithm.Key = rawkey;
            algorithm.IV = iv;
            // The cipher length is an upper bound on the plain text, so a 32-byte input from 20
            // bytes of plain text fills 20 and the buffer is then cut to 20.
            byte[] tempBytes = new byte[inputdata.Length];
            using (MemoryStream msDecrypt = new MemoryStream(inputdata))
            {
                using (CryptoStream cryptoStream = new CryptoStream(msDecrypt, algorithm.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    // The plain text is shorter than the cipher text by its padding.
                    System.Array.Resize(ref tempBytes, cryptoStream.Read(tempBytes, 0, tempBytes.Length));
                    cryptoStream.Close();
                    msDecrypt.Close();
                }
            }
            return tempBytes;
        }
    }
}
