/*
 * Turns a URL-scheme query string stored in PlayerPrefs under UrlSchemeQuery into separate
 * PlayerPrefs entries, then runs any requested action. CheckUrlSchemes runs at Start and whenever
 * the app resumes from pause. It takes and clears the raw query, splits it into key=value pairs,
 * and saves each recognised short key under its long PrefsKey name. Callers later read those
 * values with the GetXWithClear helpers, which blank each value as they return it, so a value is
 * consumed only once.
 */
using UnityEngine;
using System.Collections.Generic;

public class UrlSchemeManager : SingletonMonoBehaviour<UrlSchemeManager>
{
        public const string PrefsKeySerialCodeId = "UrlSchemeQuery_SerialCodeId";
        public const string PrefsKeySerialCode = "UrlSchemeQuery_SerialCode";
        public const string PrefsKeyInviteCode = "UrlSchemeQuery_InviteCode";
        public const string PrefsKeyAccessToken = "UrlSchemeQuery_AccessToken";
        public const string PrefsKeyGallerexConnectMapping = "UrlSchemeQuery_GallerexConnectMapping";
        public const string PrefsKeyGallerexConnectTransfer = "UrlSchemeQuery_GallerexConnectTransfer";
        public const string PrefsKeyAction = "UrlSchemeQuery_Action";
        public const string PrefsKeyActionParam = "UrlSchemeQuery_ActionParam";
        public const string PrefsKeyScheme = "UrlSchemeQuery";

        /// <summary>
        /// Static, so it is shared across instances: the same query arriving twice in a row is
        /// ignored the second time.
        /// </summary>
        private static string lastScheme = string.Empty;

        /// <summary>
        /// Maps short query keys to PlayerPrefs keys; values of keys in this map are stored as
        /// ints.
        /// </summary>
        private static readonly Dictionary<string, string> intPrefsNames = new Dictionary<string, string>()
        {
                { "si", PrefsKeySerialCodeId },
        };

        private static readonly Dictionary<string, string> strPrefsNames = new Dictionary<string, string>()
        {
                { "sc", PrefsKeySerialCode },
                { "ic", PrefsKeyInviteCode },
                { "a", PrefsKeyAccessToken },
                { "mp", PrefsKeyGallerexConnectMapping },
                { "tr", PrefsKeyGallerexConnectTransfer },
                { "action", PrefsKeyAction },
                { "param", PrefsKeyActionParam },
        };

        void Start()
        {
                CheckUrlSchemes();
        }

        void OnApplicationPause(bool isPaused)
        {
                if (!isPaused)
                {
                        CheckUrlSchemes();
                }
        }

        /// <summary>
        /// Clearing the raw query on quit keeps a stale query from being processed at the next
        /// launch.
        /// </summary>
        void OnApplicationQuit()
        {
                GetStringWithClear(PrefsKeyScheme);
        }

        /// <summary>
        /// The key is set to an empty string rather than deleted; GetString then returns "" exactly
        /// as it would for a missing key.
        /// </summary>
        public static string GetStringWithClear(string prefsKey)
        {
                string value = PlayerPrefs.GetString(prefsKey, string.Empty);
                PlayerPrefs.SetString(prefsKey, string.Empty);
                return value;
        }

        /// <summary>
        /// 0 is both the default and the cleared value, so callers must treat 0 as "no value".
        /// </summary>
        public static int GetIntWithClear(string prefsKey)
        {
                int value = PlayerPrefs.GetInt(prefsKey, 0);
                PlayerPrefs.SetInt(prefsKey, 0);
                return value;
        }

        private static void CheckUrlSchemes()
        {
                string scheme = GetStringWithClear(PrefsKeyScheme);
                // An empty string means nothing is queued.
                if (scheme == string.Empty || scheme == lastScheme)
                {
                        return;
                }

                // Pairs are split on '&' with no URL decoding here.
                foreach (string query in scheme.Split('&'))
                {
                        try
                        {
                                // Values may contain '='. For "param=a=b" the key is "param" and
                                // the rejoined value is "a=b". A pair with no '=', such as "flag",
                                // has one part and is skipped.
                                List<string> parts = new List<string>(query.Split('='));
                                if (parts.Count < 2)
                                {
                                        continue;
                                }

                                string key = parts[0];
                                parts.RemoveAt(0);
                                string value = string.Join("=", parts.ToArray());

                                // Keys that are in neither map are dropped.
                                if (strPrefsNames.ContainsKey(key))
                                {
                                        PlayerPrefs.SetString(strPrefsNames[key], value);
                                }

                                if (intPrefsNames.ContainsKey(key))
                                {
                                        // Any '=' is removed before parsing, so "si=12" stores 12.
                                        // Non-numeric text throws and is caught below.
                                        PlayerPrefs.SetInt(intPrefsNames[key], int.Parse(value.Replace("=", string.Empty)));
                                }
                        }
                        catch (System.Exception e)
                        {
                                // A failure skips only this pair; the loop goes on with the rest.
                                UnityEngine.Debug.LogException(e);
                                Debug.LogError("URL Scheme Parse Error!" + query);
                        }
                }

                // Recorded even when some pairs failed, so resending the same query does not retry
                // them.
                lastScheme = scheme;
                // The action is consumed at once, while serial code and connect values wait for
                // their callers.
                CheckAction();
        }

        public static void CheckSerialCode()
        {
                string serialCode = GetStringWithClear(PrefsKeySerialCode);
                int serialCodeId = GetIntWithClear(PrefsKeySerialCodeId);
                // Both values are read, and so cleared, before the check, so a half-present pair
                // is thrown away.
                if (serialCodeId != 0 && serialCode != string.Empty)
                {
                        // The code goes through ServerClient.RequestString and is then URL-escaped
                        // before the request is sent.
                        string param = WWW.EscapeURL(ServerClient.RequestString(serialCode));
                        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_REGIST, serialCodeId, param);
                }
        }

        public static string CheckGallerexConnectMappingParam()
        {
                // Replace removes every occurrence of the marker, not just a leading one; the
                // result is empty when nothing was stored.
                return GetStringWithClear(PrefsKeyGallerexConnectMapping).Replace("response_param:", string.Empty);
        }

        public static string CheckGallerexConnectTransferParam()
        {
                return GetStringWithClear(PrefsKeyGallerexConnectTransfer).Replace("response_param:", string.Empty);
        }

        public static void CheckAction()
        {
                // Both values are cleared even when no action is set, so a param without an action
                // is dropped.
                string action = GetStringWithClear(PrefsKeyAction);
                string param = GetStringWithClear(PrefsKeyActionParam);
                if (action != string.Empty)
                {
                        WebViewController.UrlSchemeAction(action, param);
                }
        }
}
