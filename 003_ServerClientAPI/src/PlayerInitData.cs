/*
 * Reads a new player's starting values (rank, AP, party cost, card slots, coin, GP, gem) and a
 * list of starting diver ids from XML into one PlayerData object. LoadFromIndex reads the bundled
 * xml/playerinit resource and passes its text to Load; it ignores its index argument.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
public class PlayerInitData
{
        public PlayerData playerData = new PlayerData();
        public class PlayerData
        {
                public int rank = 0;
                public int ap = 0;
                public int partyCost = 0;
                public int initCardSlotNum = 0;
                public int initCoin = 0;
                public int initGP = 0;
                public int initGem = 0;
                public List<int> diverSets = new List<int>();
        }

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }


        /// <summary>
        /// Returns the text of the first element with this tag anywhere in the document, or "0"
        /// when there is none.
        /// </summary>
        string getString(XmlDocument doc, string tag)
        {
                XmlNodeList objects = doc.GetElementsByTagName(tag);
                foreach (XmlNode node in objects)
                {
                        return node.InnerText;
                }
                return "0";
        }

        int getInt(XmlDocument doc, string tag)
        {
                return int.Parse(getString(doc, tag));
        }

        public void LoadFromIndex(int index)
        {
                // The as-cast yields null if the resource is missing or is not a TextAsset, and
                // the next line then throws.
                TextAsset xmlData = Resources.Load("xml/playerinit") as TextAsset;
                Load(xmlData.text);
        }

        public void Load(string text)
        {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(text);
                // A missing tag gives 0. Non-numeric text throws here, and any fields set before
                // that point keep their new values.
                playerData.rank = getInt(doc, "initRank");
                playerData.ap = getInt(doc, "initAP");
                playerData.partyCost = getInt(doc, "initPartyCost");
                playerData.initCardSlotNum = getInt(doc, "initCardSlotNum");
                playerData.initCoin = getInt(doc, "initCoin");
                playerData.initGP = getInt(doc, "initGP");
                playerData.initGem = getInt(doc, "initGem");


                // The scalar fields above are simply overwritten, but the list must be cleared so
                // that a second load does not append to the first.
                playerData.diverSets.Clear();
                XmlNodeList objects = doc.GetElementsByTagName("diverSet");
                // Every diverSet element contributes its ids, concatenated in document order with
                // duplicates kept. For example, sets holding 10 and then 10, 11 give [10, 10, 11].
                // A diverID with non-numeric text throws.
                foreach (XmlNode node in objects)
                {
                        XmlNodeList nodelist = node.ChildNodes;
                        foreach (XmlNode it in nodelist)
                        {
                                if (it.Name == "diverID")
                                {
                                        playerData.diverSets.Add(int.Parse(it.InnerText));
                                }
                        }
                }

        }
}
