/*
 * Static helpers that Lua can call for hashing, encryption and short codes. They produce MD5 hex
 * digests of strings, byte arrays and files, and encrypt with Rijndael using a key and IV that are
 * MD5 digests of caller strings, giving uppercase hex ciphertext. They also generate and check a
 * two-digit-salted version sign. Mac2No and No2Mac convert a 12-hex-digit MAC to a string over the
 * `chars` alphabet and back. The Int2Str36 family turns integers into activation codes over
 * `base36Chars` and back.
 */
using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SLua;

namespace DaldeDor
{
    [SLua.CustomLuaClass]
    public class Cryption
    {
        public static String getFileMd5(string filePath)
        {
            byte[] bytes = File.ReadAllBytes(filePath);
            return getDataMd5(bytes);
        }

        public static String getMd5Hash(string input)
        {
            MD5 md5Hash = MD5.Create();
            // Encoding.Default depends on the platform, so non-ASCII input can hash differently on
            // different machines.
            byte[] hash = md5Hash.ComputeHash(Encoding.Default.GetBytes(input));

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            {
                // "x2" writes each byte as two lowercase hex digits, so a 16-byte MD5 gives 32
                // characters.
                sBuilder.Append(hash[i].ToString("x2"));
            }

            return sBuilder.ToString();

        }

        public static String getDataMd5(byte[] bytes)
        {
            MD5 md5Hash = MD5.Create();
            byte[] hash = md5Hash.ComputeHash(bytes);

            StringBuilder sBuilder = new StringBuilder();

            for (int i = 0; i < hash.Length; i++)
            {
                sBuilder.Append(hash[i].ToString("x2"));
            }

            return sBuilder.ToString();

        }

        public static bool verifyMd5Hash(string input, string hash)
        {
            string hashOfInput = getMd5Hash(input);

            // The comparison ignores case, so an uppercase hash string also verifies.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            if (0 == comparer.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        public static string Encrypt(string s, string key, string iv)
        {
            using (RijndaelManaged rm = new RijndaelManaged())
            {
                MD5 md5Hash = MD5.Create();
                // The MD5 digests are 16 bytes each, which gives a 128-bit key and an IV the size
                // of Rijndael's default 128-bit block. Decrypt must receive the same key and iv
                // strings to derive the same values.
                byte[] MD5Key = md5Hash.ComputeHash(Encoding.Default.GetBytes(key));
                byte[] MD5Iv = md5Hash.ComputeHash(Encoding.Default.GetBytes(iv));
                rm.Key = MD5Key;
                rm.IV = MD5Iv;
                ICryptoTransform encryptor = rm.CreateEncryptor(rm.Key, rm.IV);
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using(CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write)){
                        using(StreamWriter swEncrypt = new StreamWriter(csEncrypt)){
                            // Closing the writer also closes the CryptoStream, which writes the
                            // final padded block. MemoryStream.ToArray still works after the
                            // stream is closed, so outBuffer holds the complete ciphertext.
                            swEncrypt.Write(s);
                        }
                        byte[] outBuffer = msEncrypt.ToArray();
                        // BitConverter gives "AB-CD-…". Removing the dashes leaves two uppercase
                        // hex digits per byte, the format Decrypt parses.
                        return BitConverter.ToString(outBuffer).Replace("-", string.Empty);
                    }
                }
            }
        }

