using System.Collections;
using System.Collections.Generic;
namespace Gallerex.GALLANO
{

    public struct AppVersion {
        /// <summary>
        /// 最新のバージョン
        /// </summary>
        public int latest;
        /// <summary>
        /// 推奨バージョン
        /// </summary>
        public int must;
        /// <summary>
        /// 審査中バージョン
        /// </summary>
        public int? examination;
        /// <summary>
        /// マーケットURL
        /// </summary>
        public string marketURL;
    }
    public class AppVersionDTO {

        /// <summary>
        /// Shared static state: each call to setAppVersionStruct overwrites what every caller of
        /// getAppVersionStruct sees.
        /// </summary>
        private static AppVersion appVersion;

        private AppVersionDTO ()
        {

        }
        public static void setAppVersionStruct(string json)
        {
            IDictionary data = (IDictionary)Json.Deserialize (json);

            IList versions = (IList)data ["versions"];

            // Every element replaces appVersion, so only the last entry of "versions" is kept; an
            // empty list leaves the previous value.
            foreach (IDictionary element in versions) {
                appVersion = new AppVersion();
                appVersion.latest = System.Convert.ToInt32 (element["latest"]);
                appVersion.must = System.Convert.ToInt32(element["must"]);
                appVersion.marketURL = (string)element["market_url"];
                // A zero, negative or null examination (Convert treats null as 0) is stored as
                // null, meaning no version is in review. Values outside the Int32 range throw an
                // OverflowException.
                if(System.Convert.ToInt32(element["examination"]) > 0){
                    appVersion.examination = System.Convert.ToInt32(element["examination"]);
                }else{
                    appVersion.examination = null;
                }
            }
        }

        public static AppVersion getAppVersionStruct()
        {
            return appVersion;
        }
    }
}
