/*
 * Reads the level list from an XML text asset. The document's last top-level node must be named
 * levels, and each of its children becomes one LevelResource built from its name, id, factFile,
 * levelMap and levelLinker attributes.
 */
using System;
using UnityEngine;
using System.Xml;

namespace Assets.Levels
{
    public class LevelResourceHelper
    {
        public static LevelResources ReadLevels(string xmlAsset)
        {
            var source = Resources.Load(xmlAsset) as TextAsset;
            if (source == null)
            {
                throw new Exception("The asset was not found or is not the correct format");
            }

            var xmlLevelDoc = new XmlDocument();
            // External entities and DTDs are not fetched while the text loads.
            xmlLevelDoc.XmlResolver = null;
            xmlLevelDoc.LoadXml(source.text);

            var resourceFile = xmlLevelDoc.LastChild;
            if (resourceFile.Name != "levels")
            {
                throw new Exception("This is not a Levels resources file!");
            }
            var amount = resourceFile.ChildNodes.Count;

            var resources = new LevelResources();

            for (int i = 0; i < amount; i++)
            {
                var levelNode = resourceFile.ChildNodes[i];
                // Every child must carry all five attributes, since a missing one gives null and
                // .Value then throws; a non-numeric id throws FormatException.
                var name = levelNode.Attributes["name"].Value;
                var id = int.Parse(levelNode.Attributes["id"].Value);
                var factFile = levelNode.Attributes["factFile"].Value;
                var levelMap = levelNode.Attributes["levelMap"].Value;
                var levelLinker = levelNode.Attributes["levelLinker"].Value;

                resources.AddLevel(id, name, factFile, levelMap, levelLinker);
            }
            return resources;
        }
    }
}
