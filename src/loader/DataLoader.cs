/*
 * Downloads remote resources one file at a time into persistent storage, and caches textures and
 * Spine materials by path. loadCageResourcesAsync requests the resource list, and
 * GetResourcesSuccess hands the reply to the main thread. There processResources queues bird, item
 * and background files into two parallel lists of URL and target folder. DownloadCompleted walks
 * those lists, starting each next download and calling onSuccess after the last.
 * DownloadItemsResources reuses the same lists for one item. DownloadBirdResources uses a separate
 * DownloadBirdData queue, so it does not touch the shared lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using data;
using util;
using manager;
using item;
using loader;
using creature;

using UnityEngine;
using UnityEngine.Advertisements;
using Facebook.Unity;
using UnityEngine.SceneManagement;

namespace loader
{
    public class DataLoader
    {
        private static DataLoader instance = null;
    	/// <summary>
    	/// Filled by AssignScene from the main camera and used to run processResources on the main
    	/// thread.
    	/// </summary>
    	public GlobalScene scene { get; set; }

        /// <summary>
        /// Holds the last resource list until processResources runs on the main thread.
        /// </summary>
        private IDictionary getResourcesJson = null;

    	/// <summary>
    	/// Parallel to downloadDataPath: entry i is the URL saved into the folder at
    	/// downloadDataPath[i].
    	/// </summary>
    	public List<string> downloadDataURL = new List<string> ();
    	public List<string> downloadDataPath = new List<string> ();

        /// <summary>
        /// Set to true when the download chain reaches its end, and back to false by Reset.
        /// </summary>
        private bool isInitilized = false;
        public delegate void OnDataLoadSuccess ();

        public OnDataLoadSuccess onSuccess;

        /// <summary>
        /// Index of the entry currently downloading in the two lists.
        /// </summary>
        private int current = 0;

        public Texture2D noImage;


    	public Dictionary<string,Texture2D> textures = new Dictionary<string, Texture2D>();
    	public Dictionary<string,Material[]> allMaterials = new Dictionary<string, Material[]>();

    	/// <summary>
    	/// Collects whatever value the downloader passes to DownloadCompleted for each finished
    	/// file.
    	/// </summary>
    	public List<string> downloadedPathList = new List<string> ();

        private DataLoader ()
        {
            noImage = Resources.Load<Texture2D> ("Textures/NoImage");
        }

        /// <summary>
        /// Calls AssignScene on every call, which needs Camera.main to exist until a scene has been
        /// found.
        /// </summary>
        public static DataLoader getInstance ()
        {
            if (instance == null) {
                instance = new DataLoader ();
            }
            AssignScene ();
            return instance;
        }

    	/// <summary>
    	/// Deletes the directory with its files and subdirectories; a path that does not exist is
    	/// left as it is.
    	/// </summary>
    	public static void  ClearDir( string  path ){
    		if(Directory.Exists(path)){
    			string[] directoryList = Directory.GetDirectories(path);
    			for(int i = 0; i<directoryList.Length;i++){
    				ClearDir(directoryList[i]);			
    			}
    			Directory.Delete(path, true);
    		}
    	}

        private static void AssignScene ()
        {
            // A scene, once assigned, is never replaced. GameScene is preferred over LoadingScene
            // when both are on the camera.
            if (instance.scene != null) {
                return;
            }
            if (Camera.main.GetComponent<GameScene> () != null) {
                instance.scene = Camera.main.GetComponent<GameScene> ();
            } else if (Camera.main.GetComponent<LoadingScene> () != null) {
                instance.scene = Camera.main.GetComponent<LoadingScene> ();
            }
        }

    	/// <summary>
    	/// Clears the download queue, counter and callback. The texture and material caches are
    	/// kept.
    	/// </summary>
    	public void Reset(){
    		getResourcesJson = null;
    		downloadDataURL.Clear ();
    		downloadDataPath.Clear ();
    		isInitilized = false;
    		onSuccess = null;
    		current = 0;
    		downloadedPathList.Clear ();
    	}

    	public void loadCageResourcesAsync(CageData cageData, OnDataLoadSuccess onSuccess){
    		// When the game is paused, the texture and material caches are cleared and the shop
    		// refreshed instead of Reset. The download lists and current are then left as they
    		// are, so new entries are appended after them.
    		if (InputController.gamePaused) {
    			textures.Clear();
    			allMaterials.Clear();
    			Camera.main.GetComponent<GameScene>().ShopDialogScript.UpdateObjects();
    			InputController.gamePaused = false;
    		} else {
    			Reset ();
    		}
    		// Assigned after Reset, which would otherwise clear it.
    		this.onSuccess = onSuccess;
    		HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject ();
    		requestObject.onSuccess += GetResourcesSuccess;
    		HttpClientManager.getInstance().getResources(Global.sizeString, "high", requestObject);

        }
    		
        public void GetResourcesSuccess (object jsonObject)
        {
            getResourcesJson = (IDictionary)jsonObject;
            // A null reply stops here, so no download starts and onSuccess is never called.
            if (getResourcesJson != null) {
                scene.RunOnMainThread(processResources);
            }
        }

        private void processResources ()
        {
            IDictionary jsonObject = getResourcesJson;
            try {
                // This order sets the download order: bird images, then the items XML and item
                // images, then background images.
                processBirdResources (jsonObject);
                processItemResources (jsonObject);
                processBackResources (jsonObject);
            } catch (Exception e) {
    			UnityEngine.Debug.Log(e.StackTrace);
    			// The error dialog's quit button closes whichever scene is on the camera, checking
    			// LoadingScene first. The restart button calls GlobalScene.RestartGame.
    			GlobalScene scene = Camera.main.GetComponent<LoadingScene>();
    			if(scene == null){
    				scene = Camera.main.GetComponent<GameScene>();
    			}
    			DialogManager.GetInstance ().ShowAlertDialog (null, StringsConstants.JSON_ERROR, StringsConstants.quit,StringsConstants.restart
    				, false, delegate {
    				scene.QuitApplication();
    			}, GlobalScene.RestartGame,null,false);
    			HttpClientManager.getInstance().SendLog(e.StackTrace);
    			return;
            }
            // Starts the chain with the first entry; DownloadCompleted fetches the rest. It does not
            // run after the error dialog, and throws if nothing was queued.
            HttpClientManager.getInstance().Download(downloadDataURL[current], downloadDataPath[current], true, DownloadCompleted);
        }

        public void processBirdResources (IDictionary jsonObject)
        {
            // Each file URL is this base followed by an image name; a base "base/" and an image
            // "a.png" give "base/a.png".
            string url = jsonObject ["url"].ToString ();
            DataManager.GetInstanse ().birdPackPath = Application.persistentDataPath + "/birds";
            DataManager.GetInstanse ().birdXmlPath = Application.persistentDataPath + "/birds/birds_xmls";
            List<object> birdsList = (List<object>)jsonObject ["birds"];
            List<object> xmlList = (List<object>)jsonObject ["birds_xmls"];
            // With no bird list, no bird files are queued, but the bird paths above are already
            // set.
            if (birdsList == null) {
                return;
            }
            for (int i = 0; i < birdsList.Count; i++) {
                IDictionary dictionary = (IDictionary)birdsList [i];
                string id = dictionary ["specie"].ToString ();
                string path = DataManager.GetInstanse ().birdPackPath + "/" + id;
                // Each species gets its own folder, and all of its images are saved there.
                if (!Directory.Exists (path)) {
                    Directory.CreateDirectory (path);
                }
                List<object> imagesNameList = (List<object>)dictionary ["images"];
                for (int j = 0; j < imagesNameList.Count; j++) {
                    string theUrl = url + imagesNameList [j].ToString ();
                    downloadDataURL.Add (theUrl);
                    downloadDataPath.Add (path);
                }
            }

        }

        private void processBackResources (IDictionary jsonObject)
        {
            string url = jsonObject ["url"].ToString ();
    		Global.themeURL = url;
            IDictionary dictionary = (IDictionary)jsonObject ["back"];
            string id = dictionary ["name"].ToString ();
            // A missing "spine" value counts as 1, so the theme is marked as spine.
            bool spine = Util.OptInt (dictionary, "spine", 1) == 1;
    		DataManager.GetInstanse().backGroundId = id;
            DataManager.GetInstanse ().backgroundPath = Application.persistentDataPath + "/backgrounds/" + id;
    		// Only the first sighting of a theme id records its flag; an existing entry is left
    		// unchanged.
    		if(!DataManager.GetInstanse().userData.userThemeIdsDic.ContainsKey(id)){
    			DataManager.GetInstanse().userData.userThemeIdsDic.Add(id,spine);
    		}

            string path = DataManager.GetInstanse ().backgroundPath;
            if (!Directory.Exists (path)) {
                Directory.CreateDirectory (path);
            }

            List<object> imagesNameList = (List<object>)dictionary ["images"];
            for (int j = 0; j < imagesNameList.Count; j++) {
                string theUrl = url + imagesNameList [j].ToString ();
                downloadDataURL.Add (theUrl);
                downloadDataPath.Add (path);
            }
        }
    		
        private void processItemResources (IDictionary jsonObject)
        {
            string url = jsonObject ["url"].ToString ();
            DataManager.GetInstanse ().itemPackPath = Application.persistentDataPath + "/items";
            DataManager.GetInstanse ().itemXmlPath = Application.persistentDataPath + "/items/items_xmls";
            // The items XML is queued before any item image and saved into itemXmlPath.
            string itemXmlURL = url + jsonObject ["items_xmls"].ToString ();
            if (!Directory.Exists (DataManager.GetInstanse ().itemXmlPath)) {
                Directory.CreateDirectory (DataManager.GetInstanse ().itemXmlPath);
            }
            downloadDataURL.Add (itemXmlURL);
            downloadDataPath.Add (DataManager.GetInstanse().itemXmlPath);

            List<object> itemsList = (List<object>)jsonObject ["items"];
            for (int i = 0; i < itemsList.Count; i++) {
                IDictionary dictionary = (IDictionary)itemsList [i];
                string id = dictionary ["name"].ToString ();
                string path = DataManager.GetInstanse ().itemPackPath + "/" + id;
                if (!Directory.Exists (path)) {
                    Directory.CreateDirectory (path);
                }
                List<object> imagesNameList = (List<object>)dictionary ["images"];
                for (int j = 0; j < imagesNameList.Count; j++) {
                    string theUrl = url + imagesNameList [j].ToString ();
                    downloadDataURL.Add (theUrl);
    				downloadDataPath.Add (path);
                }
            }
        }

        /// <summary>
        /// Downloads one bird's images through its own DownloadBirdData queue, so a running main
        /// chain is not disturbed. An empty images list makes the index at [0] throw.
        /// </summary>
        public void DownloadBirdResources (IDictionary jsonObject, OnDataLoadSuccess onSuccess)
        {
            string url = jsonObject ["url"].ToString ();
            DataManager.GetInstanse ().birdPackPath = Application.persistentDataPath + "/birds";
            DataManager.GetInstanse ().birdXmlPath = Application.persistentDataPath + "/birds/birds_xmls";
            IDictionary dictionary = (IDictionary)jsonObject ["bird"];
            string id = dictionary ["specie"].ToString ();
            string path = DataManager.GetInstanse ().birdPackPath + "/" + id;
            if (!Directory.Exists (path)) {
                Directory.CreateDirectory (path);
            }
            List<object> imagesNameList = (List<object>)dictionary ["images"];
            DownloadBirdData downloadBirdData = new DownloadBirdData (onSuccess);
            for (int j = 0; j < imagesNameList.Count; j++) {
                string theUrl = url + imagesNameList [j].ToString ();
                downloadBirdData.downloadDataURL.Add (theUrl);
                downloadBirdData.downloadDataPath.Add (path);
            }
            HttpClientManager.getInstance ().Download (downloadBirdData.downloadDataURL [0], downloadBirdData.downloadDataPath [0], true, downloadBirdData.DownloadCompleted);
        }

        /// <summary>
        /// A queue consumed from the front: each completion removes the finished head and starts
        /// the new head.
        /// </summary>
        private class DownloadBirdData
        {
            public List<string> downloadDataURL;
            public List<string> downloadDataPath;
            public OnDataLoadSuccess onSuccess;

            public DownloadBirdData (OnDataLoadSuccess success)
            {
                this.downloadDataURL = new List<string> ();
                this.downloadDataPath = new List<string> ();
                this.onSuccess = success;
            }

            /// <summary>
            /// Calls onSuccess once the queue is empty, for example after the third completion when
            /// three images were queued.
            /// </summary>
            public void DownloadCompleted (string path)
            {
                downloadDataURL.RemoveAt (0);
                downloadDataPath.RemoveAt (0);
                if (downloadDataURL.Count != 0) {
                    HttpClientManager.getInstance().Download(downloadDataURL[0], downloadDataPath[0], true, DownloadCompleted);
                } else {
                    if (onSuccess != null) {
                        onSuccess ();
                    }
                }
            }
        }

        public void DownloadItemsResources (IDictionary jsonObject, OnDataLoadSuccess onSuccess)
        {
            // Drops whatever was queued and replaces the callback before queueing this item's
            // images.
            Reset ();
            this.onSuccess = onSuccess;
            string url = jsonObject ["url"].ToString ();
            IDictionary dictionary = (IDictionary)jsonObject ["item"];
            List<object> imagesNameList = (List<object>)dictionary ["images"];
            string id = dictionary ["name"].ToString ();
            // Relies on itemPackPath having been set by an earlier processItemResources run.
            string path = DataManager.GetInstanse ().itemPackPath + "/" + id;
            if (!Directory.Exists (path)) {
                Directory.CreateDirectory (path);
            }
            for (int j = 0; j < imagesNameList.Count; j++) {
                string theUrl = url + imagesNameList [j].ToString ();
                downloadDataURL.Add (theUrl);
                downloadDataPath.Add (path);
            }
            HttpClientManager.getInstance ().Download (downloadDataURL [current], downloadDataPath [current], true, DownloadCompleted);

        }

    	/// <summary>
    	/// With three entries, the first completion sets current to 1 and starts entry 1. After the
    	/// third, current is 3, equal to Count, so the chain ends, isInitilized becomes true and
    	/// onSuccess runs.
    	/// </summary>
    	public void DownloadCompleted(string url){
    		downloadedPathList.Add (url);
    		current++;
    		if (current < downloadDataURL.Count) {
    			HttpClientManager.getInstance ().Download (downloadDataURL [current], downloadDataPath [current], true, DownloadCompleted);
    		} else {
    			isInitilized = true;
                if (onSuccess != null) {
                    onSuccess.Invoke();
                }
    		}
    	}

    	public Texture2D LoadTexture(string path){
    		// Reads the local file through WWW, waiting until it is done; the texture is cached by
    		// path, and a duplicate path throws in Add.
    		WWW www = new WWW ("file://"+path);
    		while (!www.isDone) {
    		}
    		Texture2D tempTexture2D = www.textureNonReadable;
    		www.Dispose ();
    		textures.Add (path, tempTexture2D);
    		return tempTexture2D;
    	}

    	/// <summary>
    	/// Creates one Spine/Skeleton material per path and caches it; later calls return the same
    	/// array. The texture is reassigned on every call. It comes from Resources when
    	/// loadFromResources is true, otherwise from the textures cache, or from LoadTexture on the
    	/// first use of the path.
    	/// </summary>
    	public Material[] GetMaterialByTexturePath(string path, bool loadFromResources){
    		Material[] materials = null;
    		if (allMaterials.ContainsKey (path)) {
    			materials = allMaterials [path];
    		} else {
    			materials = new Material[1];
    			materials [0] = new Material(Shader.Find("Spine/Skeleton"));
    			allMaterials.Add (path, materials);
    		}
    		Texture2D tempTexture2d;

    		if (loadFromResources) {
    			tempTexture2d = Resources.Load<Texture2D> (path);
    		} else {
    			if(textures.ContainsKey(path)){
    					tempTexture2d = textures [path];
    			}else{
    				tempTexture2d = LoadTexture (path);
    			}
    		}
    		materials [0].mainTexture = tempTexture2d;
    		// Renames the assigned texture object itself to "skeleton", so the cached texture in
    		// textures is renamed too.
    		materials [0].mainTexture.name = "skeleton";
    		return materials;
    	}
    	
    }
}
