/*
 * Reads an items XML file and feeds it to ItemsData. For each item element in document order, it
 * adds the item from its attributes, then each child node's attributes as frames, so frames always
 * follow the item they belong to. An error inside this loop is logged and sent to the server. The
 * loop stops at the failing node, and items and frames added before it stay in place.
 */
using System;
using System.Xml;
using System.IO;
using manager;
using UnityEngine;

using data;

using item;

namespace loader
{
    public class ItemXmlLoader
    {
        public static readonly string TAG_KEYFRAME = "keyframe";
        public static readonly string TAG_ITEM = "item";

        public ItemXmlLoader ()
        {
        }

        public void LoadXml (string path, ItemsData itemsData)
        {
            var fileStream = new FileStream (path, FileMode.Open, FileAccess.Read, FileShare.Read);
            var doc = new XmlDocument ();
            // A null resolver stops external entities and DTDs from being fetched while loading.
            doc.XmlResolver = null;
            try {
                doc.Load (fileStream);
            } finally {
                fileStream.Close ();
            }
            XmlElement rootElement = doc.DocumentElement;
            // Matches item elements at any depth under the root.
            XmlNodeList itemNodeList = rootElement.GetElementsByTagName (TAG_ITEM);
            try {
                XmlNode itemNode;
                for (int i = 0; i < itemNodeList.Count; i++) {
                    itemNode = itemNodeList [i];
                    itemsData.AddItem (itemNode.Attributes);
                    // ChildNodes also holds text and comment nodes, whose Attributes is null;
                    // these are passed to AddFrame unchanged.
                    for (int j = 0; j < itemNode.ChildNodes.Count; j++) {
                        itemsData.AddFrame (itemNode.ChildNodes [j].Attributes);
                    }
                }
            } catch (Exception e) {
                HttpClientManager.getInstance().SendLog(e);
                Debug.Log (e.StackTrace);
            }
        }
    }
}
