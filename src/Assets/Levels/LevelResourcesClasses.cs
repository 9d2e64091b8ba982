/*
 * Plain containers for the level list read by LevelResourceHelper. LevelResource holds one level's
 * id, name and three asset name strings, and LevelResources keeps them in insertion order with
 * lookup by id.
 */
using System.Collections.Generic;
using System.Linq;

namespace Assets.Levels
{
    public class LevelResource
    {
        private int id;
        private string name;
        private string factFile;
        private string levelMap;
        private string levelLinker;

        /// <summary>
        /// levelNumber becomes the Id.
        /// </summary>
        public LevelResource(int levelNumber, string name, string factFile, string levelMap, string levelLinker)
        {
            this.id = levelNumber;
            this.name = name;
            this.factFile = factFile;
            this.levelMap = levelMap;
            this.levelLinker = levelLinker;
        }

        public string Name { get { return name; } set { name = value; } }
        public string FactFile { get { return factFile; } set { factFile = value; } }
        public string LevelMap { get { return levelMap; } set { levelMap = value; } }
        public string LevelLinker { get { return levelLinker; } set { levelLinker = value; } }
        public int Id { get { return id; } set { id = value; } }

        public override string ToString()
        {
            return "{LevelResource: Id=" + this.Id +
                ", Name=" + this.Name +
                ", FactFile=" + this.FactFile +
                ", LevelMap=" + this.LevelMap +
            "LevelLinker=" + this.LevelLinker + "}";
        }
    }

    public class LevelResources
    {
        private List<LevelResource> levels;

        public LevelResources()
        {
            levels = new List<LevelResource>();
        }

        /// <summary>
        /// Returns the live list, so callers that change it change this collection.
        /// </summary>
        public List<LevelResource> Levels { get { return levels; } }

        public LevelResource GetLevel(int levelNumber)
        {
            // Returns the first level added with that id, or null when none matches; AddLevel
            // keeps duplicate ids, so later duplicates are never returned here.
            return levels.Where(l => l.Id == levelNumber).FirstOrDefault();
        }

        public void AddLevel(int levelNumber, string name, string factFile, string levelMap, string levelLinker)
        {
            levels.Add(new LevelResource(levelNumber, name, factFile, levelMap, levelLinker));
        }

        public override string ToString()
        {
            // Joins each level's ToString text with ", " inside one pair of braces.
            return "{LevelResources: " + string.Join(", ", levels.Select(l => l.ToString()).ToArray()) + "}";
        }
    }
}
