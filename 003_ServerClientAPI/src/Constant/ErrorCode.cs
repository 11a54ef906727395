/*
 * Maps API names to short codes: Initailize hashes each name with MD5 and keeps the first 8
 * uppercase hex characters, and GetClientErrorCode looks them up. Initailize must run first; until
 * then every lookup returns an empty string.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace Constant
{
    public class ErrorCode
    {
        static Dictionary<string, string> Client = new Dictionary<string, string>();

        public static void Initailize(List<string> list)
        {
            foreach(string name in list)
            {
                string apiName = name;
                byte[] src = System.Text.Encoding.UTF8.GetBytes(apiName);
                MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();

                // ハッシュ値を取得して、md5インスタンス開放
                byte[] dest = md5.ComputeHash(src);
                md5.Clear();

                // 文字列に変換して保持する
                string hashString = BitConverter.ToString(dest).ToUpper().Replace("-", string.Empty).Substring(0, 8);
                // A repeated name overwrites its entry with the same code.
                Client[apiName] = hashString;
            }
        }

        public static string GetClientErrorCode(string apiName)
        {
            if (!Client.ContainsKey(apiName))
            {
                return string.Empty;
            }

            return Client[apiName];
        }
    }

}
