/*
 * Builds animated Spine bird figures inside UI textures. Each species is loaded once from its
 * folder under the bird pack path, and later copies are cloned from a hidden per-species template.
 * When a species folder is missing, display requests are queued per species and one resource
 * download starts; when it finishes, the first queued request builds the template and the rest are
 * cloned. If building fails, every queued texture gets ShowNoImage instead. Each displayed bird is
 * tracked so UpdateObjects can drop the templates and rebuild them all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using creature;
using loader;
using UnityEngine;
using Object = UnityEngine.Object;

namespace manager
{
    public class OptimalSpineManager
    {
        /// <summary>
        /// Holds the arguments of one LoadOptimal call while its species waits for download;
        /// isFlipped carries the female flag.
        /// </summary>
        private struct DownloadOptimalData
        {
            public string specie;
            public BirdProperties birdProps;
            public UITexture birdTexture;
            public bool isFlipped;
            public float sizeCoef;

            public DownloadOptimalData(string sp, BirdProperties props, UITexture texture, bool female, float coef)
            {
                specie = sp;
                birdProps = props;
                birdTexture = texture;
                isFlipped = female;
                sizeCoef = coef;
            }
        }

        private GameScene gameScene;
        /// <summary>
        /// Inactive template per species, created by SetOptimalSpine and copied by
        /// CloneOptimalSpine; a species gets a key here only after its folder has loaded
        /// successfully.
        /// </summary>
        public IDictionary<string, GameObject> spineBirdObjects = new Dictionary<string, GameObject>();
        /// <summary>
        /// Birds shown by this manager, in creation order. UpdateObjects reads each entry's
        /// species, properties, parent texture and flip to rebuild it.
        /// </summary>
        public IList<OptimalSpine> allSpineObjectsList = new List<OptimalSpine>();

        private SpineEggBird spineEgg;

        private static OptimalSpineManager instance;

        /// <summary>
        /// Pending requests per species awaiting download. The first request adds the key and
        /// starts the download, and the key is removed once the download callback has handled the
        /// whole list.
        /// </summary>
        private IDictionary<string, IList<DownloadOptimalData>> downloadDatas = new Dictionary<string, IList<DownloadOptimalData>>();

        public OptimalSpine optSpineBird { get; set; }

        public static OptimalSpineManager GetInstance()
        {
            if (instance == null)
            {
                instance = new OptimalSpineManager();
            }
            return instance;
        }

        /// <summary>
        /// Dropping the singleton makes the next GetInstance build a new manager, which reads
        /// GameScene from the then-current main camera; templates and lists held by the old one are
        /// not carried over.
        /// </summary>
        public static void ClearInstance()
        {
            instance = null;
        }

        private OptimalSpineManager()
        {
            gameScene = Camera.main.GetComponent<GameScene>();
        }

        public void LoadOptimal(string specie, BirdProperties birdProps, UITexture birdTexture, bool female, float sizeCoef = 1f)
        {
            if (spineBirdObjects.ContainsKey(specie))
            {
                CloneOptimalSpine(spineBirdObjects[specie], birdProps, birdTexture, female, sizeCoef);
            }
            else
            {
                LoadOptimalSpine(specie, birdProps, birdTexture, female, sizeCoef);
            }
        }

        private void CloneOptimalSpine(GameObject template, BirdProperties birdProps, UITexture birdTexture, bool female, float sizeCoef)
        {
            try
            {
                GameObject clone = Object.Instantiate(template);
                clone.SetActive(true);

                optSpineBird = clone.GetComponent<OptimalSpine>();
                optSpineBird.Specie = template.GetComponent<OptimalSpine>().Specie;
                optSpineBird.InitColor(DataManager.GetInstanse().birdPackPath + "/" + optSpineBird.Specie, birdProps);
                optSpineBird.transform.parent = birdTexture.transform;
                BoxCollider2D collider = optSpineBird.GetComponent<BoxCollider2D>();
                // Scales the bird uniformly to fit the texture by the tighter axis. For example, a
                // 300x100 texture with a 2x2 collider and sizeCoef 1 gives 150 by width and 50 by
                // height, so 50 is used.
                float scale = birdTexture.width * sizeCoef / collider.size.x;
                float heightScale = birdTexture.height * sizeCoef / collider.size.y;
                if (heightScale < scale)
                {
                    scale = heightScale;
                }

                // A female bird is mirrored by negating the x scale, and isFlipped records this so
                // UpdateObjects can rebuild it the same way.
                optSpineBird.transform.localScale = new Vector2(female ? -scale : scale, scale);
                optSpineBird.transform.localPosition = Vector3.zero;
                optSpineBird.isFlipped = female;
                allSpineObjectsList.Add(optSpineBird);
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message + "\n" + ex.StackTrace);
            }
        }

        private void LoadOptimalSpine(string specie, BirdProperties birdProps, UITexture birdTexture, bool female, float sizeCoef)
        {
            try
            {
                string specieDir = DataManager.GetInstanse().birdPackPath + "/" + specie;
                // A folder that exists but fails to build is deleted and the call repeats. On that
                // second pass the folder is gone, so the request falls through to the download
                // queue.
                if (Directory.Exists(specieDir))
                {
                    if (!SetOptimalSpine(specie, birdProps, birdTexture, female, sizeCoef))
                    {
                        Directory.Delete(specieDir, true);
                        LoadOptimalSpine(specie, birdProps, birdTexture, female, sizeCoef);
                    }

                    return;
                }

                DownloadOptimalData downloadOptimalData = new DownloadOptimalData(specie, birdProps, birdTexture, female, sizeCoef);
                // Only the first request for a species starts DownloadSpine; later ones join the
                // list and are served by the same download.
                if (!downloadDatas.ContainsKey(specie))
                {
                    downloadDatas.Add(specie, new List<DownloadOptimalData>());
                    downloadDatas[specie].Add(downloadOptimalData);
                    DownloadSpine(downloadOptimalData);
                }
                else
                {
                    downloadDatas[specie].Add(downloadOptimalData);
                }
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message + "\n" + ex.StackTrace);
            }
        }

        public void LoadRouletteEgg(int eggType, IList colors, UITexture texture, IList<int> colorsPlpl)
        {
            try
            {
                spineEgg = new GameObject().AddComponent<SpineEggBird>();
                spineEgg.InitSpineEgg(eggType, colors, colorsPlpl);
                spineEgg.gameObject.layer = LayerMask.NameToLayer("UI");
                // Plays the looping animation at a random speed between 0.3 and 2.
                spineEgg.playerAnim.state.SetAnimation(0, "animation2", loop: true).timeScale = UnityEngine.Random.Range(0.3f, 2f);
                spineEgg.gameObject.transform.parent = texture.transform;
                BoxCollider2D collider = spineEgg.GetComponent<BoxCollider2D>();
                // Scales the egg to 70% of the texture height: a 100-high texture and a 2-high
                // collider give a scale of 35.
                float scale = texture.height / collider.size.y * 0.7f;
                spineEgg.transform.localScale = new Vector2(scale, scale);
                // Shifts the egg against its collider offset times the scale, so the collider's
                // centre lands on the texture's origin.
                spineEgg.gameObject.transform.localPosition = -new Vector3(collider.offset.x, collider.offset.y) * Mathf.Abs(spineEgg.transform.localScale.x);
                spineEgg.gameObject.GetComponent<Renderer>().sortingOrder = 2;
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message + "\n" + ex.StackTrace);
                GetInstance().ShowNoImage(texture);
            }
        }

        private void DownloadSpine(DownloadOptimalData data)
        {
            HttpClientManager.RequestObject requestObject = new HttpClientManager.RequestObject();
            requestObject.onSuccess += delegate(object jsonObject)
            {
                // The reply is handled through RunOnMainThread, so the code that creates and
                // parents Unity objects runs on the main thread.
                gameScene.RunOnMainThread(delegate
                {
                    IDictionary reply = (IDictionary)jsonObject;
                    try
                    {
                        DataLoader.getInstance().DownloadBirdResources((IDictionary)reply["resources"], delegate
                        {
                            // The queue is read when the resources are ready, so requests added
                            // during the download are included. The first entry builds the
                            // template, and the others are then cloned from it.
                            DownloadOptimalData downloadOptimalData = downloadDatas[data.specie][0];
                            if (SetOptimalSpine(downloadOptimalData.specie, downloadOptimalData.birdProps, downloadOptimalData.birdTexture, downloadOptimalData.isFlipped, downloadOptimalData.sizeCoef))
                            {
                                for (int j = 1; j < downloadDatas[data.specie].Count; j++)
                                {
                                    downloadOptimalData = downloadDatas[data.specie][j];
                                    CloneOptimalSpine(spineBirdObjects[data.specie], downloadOptimalData.birdProps, downloadOptimalData.birdTexture, downloadOptimalData.isFlipped, downloadOptimalData.sizeCoef);
                                }
                            }
                            else
                            {
                                // If building fails, no template was registered, so every queued
                                // texture, including the first, falls back to ShowNoImage.
                                for (int i = 0; i < downloadDatas[data.specie].Count; i++)
                                {
                                    downloadOptimalData = downloadDatas[data.specie][i];
                                    ShowNoImage(downloadOptimalData.birdTexture);
                                }
                            }

                            // Removing the queue lets a later request for this species start a new
                            // cycle instead of joining a finished list.
                            downloadDatas.Remove(data.specie);
                        });
                    }
                    catch (Exception ex)
                    {
                        Debug.Log(ex.Message + " " + ex.StackTrace);
                        // Without the resources the queue is dropped, so a later request for this
                        // species starts a new download.
                        downloadDatas.Remove(data.specie);
                    }
                });
            };
            HttpClientManager.getInstance().getBirdResources("0", data.specie, requestObject);
        }

        private bool SetOptimalSpine(string specie, BirdProperties birdProps, UITexture birdTexture, bool female, float sizeCoef)
        {
            // The component is created before Init, so a failed Init can destroy its GameObject
            // and return false to tell callers the folder could not be used.
            optSpineBird = new GameObject().AddComponent<OptimalSpine>();
            try
            {
                optSpineBird.Init(DataManager.GetInstanse().birdPackPath + "/" + specie, birdProps);
            }
            catch (Exception ex)
            {
                Debug.Log(ex.Message + " " + ex.StackTrace);
                Object.Destroy(optSpineBird.gameObject);
                return false;
            }

            optSpineBird.gameObject.layer = LayerMask.NameToLayer("UI");
            optSpineBird.gameObject.transform.parent = birdTexture.transform;
            BoxCollider2D collider = optSpineBird.GetComponent<BoxCollider2D>();
            float scale = birdTexture.width * sizeCoef / collider.size.x;
            float heightScale = birdTexture.height * sizeCoef / collider.size.y;
            if (heightScale < scale)
            {
                scale = heightScale;
            }

            optSpineBird.Specie = specie;
            optSpineBird.gameObject.transform.localPosition = Vector3.zero;
            // The template is copied while the scale is still one and before flipping, so it is
            // stored unscaled and unflipped. It stays inactive until CloneOptimalSpine activates a
            // copy.
            optSpineBird.transform.localScale = Vector2.one;
            GameObject template = Object.Instantiate(optSpineBird.gameObject);
            template.GetComponent<OptimalSpine>().Specie = specie;
            template.SetActive(false);
            spineBirdObjects.Add(specie, template);

            optSpineBird.isFlipped = female;
            optSpineBird.transform.localScale = new Vector2(female ? -scale : scale, scale);
            allSpineObjectsList.Add(optSpineBird);
            return true;
        }

        public void UpdateObjects()
        {
            // Templates are destroyed first, so each species is loaded again from disk rather than
            // cloned from an old template.
            ClearSpineObjects();
            // Counts down the original number of birds and always takes index 0. Rebuilt birds are
            // appended at the end, so each pass handles one old bird and new ones are not
            // revisited. The rebuild uses the default sizeCoef of 1.
            for (int left = allSpineObjectsList.Count; left != 0; left--)
            {
                OptimalSpine optimalSpine = allSpineObjectsList[0];
                LoadOptimal(optimalSpine.Specie, optimalSpine.Properties, optimalSpine.transform.parent.GetComponent<UITexture>(), optimalSpine.isFlipped);
                allSpineObjectsList.Remove(optimalSpine);
                NGUITools.Destroy(optimalSpine.gameObject);
            }
        }

        private void ClearSpineObjects()
        {
            ICollection<string> keys = spineBirdObjects.Keys;
            string[] species = new string[keys.Count];
            keys.CopyTo(species, 0);
            for (int i = 0; i < species.Length; i++)
            {
                Object.Destroy(spineBirdObjects[species[i]]);
            }

            spineBirdObjects.Clear();
        }

        public void ShowNoImage(UITexture texture)
        {
        }

        public void ResetTexture(UITexture texture)
        {
            // The loop ends because NGUITools.Destroy detaches each child from its parent at once,
            // so childCount drops before the next check.
            while (texture.transform.childCount > 0)
            {
                NGUITools.Destroy(texture.transform.GetChild(0).gameObject);
            }
        }

        public void OptimalSpineDestroyed(OptimalSpine optimalSpine)
        {
            if (allSpineObjectsList.Contains(optimalSpine))
            {
                allSpineObjectsList.Remove(optimalSpine);
            }
        }
    }
}
