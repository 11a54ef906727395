/*
 * Downloads PNG images into per-category folders under Unity's temporary cache and applies them as
 * textures to UITexture components. Texture adds a request to downloadFileList. Update starts
 * DownloadFile, which uses a cached file when one exists or otherwise fetches and writes it, then
 * moves the request to loadFileList. Update also starts Load, which reads each file into a
 * Texture2D at the end of a frame and assigns it to the target object or its named child.
 * currentDownFile and currentFile stay set while their coroutine is waiting, so Update does not
 * start a second copy.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class WebFileManager : SingletonMonoBehaviour<WebFileManager> {
        /// <summary>
        /// Every value needs an entry in filePath (set in Awake), because the folder loops index it
        /// by every enum value.
        /// </summary>
        public enum TYPE{
                BANNER,
                DIVER,
                GACHA
        };
        WWW curWWW;
        
        /// <summary>
        /// name is the file name without ".png"; replaceTag is a child path under replaceObject, or
        /// null to use replaceObject itself.
        /// </summary>
        public class FileInfo
        {
                public WebFileManager.TYPE type;
                public string url;
                public string name;
                public string replaceTag;
                public GameObject replaceObject;
        }

        /// <summary>
        /// Requests whose file is already on disk and only waits to become a texture.
        /// </summary>
        public List<WebFileManager.FileInfo> loadFileList = new List<WebFileManager.FileInfo>();
        WebFileManager.FileInfo currentFile = null;
        /// <summary>
        /// Requests still waiting for the cache check or a download.
        /// </summary>
        public List<WebFileManager.FileInfo> downloadFileList = new List<WebFileManager.FileInfo>();

        private Dictionary<WebFileManager.TYPE, string> filePath = new Dictionary<WebFileManager.TYPE, string>();
        WebFileManager.FileInfo currentDownFile;


        /// <summary>
        /// Counts the download queue only while a download run is active, so a request just queued
        /// by Texture is not reported until the next Update has started DownloadFile.
        /// </summary>
        public bool IsDownloading
        {
                get
                {
                        return loadFileList.Count > 0 || currentFile != null || ((downloadFileList.Count > 0) && currentDownFile != null);
                }
        }

        void Awake()
        {
                // Any duplicate instance destroys itself; the first one persists across scene
                // loads.
                if (this != SingletonMonoBehaviour<WebFileManager>.Instance)
                {
                        Destroy(gameObject);
                        return;
                }

                DontDestroyOnLoad(this.gameObject);


                filePath[WebFileManager.TYPE.BANNER] = "/Banner";
                filePath[WebFileManager.TYPE.DIVER] = "/Diver";
                filePath[WebFileManager.TYPE.GACHA] = "/Gacha";

                // Creating the folders up front lets File.WriteAllBytes succeed without checking
                // for the directory.
                foreach (WebFileManager.TYPE v in System.Enum.GetValues(typeof(WebFileManager.TYPE)))
                {
                        string path = Application.temporaryCachePath + filePath[v];
                        if (!Directory.Exists(path))
                        {
                                Directory.CreateDirectory(path);
                        }
                }

        }

        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
                // The two coroutines run side by side: downloads feed loadFileList while Load
                // drains it.
                if (currentDownFile == null && downloadFileList.Count > 0)
                {
                        StartCoroutine(DownloadFile());
                }

                if (currentFile == null && loadFileList.Count > 0)
                {
                        StartCoroutine(Load());
                }
        }

        /// <summary>
        /// Empties each existing folder by deleting and recreating it; unlike ClearData, it does
        /// not create a folder that is missing.
        /// </summary>
        public void DeleteData()
        {
                foreach (WebFileManager.TYPE v in System.Enum.GetValues(typeof(WebFileManager.TYPE)))
                {
                        string path = Application.temporaryCachePath + filePath[v];
                        if (Directory.Exists(path))
                        {
                                Directory.Delete(path, true);
                                Directory.CreateDirectory(path);
                        }
                }
        }

        /// <summary>
        /// Clears one category and always leaves an empty folder behind.
        /// </summary>
        public void ClearData(TYPE type)
        {
                string path = Application.temporaryCachePath + filePath[type];
                if (Directory.Exists(path))
                {
                        Directory.Delete(path, true);
                        Directory.CreateDirectory(path);
                }
                else
                {
                        Directory.CreateDirectory(path);
                }
        }

        IEnumerator DownloadFile()
        {
                // Requests that Texture adds while a download is in progress are picked up by this
                // same loop.
                while (downloadFileList.Count > 0)
                {
                        currentDownFile = downloadFileList[0];
                        if (currentDownFile != null)
                        {
                                // For a DIVER request named "123", this gives temporaryCachePath +
                                // "/Diver/123.png".
                                string outFilename = Application.temporaryCachePath + filePath[currentDownFile.type] + "/" + currentDownFile.name + ".png";
                                // A cached file moves to the load queue in the same frame, without
                                // a network request or a yield.
                                if (System.IO.File.Exists(outFilename))
                                {
                                        loadFileList.Add(currentDownFile);
                                        downloadFileList.Remove(currentDownFile);
                                }
                                else
                                {
                                using (curWWW = new WWW(currentDownFile.url))
                                {
                                        yield return curWWW;

                                        // 対象外のダウンロードデータは回収を行っておく
                                        // ダウンロードが終わってから回収を行うと新しく追加されているダウンロードが回収対象になってしまうため
                                        downloadFileList.Remove(currentDownFile);


                                        if (curWWW.isDone)
                                        {
                                                // On error nothing is written and the request is
                                                // dropped without a retry, so the target keeps its
                                                // current texture.
                                                if (string.IsNullOrEmpty(curWWW.error))
                                                {
                                                        // Requests with the same type and name share one
                                                        // file; a later one is served from the cache.
                                                        File.WriteAllBytes(outFilename, curWWW.bytes);
                                                        loadFileList.Add(currentDownFile);
                                                }
                                                else
                                                {
                                                        Debug.LogError("download error:" + curWWW.error + ":" + curWWW.url);
                                                }
                                        curWWW.Dispose();
                                        curWWW = null;
                                                currentDownFile = null;
                                        }
                                else
                                {
                                        Debug.LogError("download error");
                                        curWWW.Dispose();
                                        curWWW = null;
                                }
                                }
                                }
                        }
                        else
                        {
                                // Null entries are removed so the loop can move on.
                                downloadFileList.Remove(currentDownFile);
                        }
                }
                // Marks the manager idle so Update can start a new run when more requests arrive.
                currentDownFile = null;
        }

        IEnumerator Load()
        {
                while (loadFileList.Count > 0)
                {
                        // Taken from the head of the list, so files load in the order they were
                        // queued.
                        currentFile = loadFileList[0];
                        loadFileList.Remove(currentFile);

                        // Unity's == null is also true for destroyed objects, so targets that are
                        // gone are skipped without reading the file.
                        if (currentFile.replaceObject == null)
                        {
                                currentFile = null;
                                continue;
                        }

                        yield return new WaitForEndOfFrame();//重いので+++++++++++++++++++++++

                        Texture2D texture2d = LoadTexture(currentFile.name, currentFile.type);

                        // Checked again because the target can be destroyed during the wait above.
                        if (currentFile.replaceObject != null)
                        {
                                UITexture widget = null;
                                if (currentFile.replaceTag != null)
                                {
                                        // If the named child is missing, Find returns null and
                                        // GetComponent throws.
                                        widget = currentFile.replaceObject.transform.Find(currentFile.replaceTag).GetComponent<UITexture>();
                                }
                                else
                                {
                                        widget = currentFile.replaceObject.GetComponent<UITexture>();
                                }

                                if (widget != null)
                                {
                                        widget.mainTexture = texture2d;
                                }
                                else
                                {
                                        // The texture is still created in this case but is never
                                        // assigned.
                                        Debug.LogError("ff:Texture:Tex:Error:" + currentFile.replaceObject.name + ":" + currentFile.replaceTag);
                                }
                        }
                        currentFile = null;
                }
        }


        /// <summary>
        /// File.ReadAllBytes throws if the file is missing. Apply with makeNoLongerReadable set to
        /// true releases the CPU-side copy of the pixels after upload.
        /// </summary>
        private Texture2D LoadTexture(string filename)
        {
                byte[] bytes;
                bytes = File.ReadAllBytes(filename);
                Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);	// Create empty texture
                texture.LoadImage(bytes);			// Load the imagedata into the texture (size is set automatically)
                texture.Apply(false, true);			// Apply the texture
                return texture;						// Return the texture
        }

        /// <summary>
        /// Builds the same path that DownloadFile writes to, so it finds only files saved there.
        /// </summary>
        public Texture2D LoadTexture(string currentFileName, WebFileManager.TYPE type)
        {
                string filename = Application.temporaryCachePath + filePath[type] + "/" + currentFileName + ".png";
                return LoadTexture(filename);
        }

        /// <summary>
        /// Returns the last path segment up to its first dot. "a/b/face_001.png" and
        /// "face_001.png?v=2" both give "face_001", "x.y.png" gives "x", and a URL ending in "/"
        /// gives an empty name.
        /// </summary>
        public string UrlToName(string url)
        {
                if (string.IsNullOrEmpty(url))
                {
                        return string.Empty;
                }

                string[] ss = url.Split('/');
                if (ss.Length <= 0)
                {
                        return null;
                }

                string str = ss[ss.Length - 1];
                string[] qss = str.Split('.');

                return qss[0];
        }

        /// <summary>
        /// Only queues the request; Update does the work later. A null faceID or url is ignored
        /// without a log, and the url only needs to contain "http" somewhere.
        /// </summary>
        public void Texture(GameObject obj, string tag, string faceID, string url, WebFileManager.TYPE type)
        {
                if (faceID == null)
                {
                        return;
                }

                if (url == null)
                {
                        return;
                }

                if (url.Contains("http") == false)
                {
                        Debug.LogError("WebFileManagerError:" + url);
                        return;
                }

                WebFileManager.FileInfo info = new WebFileManager.FileInfo();
                info.type = type;
                info.name = faceID;
                info.url = url;
                info.replaceObject = obj;
                info.replaceTag = tag;
                downloadFileList.Add(info);
        }

        /// <summary>
        /// The name comes from the URL, so two URLs of the same type that end in the same file name
        /// share one cached file.
        /// </summary>
        public void Texture(GameObject obj, string tag, string url, WebFileManager.TYPE type)
        {
                Texture(obj, tag, UrlToName(url), url, type);
        }

}