        public static string Decrypt(string s, string key, string iv)
        {
            try
            {
                // Two hex characters make one byte, and an odd trailing character is dropped.
                // Parsing with base 16 accepts upper and lower case.
                byte[] inBuffer = new byte[s.Length / 2];
                for (int i = 0; i < inBuffer.Length; i++)
                {
                    string bytehex = s.Substring(2 * i, 2);
                    inBuffer[i] = (byte)Convert.ToInt32(bytehex, 16);
                }
                string plaintext = null;

                using (RijndaelManaged rm = new RijndaelManaged())
                {
                    MD5 md5Hash = MD5.Create();
                    byte[] MD5Key = md5Hash.ComputeHash(Encoding.Default.GetBytes(key));
                    byte[] MD5Iv = md5Hash.ComputeHash(Encoding.Default.GetBytes(iv));
                    rm.Key = MD5Key;
                    rm.IV = MD5Iv;
                    ICryptoTransform decryptor = rm.CreateDecryptor(rm.Key, rm.IV);
                    using (MemoryStream msDecrypt = new MemoryStream(inBuffer))
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader srDecrypt = new StreamReader(csDecrypt))
                            {
                                plaintext = srDecrypt.ReadToEnd();
                            }
                        }
                    }
                }

                return plaintext;
            }
            catch (Exception e)
            {
                // Bad hex, a wrong key or IV (which fails the padding check), or any other error
                // is logged, and the caller gets null.
                Console.WriteLine("{0}\n{1}", e.Message, e.StackTrace);
                return null;
            }
        }

        static string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijkmnopqrstuvwxyz-_";
        static string base36Chars = "ABCDEFGHJKLMNPQRSTUVWXY3456789";

        public static int GenVersionSign(int nBase)
        {
            Random r = new Random(1 + System.DateTime.Now.Millisecond);
            int ret = r.Next(0, 99);
            // Because 7+13=20, the sign is (20*(nBase%100)+ret)*100+ret. With nBase=105 and
            // ret=42: (100+42)*100+42 = 14242. Next(0,99) keeps ret between 0 and 98.
            return ((nBase % 100 * 7 + nBase % 100 * 13) +ret) * 100 +ret;
        }

        public static bool CheckVersionSign(int versionSign, int nBase)
        {
            // Taking the last two digits recovers ret, which works because ret is always below
            // 100. With 14242 and nBase=105, ret=42 and the recomputed value matches.
            int ret = versionSign %100;
            return versionSign == ((nBase % 100 * 7 + nBase % 100 * 13) + ret) * 100 + ret;
        }

        public static string Mac2No(string mac)
        {
            if (mac.Length != 12)
                return null;
            // The 12 characters are parsed as one hex number, and a non-hex character throws
            // FormatException. An all-zero MAC skips the loop and returns "".
            UInt64 mac_addr = UInt64.Parse(mac, System.Globalization.NumberStyles.HexNumber);
            string ret = string.Empty;
            while (mac_addr > 0)
            {
                Console.WriteLine("value={0}, res = {1}", mac_addr, ret);
                // Digits are appended least significant first in radix chars.Length (63). For
                // example, 0x40 = 64 gives '1' (64%63), then '1' (1%63), so the result is "11".
                ret = ret + chars[(int)(mac_addr % (ulong)chars.Length)];
                mac_addr = mac_addr / (ulong)chars.Length;
            }
            Console.WriteLine(ret);
            return ret;
        }

        public static string No2Mac(string no)
        {
            UInt64 mac_addr = 0;
            int[] digits = new int[no.Length];
            for (int i = 0; i < no.Length; i++)
            {
                char c = no[i];
                int j;
                for (j = 0; j < chars.Length; j++)
                {
                    if (c == chars[j])
                    {   // 找到匹配
                        digits[i] = j;
                        break;
                    }
                }
                // A character outside `chars` makes the whole code invalid.
                if (j >= chars.Length)  // 没找到匹配
                    return null;
            }
            // The digits are walked from the last character back to the first, matching Mac2No's
            // least-significant-first order. "11" gives 1, then 1*63+1 = 64.
            for (int i = digits.Length - 1; i >= 0; i--)
            {
                mac_addr = mac_addr * (ulong)chars.Length + (ulong)digits[i];
            }
            Console.WriteLine("value = {0}", mac_addr);
            // The value is written as lowercase hex and left-padded to 12, so 64 comes back as
            // "000000000040".
            string mac_str = Convert.ToString((Int64)mac_addr, 16).PadLeft(12, '0');
            Console.WriteLine("res = {0}", mac_str);
            return mac_str;
        }

        // 将整到转为36进制串
        public static string Int2Str36(int num)
        {
            StringBuilder sb = new StringBuilder();
            while (num > 0)
            {
                // The radix is base36Chars.Length, which is 30. Digits are inserted at the front,
                // so the most significant comes first: 31 gives 'B', then 1 gives 'B', so the
                // result is "BB". Zero or a negative number gives "".
                int digit = num % Cryption.base36Chars.Length;
                sb.Insert(0, Cryption.base36Chars[digit]);
                num = num / Cryption.base36Chars.Length;
                Console.WriteLine("num = {0}", num);
            }
            return sb.ToString();
        }

        // 将整到转为激活码
        public static string Int2ActiveCode(int num)
        {
            string str = Int2Str36(num);
            while (str.Length < 4)
            {
                // 'A' is digit zero, so padding leaves the value unchanged. 31 becomes "AABB", and
                // Str2Int36 still reads it as 31.
                str = "A" + str;
            }

            return str;
        }

        // 将36进制串转为整数
        public static int Str2Int36(string str)
        {
            int res=0;
            for (int i = 0; i < str.Length; i++)
            {
                int num = base36Chars.IndexOf(str[i]);
                // An unknown character gives 0, the same value that "" or "AAAA" decode to, so use
                // ValidStr36 to tell these apart.
                if (num < 0)
                    return 0;

                // Reads the most significant digit first, reversing Int2Str36: "BB" gives 1*30+1 =
                // 31.
                res = res * base36Chars.Length + num;
            }
            return res;
        }

        //将激活码转为整数
        public static int ActiveCode2Int(string str)
        {
            return Str2Int36(str);
        }

        // 验证36进制是否滤符合格式
        public static bool ValidStr36(string str)
        {
            for (int i = 0; i < str.Length; i++)
            {
                // The check is case-sensitive, so lowercase letters are rejected. An empty string
                // passes.
                if (base36Chars.IndexOf(str[i]) < 0)
                    return false;
            }
            return true;
        }

        // 验证激活码格式是否正确
        public static bool ValidActiveCode(string str)
        {
            return ValidStr36(str);
        }

    }
}
