/*
 * Reads a bird's XML file, passes the root element's attributes to setOffset and every keyframe
 * element to addKeyframe. Errors in addKeyframe are logged and sent to the server. Errors while
 * opening, parsing or in setOffset propagate to the caller.
 */
using System;
using System.Xml;
using System.IO;
using UnityEngine;

using creature;
using manager;

namespace loader
{
    public class BirdXmlLoader
    {
        public static string TAG_KEYFRAME = "keyframe";

        public BirdXmlLoader ()
        {
        }

        public void loadXml (string path, BirdController birdController)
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
            birdController.setOffset (rootElement.Attributes);
            // GetElementsByTagName matches keyframe elements at any depth under the root.
            XmlNodeList keyFrameNodeList = rootElement.GetElementsByTagName (TAG_KEYFRAME);
            try {
                birdController.addKeyframe (keyFrameNodeList);
            } catch (Exception e) {
                HttpClientManager.getInstance().SendLog(e);
                Debug.Log (e.StackTrace);
            }
        }

    }
}
