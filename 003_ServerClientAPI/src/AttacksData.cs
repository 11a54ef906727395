/*
 * Builds a table of attack definitions from XML, keyed by each attack element's id attribute. The
 * parameterless Load fetches the "attackdata" text through the game resource manager and passes it
 * to Load(string). Load(string) clears the table and refills it, so a reload replaces the old
 * entries rather than merging with them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using Gallerex.Sdk.Util;

public class AttacksData : MonoBehaviour
{
        /// <summary>
        /// Child elements the XML omits keep these defaults: null strings and cutin true.
        /// </summary>
        public class AttackData
        {
                public string prog_id = null;
                public string name = null;
                public bool cutin = true;
                public string cutinImage;
        }

        public Dictionary<string, AttackData> Attacks = new Dictionary<string, AttackData>();

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }

        public void Load()
        {
                Load(UnitySingleton<GameResourceManager>.Instance.LoadXML("attackdata", "xml"));
        }


        public void Load(string text)
        {
                Attacks.Clear();

                XmlDocument doc = new XmlDocument();
                doc.LoadXml(text);
                XmlNodeList objects = doc.GetElementsByTagName("attack");
                foreach (XmlNode node in objects)
                {
                        // An attack element without an id attribute makes the indexer return null,
                        // so this line throws.
                        string id = node.Attributes["id"].InnerText;
                        XmlNodeList nodelist = node.ChildNodes;

                        AttackData attackData = new AttackData();
                        foreach (XmlNode it in nodelist)
                        {
                                if (it.Name == "prog_id")
                                {
                                        attackData.prog_id = it.InnerText;
                                }
                                else if (it.Name == "name")
                                {
                                        attackData.name = it.InnerText;
                                }
                                else if (it.Name == "cutin")
                                {
                                        // Only the exact text "off" disables the cut-in; "OFF", an
                                        // empty element or any other text leaves it true.
                                        if (it.InnerText == "off")
                                        {
                                                attackData.cutin = false;
                                        }
                                }
                                else if (it.Name == "cutin_image")
                                {
                                        attackData.cutinImage = it.InnerText;
                                }
                        }

                        // A duplicate id makes Add throw, which stops the load with the earlier
                        // attacks already in the table.
                        Attacks.Add(id, attackData);
                }
        }

}
